/*
 * Loads booster definitions from XML, tracks which start-of-game boosters the player has picked,
 * and runs the select, pay and cancel cycle for in-game boosters. Init picks a data file, possibly
 * after an asynchronous time and location check, and NormalStart loads it or copies the bundled
 * default into user storage. Start-game boosters are added with AddStartBooster and handed out
 * once by GetStartGameBooster. An in-game booster must be chosen with SelectInGameBooster before
 * UseInGameBooster charges gold; when gold runs short, the purchase finishes in GetGoldCallback
 * after the gold popup returns. Update drains booster-bound scene messages every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class BoosterManager : MonoBehaviour
{
	/// <summary>
	/// Start-of-game boosters picked for the next game; AddStartBooster keeps it free of duplicates
	/// and GetStartGameBooster removes the ones it returns.
	/// </summary>
	List<BoosterTypeDef> currentBooster;

	BoosterData boosterData;
	List<BoosterConfig> boosterConfigs;

	/// <summary>
	/// When true, NormalStart replaces whatever Load returned with the bundled default.
	/// </summary>
	bool ForceCopy;
	
	/// <summary>
	/// Assigned in Start, so other objects can reach the manager only after Unity has called Start.
	/// </summary>
	public static BoosterManager inst;
	
	string boosterDataFileName;
	
	PromotionEvent currentPromotion;

	/// <summary>
	/// Records that SelectInGameBooster switched the scene state, so RemoveAllInGameBooster
	/// switches back only once.
	/// </summary>
	private bool _isBoosterActive = false;
	
	void Start ()
	{
		inst = this;
		currentBooster = new List<BoosterTypeDef>();
	}

	void NormalStart()
	{
		Debug.Log("BoosterManager.NormalStart");
		// Only the XMas promotion with GoogleTime.IsCountryPass set selects the summer file; a
		// null promotion, as on the first call from Init before the time check finishes, gives the
		// default file.
		if(currentPromotion != null && currentPromotion.EventName == "XMas" && GoogleTime.IsCountryPass)
		{
			boosterDataFileName = "BoosterDataSummer.xml";
		}
		else
		{
			boosterDataFileName = "BoosterData.xml";
		}
		
		boosterData = Load();
		
		// A null load, or ForceCopy, falls back to the bundled file, which CloneFromDefault also
		// writes to user storage.
		if (ForceCopy || boosterData == null)
		{
			boosterData = CloneFromDefault();
		}
	}
	
	
	void SuccessCheckTime(bool promotion)
	{
		// Runs after the Google time check; the promotion is looked up by that time, then a
		// location check follows whose callback reloads the data with the new promotion.
		currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
		GoogleTime.inst.CheckGoogleLocation(SuccessCheckLocation);
	}

	void SuccessCheckLocation(bool promotion)
	{
		NormalStart();
	}
	
	public void Init()
	{
		bool needCheckPromotion = GoogleTime.inst.IsLocalTimeMeetPromotion();
		// The time check is asynchronous, so NormalStart below runs first with no promotion and
		// may run again from SuccessCheckLocation once both checks succeed.
		if(needCheckPromotion)
		{
			GoogleTime.inst.CheckGoogleTime(SuccessCheckTime);
		}

		NormalStart();
	}

	public Booster GetBooster(BoosterTypeDef bt){
		// Returns null when no booster of that type is defined; boosterData must already be loaded
		// through Init.
		return boosterData.Boosters.Find(m => m.BoosterType == bt);
	}

	public bool CheckBoosterAvailable(BoosterTypeDef bt){
		return currentBooster.Contains(bt);
	}
	
	public void RemoveBooster(BoosterTypeDef bt){
		currentBooster.Remove(bt);
	}

	public bool IsBoosterUnlocked(BoosterTypeDef bt){
		// Strict comparison: a booster with AvailableAfterLevel 5 is unlocked when the last
		// unlocked level is 6, not when it is 5.
		return boosterData.Boosters.Exists(m => m.BoosterType == bt && m.AvailableAfterLevel < Main.inst.userInfo.GetLastUnlockedLevel());
	}

	public List<BoosterTypeDef> GetStartGameBooster(){
		List<BoosterTypeDef> resultBooster = new List<BoosterTypeDef>();
		// UsageType is a bit mask, so a booster flagged for several usages still matches
		// StartGame. Returned boosters are removed from currentBooster, so a second call returns
		// only boosters added since.
		List<Booster> bList = boosterData.Boosters.FindAll(m => (m.UsageType & BoosterUsageTypeDef.StartGame) > 0 && m.AvailableAfterLevel < Main.inst.userInfo.GetLastUnlockedLevel());
		foreach(Booster b in bList){
			if(currentBooster.Contains(b.BoosterType)){
				resultBooster.Add (b.BoosterType);
				currentBooster.Remove(b.BoosterType);
			}
		}

		return resultBooster;
	}

	public bool AddStartBooster(BoosterTypeDef boosterType){
		// Returns false when the type is not an unlocked start-game booster or is already picked.
		Booster b = boosterData.Boosters.Find(m => (m.UsageType & BoosterUsageTypeDef.StartGame) > 0 && m.AvailableAfterLevel < Main.inst.userInfo.GetLastUnlockedLevel() && m.BoosterType == boosterType);
		if(b != null){
			if(!currentBooster.Contains(boosterType)){
				currentBooster.Add(boosterType);
				return true;
			}
		}

		return false;
	}

	public void InitBoosterConfig(){
		boosterConfigs = new List<BoosterConfig>();
	}

	public List<BoosterTypeDef> GetAvailableBooster(LevelData.OBJECTIVE objective, LevelData.CONSTRAINT constraint, int usageType){
		List<BoosterTypeDef> resultList = new List<BoosterTypeDef>();
		// A usage containing the StartGame bit takes precedence and yields a fixed list rather
		// than one read from data; e.g. a TimeAttack level gives StartWithVHBoom,
		// StartWithColorBoom and FreezeTime. Otherwise only an exact InGame value reads the data.
		if((usageType & BoosterUsageTypeDef.StartGame) > 0) {
			resultList.Add(BoosterTypeDef.StartWithVHBoom);
			resultList.Add(BoosterTypeDef.StartWithColorBoom);

			if(constraint == LevelData.CONSTRAINT.MoveCount){
				resultList.Add(BoosterTypeDef.FiveMoreMove);
			}
			else if (constraint == LevelData.CONSTRAINT.TimeAttack){
				resultList.Add(BoosterTypeDef.FreezeTime);
			}
		} else if(usageType == BoosterUsageTypeDef.InGame){
			// Matches UsageType equal to InGame only, so a booster carrying InGame plus other bits
			// is left out.
			List<Booster> bList = boosterData.Boosters.FindAll(m => m.UsageType == BoosterUsageTypeDef.InGame);
			foreach(Booster b in bList){
				resultList.Add(b.BoosterType);
			}
		}

		return resultList;
	}

	public bool UseInGameBooster(BoosterTypeDef bt, Action<bool> callback){
		// Returns false unless this same type was selected with SelectInGameBooster; true means
		// payment either completed or is pending on the gold popup.
		if(tempBooster == null || tempBooster.BoosterType != bt) {
			return false;
		}

		if(Main.inst.userInfo.gold >= tempBooster.Cost){
			Main.inst.userInfo.gold -= tempBooster.Cost;
			UserInfoManager.Save();
			callback(true);
		} else {
			// Not enough gold: the game pauses and the callback is kept for GetGoldCallback, which
			// the popup calls with the same "InGameBooster" tag.
			GameScene.GameSceeneManager.inst.Pause();
			tempCallback = callback;
			PopupManager.inst.SpawnSpecialPopup(POPUP_TYPE.GET_GOLD, "InGameBooster", GetGoldCallback);
		}
		
		return true;

	}

	private Action<bool> tempCallback;
	private Booster tempBooster;
	public bool SelectInGameBooster(BoosterTypeDef bt)
	{
		// Both branches select the booster; replacing an earlier selection first clears the
		// selected booster UI. Always returns true.
		if(tempBooster == null)
		{
			tempBooster = GetBooster(bt);
			_isBoosterActive = true;

			SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.BoosterActive);

			return true;
		}
		else
		{
			GUIManager.inst.UnSelectAllBooster();
			tempBooster = GetBooster(bt);
			_isBoosterActive = true;

			SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.BoosterActive);

			return true;
		}
	}

	public void RemoveAllInGameBooster()
	{
		tempBooster = null;
		tempCallback = null;

		if(_isBoosterActive)
		{
			// If Deactivated Booster used to be Activated, Switch Back to the Previous Scene
			SceneStateManager.SwitchToPreviousScene();
		}

		_isBoosterActive = false;
	}

	public bool IsAnyActiveInGameBooster()
	{
		// Reflects tempBooster, which GetGoldCallback clears, rather than _isBoosterActive.
		return tempBooster != null;
	}

	public void GetGoldCallback(string param){
		Debug.Log("BoosterManager : GetGoldCallback - Called " + param);

		// Gold is checked again because the popup may or may not have added enough. The selection
		// and callback are cleared either way, while _isBoosterActive stays set for
		// RemoveAllInGameBooster.
		if(param == "InGameBooster"){
			bool success = false;
			if(Main.inst.userInfo.gold >= tempBooster.Cost){
				Main.inst.userInfo.gold -= tempBooster.Cost;
				UserInfoManager.Save();
				success = true;
			}

			if(tempCallback != null){
				tempCallback(success);
			}

			tempCallback = null;
			tempBooster = null;
		}
	}

	private BoosterData CloneFromDefault()
	{
		// Returns null when LoadAppBundleXML gives an empty string; otherwise the bundled text is
		// also written to user storage so later loads find it there.
		string xmlAppBundle = XML.LoadAppBundleXML(boosterDataFileName);
		
		if (xmlAppBundle != string.Empty)
		{
			BoosterData boosterData = XML.DeserializeObject(xmlAppBundle, "BoosterData") as BoosterData;
			XML.CreateUserXML(boosterDataFileName, xmlAppBundle);
			return boosterData;
		}
		
		return null;
	}
	
	private BoosterData DebugGenerate()
	{
		// Builds a single default Booster and writes it as the user file under the current
		// boosterDataFileName.
		BoosterData boosterData = new BoosterData();
		boosterData.Boosters = new List<Booster>();
		boosterData.Boosters.Add(new Booster());
		
		if (boosterData != null)
		{
			string xmlAppBundle = XML.SerializeObject(boosterData, "BoosterData");
			XML.CreateUserXML(boosterDataFileName, xmlAppBundle);
			return boosterData;
		}
		
		return null;		
	}

	private BoosterData Load(){	
		// NormalStart treats a null result as a missing file and copies the default.
		return FileVersionManager.LoadXMLbyVersion<BoosterData>(boosterDataFileName);
	}

	// Checking Booster Scene State Messages
	void CheckSceneStateMessage()
	{
		// Messages for the Booster destination are read every frame; only Scene events act, and
		// only while a booster aim is ready, by unselecting all boosters.
		var messageList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.MessageDestinationType.Booster);
		if(messageList != null && messageList.Count > 0)
		{
			Utils.LogWarning("BoosterManager.CheckSceneStateMessage() MSG.Count: " + messageList.Count);
			foreach(var msg in messageList)
			{
				if(msg.EventType == (int)SceneStateManager.MessageEventType.Scene)
				{
					if(GUIManager.inst.IsBoosterAimReady)
					{
						Utils.LogWarning("BoosterManager.CheckSceneStateMessage() msg.EventType: SceneEvent.Cancel");
						GUIManager.inst.UnSelectAllBooster();
					}
				}
			}

			// All messages for this destination are cleared after the loop, including other event
			// types, so each is handled at most once.
			SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.MessageDestinationType.Booster);
		}
	}	

	public void Update()
	{
		CheckSceneStateMessage();
	}
}
