using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class RewardManager : MonoBehaviour
{
    private Dictionary<int, Reward> redeemedRewardDict = new Dictionary<int, Reward>();
    private RewardData rewardData;
    public static RewardManager inst;
	// Use this for initialization
	void Start ()
    {
        inst = this;
	}

    // get the reward and not redeem it yet.
    public Reward GetRewardAvailable(RewardTypeSet.ActionType actionType,int level)
    {
        // no need to do anything because this game doesnt have reward system at that time.
        if (rewardData == null)
            return null;
        // When several rewards share the action and level, the first one in the list wins.
        var reward = rewardData.RewardList.Find(m => m.ActionType == actionType && m.Level == level);
        return reward;
    }

    // redeem the reward, if it's suppose to be redeem and user didnt get the reward yet.
    public Reward RedeemReward(RewardTypeSet.ActionType actionType, int level)
    {
        // no need to do anything because this game doesnt have reward system at that time.
        if (rewardData == null)
            return null;
        var reward = rewardData.RewardList.Find(m => m.ActionType == actionType && m.Level == level);
        if (reward == null)
            return null;
        // Gold is granted only while the user holds fewer than 8. Otherwise the reward is still
        // returned, but nothing is added or recorded. Dictionary.Add throws if a reward for this
        // level is still waiting to be collected.
        if (reward.RewardType == RewardTypeSet.RewardType.GOLD && Main.inst.userInfo.gold < 8)
        {
            Main.inst.userInfo.gold += reward.Value;
            redeemedRewardDict.Add(level, reward);
        }
       
        return reward;
    }

    /// <summary>
    /// Hands out a redeemed reward once. It is then removed, so a second call for the same level
    /// returns null.
    /// </summary>
    public Reward GetRewardRedeemed(int level)
    {
        if (redeemedRewardDict.ContainsKey(level))
        {
            Reward reward = redeemedRewardDict[level];
            redeemedRewardDict.Remove(level);
            return reward;
        }
        return null;
    }

   
    public void Init()
    {
        // read reward file from xml, and update using method in fileversionmanager.
        rewardData = Load();
    }

    RewardData Load()
    {
        RewardData data = FileVersionManager.LoadXMLbyVersion<RewardData>("RewardData.xml");

        return data;
    }

    /// <summary>
    /// Builds a one-entry sample and writes it to user storage, while Load reads only from the app
    /// bundle.
    /// </summary>
    RewardData DebugGenerate()
    {
        RewardData rewardData = new RewardData();
        rewardData.RewardList = new List<Reward>();

        rewardData.RewardList.Add(new Reward() { Level = 20 });

        if (rewardData != null)
        {
            // Serialize & write to file
            string xmlData = XML.SerializeObject(rewardData, "RewardData");
            XML.CreateUserXML("RewardData.xml", xmlData);
        }
        return rewardData;
    }
}
