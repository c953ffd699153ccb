using UnityEngine;

namespace NestCode
{
    // the game's helper around the Milenor ads: the placements it shows, and its video ads, whose confirmed
    // reward gives the player what the video was shown for
    public static class Utility
    {
        private static string videoReason;

        public static void Init(GameObject milenorObject, bool isDebug, string distributionChannel, string clientVersion, string buildId)
        {
            MilenorAds.RewardChanged += OnRewardChanged;
            MilenorAds.AddPlacement("RewardVideo");
            MilenorAds.AddPlacement("LevelStartInterstitial");
            MilenorAds.AddPlacement("PauseMenuPromo", 0, 0, Screen.width, Screen.height);
        }

        public static bool IsAdsReady(string placement)
        {
            return MilenorAds.IsReady(placement);
        }

        public static void ShowVideoAds(string placement, string reason)
        {
            videoReason = reason;
            MilenorAds.ShowAd(placement);
        }

        private static void OnRewardChanged(string placement, MilenorAds.RewardResult result, string voucherId)
        {
            if (result != MilenorAds.RewardResult.Confirmed)
                return;

            Debug.Log("[MilenorAds]: Reward " + videoReason + " voucher: " + voucherId);
            if (videoReason == "AddMoreHeart")
            {
                Main.inst.userInfo.AddTicket(true);
            }
            else if (videoReason == "AddPassport")
            {
                int gate = Main.inst.userInfo.levelId;
                Main.inst.userInfo.SetLevelHiscore(gate, Main.inst.userInfo.GetLevelHiscore(gate) + 1);
            }
            videoReason = null;
            Main.inst.userInfo.RecordShownVideo();
            UserInfoManager.Save();
        }
    }
}
