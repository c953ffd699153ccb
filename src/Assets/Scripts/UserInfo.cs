/*
 * Holds the saved player profile: per-level progress records, ticket counts, gold, lotto and video
 * timing, and assorted flags. Level records share one list. Ids from 1 upward are normal levels,
 * and 10000 plus a chapter number marks a chapter entry; GenerateDefaultData builds both ranges.
 * Many lookups use Find by id and dereference the result, so an unknown id throws. Ticket refill
 * works from lastPlayTime: each UpdateTicket call adds one ticket once the interval since that
 * moment has passed, then moves lastPlayTime forward by one interval. The ticket and lotto methods
 * read and write these time fields on Main.inst.userInfo and persist through UserInfoManager.Save.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One progress record per level id. For chapter ids, hiScore is set by HandleVersionUpdates and
/// UserInfoManager.ValidataUserInfo, and CalulateLottoCountDown uses it as an index.
/// </summary>
public class UserLevelData
{
	
	public int levelId;
	public bool unlocked;
	public int hiScore;
	public int playCount;

    /// <summary>
    /// Leaves levelId and playCount unchanged, so a reset record keeps its identity and play
    /// history.
    /// </summary>
    public void Reset()
    {
        unlocked = false;
        hiScore = 0;
    }

    //DEBUG
    public void DebugGenerateDefault()
    {
        Reset();
    }
}

// User Data that Save in device store.
public class UserInfo : IUserData
{
    /// <summary>
    /// Excluded from XML, so the selected level and its name are not stored with the profile.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public int levelId;
    [System.Xml.Serialization.XmlIgnore]
    public string levelName;
    

    // #If lucky button feature is enabled, it indicates that the current user is new to lotto system
    public bool isPassLevel = false;

    // Ready-to-Use Lives: a new profile's are full (GameConfig.TicketSlot), so it is not taken for a played one (UserInfoManager.xmlIsValid)
    public int ticket = 5;
    // Waiting-to-Use Lives
    public int passport;

    // the actual gold number, wild card store decrypted gold value to prevent cheat
    public int _gold;
    // the encrypted gold value.
    public string goldEncypt = string.Empty;
    
    public bool isLoggedIn;
    public bool firstPostFeed = true;
    /// <summary>
    /// FileTime value marking when the current ticket countdown started. AddTicket moves it forward
    /// by one interval for each ticket earned over time.
    /// </summary>
    public long lastPlayTime;
    /// <summary>
    /// FileTime set by SetLottoTime; GetLottoTime measures the remaining wait from it.
    /// </summary>
    public long startLottoTime;
    /// <summary>
    /// Stays 0 until some chapter id first passes through SetLevelUnlocked. HandleVersionUpdates
    /// treats 0 together with a chapter as the last unlocked entry as a profile that needs its
    /// chapter forced open.
    /// </summary>
    public long countDownStartTime;
    /// <summary>
    /// FileTime of the day on which RecordShownVideo last restarted the daily count.
    /// </summary>
    public long watchedVideoDate;
   

    
    public int videosWatched;
    public bool facebookLiked = false;

    /// <summary>
    /// Kept sorted by id by UserInfoManager.Init; the FindLast calls in GetLastUnlockedLevel depend
    /// on that order.
    /// </summary>
    public List<UserLevelData> userLevelData = new List<UserLevelData>();

    public bool isRanOutHeartFirstTime = true;

    public bool freezeTime;
    public bool moreTicket;
    public bool paintOne;

    public bool anyMessage;
    public int messageCount;

    public bool isFBAdMobileInstallPushed;

    public bool tokenSent;
    public bool milenortokenSent;

    public bool lottoResult;


    // first data sent
    public string installedDate = System.DateTime.UtcNow.ToString("yyyy/MM/dd");

    // cheat log
    public bool cheatLogged;

    // track last predefine id
    public int lastPredefined;

    public string lastActiveTime;

    /// <summary>
    /// Guards UpdateTicket and FullfillTicket. AddTicket takes no lock itself, so when UpdateTicket
    /// calls it, it runs inside that lock.
    /// </summary>
    private object forLock = new object();

    public int timeFail;

    // "lastInviteTime" reflect last time to invite friend (send app request), daily exclusive event reward is base on this value
    public long lastInviteTime = 0;
    public long lastSupportTime = 0;

    // property of the game's hard currency (GOLD). 
    public int gold
    {
        get { return _gold; }
        set { 
            // Only decreases are reported, with the amount spent, and only while a logger exists.
            // For example, going from 50 to 35 reports 15, while raising gold reports nothing.
            // Assignments made while loading, such as the decrypted value in UserInfoManager, pass
            // through here too.
            if (_gold > value && FacebookEventLoggerManager.logger != null)
            {
                FacebookEventLoggerManager.logger.SpendCredit("hardCurrency", "goldBar", _gold - value);
            }

            _gold = value; 
        }
    }

    public void Init()
    { 
        // other init placed here.
    }

    /// <summary>
    /// Rebuilds the level list from scratch: normal levels 1 to levelCount with only level 1
    /// unlocked, then chapter ids 10001 to 10000 plus ChapterCount, all locked. With levelCount 3
    /// and ChapterCount 2 the ids are 1, 2, 3, 10001 and 10002. Tickets, gold and lastPlayTime are
    /// left as they are.
    /// </summary>
    public void GenerateDefaultData()
    {
        passport = 0;
        startLottoTime = 0;
        isPassLevel = false;
        freezeTime = false;
        moreTicket = false;
        paintOne = false;

        userLevelData = new List<UserLevelData>();

        UserLevelData levelData = new UserLevelData();
        for (int i = 1; i <= LevelDataManager.levelCount; i++)
        {
            levelData = new UserLevelData();
            levelData.levelId = i;
            levelData.DebugGenerateDefault();
            
            levelData.unlocked = (i == 1) ? true : false;
            userLevelData.Add(levelData);
        }

        for (int i = 1; i <= LevelDataManager.ChapterCount; i++)
        {
            levelData = new UserLevelData();
            levelData.levelId = 10000 + i;
            levelData.DebugGenerateDefault();

            userLevelData.Add(levelData);
        }

    }

    public void HandleVersionUpdates()
    {
        int lastunlocked = GetLastUnlockedLevel();
        // When the furthest unlocked entry is a chapter but no chapter countdown was ever started,
        // that chapter gets hiScore 3. A message with event type AFTER is then queued for the
        // unlock-level popup scene.
        if (countDownStartTime == 0 && lastunlocked > 10000)
        {
            Debug.Log("UNLOCKING");
            SetLevelHiscore(lastunlocked, 3);

            // force unlock new chapter.
            MessageData messageData = new MessageData { EventType = (int)MessageData.EEventType.AFTER, To = (int)SceneManager.EScene.Popup_UnlockLevel};
            SceneManager.inst.PushMessageData(messageData);
        }
    }

    public bool GetLevelUnlocked(int id)
    {
        if (UserInfoManager.unlockAllLevel) return true;
        // The unlockAllLevel flag returns before the lookup; otherwise an id with no record
        // throws.
        return userLevelData.Find(m => m.levelId == id).unlocked;
    }

    public int GetLastUnlockedLevel(bool isJustNormalLevel = false)
    {
        // FindLast returns the highest matching id only because the list is sorted by id, and it
        // throws when nothing matches. With isJustNormalLevel, the result is the highest unlocked
        // normal level, or the highest normal level when all are unlocked, capped at the
        // coming-soon level. Otherwise it is the highest unlocked id of any kind. When that id is
        // a chapter, the highest unlocked normal level replaces it if that level lies past the
        // chapter's border. Example: chapter 10002 is unlocked, chapter 2's border level is 40,
        // and the highest unlocked normal level is 43, so the result is 43; with 38, the result
        // stays 10002.
        int lastLevel = 0;
        if (isJustNormalLevel)
        {
            lastLevel = UserInfoManager.isUnlockAllLevel() ?
            userLevelData.FindLast(m => m.levelId > 0 && m.levelId < 10000).levelId :
            userLevelData.FindLast(m => (m.unlocked && m.levelId > 0 && m.levelId < 10000)).levelId;

            if (lastLevel > LevelDataManager.GetCommingSoonLevel())
                lastLevel = LevelDataManager.GetCommingSoonLevel();
        }
        else
        {
            lastLevel = UserInfoManager.isUnlockAllLevel() ?
                userLevelData.FindLast(m => m.levelId > 0).levelId :
                userLevelData.FindLast(m => m.unlocked).levelId;

            if (lastLevel > 10000)
            {
                // The chapter number, used 1-based to index the border list.
                int chap = lastLevel % 10000;
                int lastNormal = userLevelData.FindLast(m => (m.unlocked && m.levelId > 0 && m.levelId < 10000)).levelId;

                if (lastNormal > LevelDataManager.GetCommingSoonLevel())
                    lastNormal = LevelDataManager.GetCommingSoonLevel();

                if (lastNormal > LevelDataManager.GetBorderLevelList()[chap - 1].level)
                    lastLevel = lastNormal;
            }
        }
        return lastLevel;
    }

    public void SetLevelUnlocked(int id, bool levelUnlocked)
    {
        // Ids without a record are ignored. Any call on a chapter id, including a lock, starts
        // countDownStartTime, but only the first time; later calls keep the original value.
        UserLevelData data = userLevelData.Find(m => m.levelId == id);
        if (data != null)
        {
            data.unlocked = levelUnlocked;
            if (id > 10000)
            {
                if (countDownStartTime == 0)
                    countDownStartTime = System.DateTime.Now.ToFileTime();
            }   
        }
    }

    // Score Target are keep inside Level Data

	#region Level Score
    public bool SetLevelHiscore(int id, int score)
    {
        UserLevelData data = userLevelData.Find(m => m.levelId == id);
        if (data != null)
        {
            // Returns true only when the new score beats the stored one. Equal or lower scores and
            // unknown ids return false.
            if (data.hiScore < score)
            {
                data.hiScore = score;
                return true;
            }   
        }
        return false;
    }

    public int GetLevelHiscore(int id)
    {
        // This lookup and the play-count ones below throw on an id with no record.
        return userLevelData.Find(m => m.levelId == id).hiScore;
    }

    public void InscreaseLevelPlayCount(int id)
    {
        // Increments the stored record directly, since UserLevelData is a class held by the list.
        userLevelData.Find(m => m.levelId == id).playCount++;
    }
    public int GetLevelPlayCount(int id)
    {
        return userLevelData.Find(m => m.levelId == id).playCount;
    }

    public int GetLevelStar(LevelData levelData)
    {
        // Checks scoreTarget[2], then [1], then [0], returning 3, 2 or 1 at the first one reached.
        // For example, targets 1000, 2000 and 3000 with hiScore 2500 give 2, and below 1000 gives
        // 0. A null levelData also gives 0.
        if (levelData != null)
        {
            UserLevelData userLevelData = this.userLevelData.Find(m => m.levelId == levelData.id);
            if (userLevelData.hiScore >= levelData.scoreTarget[2])
            {
                return 3;
            }
            else if (userLevelData.hiScore >= levelData.scoreTarget[1])
            {
                return 2;
            }
            else if (userLevelData.hiScore >= levelData.scoreTarget[0])
            {
                return 1;
            }
        }

        return 0;
    }

    public int GetLevelStar(int id)
    {
        // Chapter ids get 0 without loading any level data.
        if (id > 10000) return 0;
        LevelData levelData = LevelDataManager.LoadLevel(id);
        return GetLevelStar(levelData);
    }
    #endregion Level Score


    
    #region Ticket Method
    // Add one ticket per 15 min (or defined time in config), this acts as timer for user to go to play.
   public TimeSpan UpdateTicket()
    {
        lock (forLock)
        {
            // moreTicket switches the cap from TicketSlot to ExtraTicketSlot.
            int ticketSlot = this.moreTicket ? GameConfig.inst.ExtraTicketSlot : GameConfig.inst.TicketSlot;
            // A full count returns zero and leaves lastPlayTime untouched.
            if (this.ticket >= ticketSlot)
                return TimeSpan.Zero;

            // Check if the last play 
            if (DateTime.FromFileTime(Main.inst.userInfo.lastPlayTime) > DateTime.Now)
                Main.inst.userInfo.lastPlayTime = DateTime.Now.ToFileTime();

            // A lastPlayTime in the future was just pulled back to now, so the countdown below
            // never exceeds one interval.
            System.DateTime lastPlayTime = System.DateTime.FromFileTime(Main.inst.userInfo.lastPlayTime);
            // The countdown is lastPlayTime plus TicketCountDown seconds, minus now. Example: with
            // a 900-second interval and lastPlayTime 1000 seconds ago, it is -100. One ticket is
            // added, lastPlayTime moves 900 seconds forward, and the next ticket is due in 800
            // seconds. Only one ticket is added per call, so after a long absence repeated calls
            // catch up one ticket at a time. The returned value is the countdown from before the
            // add and may be negative.
            System.TimeSpan ticketCountDown = lastPlayTime.AddSeconds(GameConfig.inst.TicketCountDown) - DateTime.Now;

            if (ticketCountDown.TotalSeconds <= 0)
            {
                AddTicket(false);
            }
            return ticketCountDown;
        }
    }

    // Set user's ticket to full and reset the last play time so user can start playing without waiting for a while.
   public void FullfillTicket()
    {
        lock (forLock)
        {
            int ticketSlot = this.moreTicket ? GameConfig.inst.ExtraTicketSlot : GameConfig.inst.TicketSlot;
            ticket = ticketSlot;
            // Restarting the countdown at now means refill timing begins fresh from a full count.
            Main.inst.userInfo.lastPlayTime = DateTime.Now.ToFileTime();
            UserInfoManager.Save();
        }        
    }

    // Add ticket flagging that ticket should be added according to time pass.
    // Also counting down the next ticket to be added
   public void AddTicket(bool isFree = false)
    {
        // When isFree is false, lastPlayTime advances by exactly one interval instead of jumping
        // to now, so time beyond the interval carries over to the next ticket. Free tickets leave
        // the countdown alone.
        int ticketSlot = this.moreTicket ? GameConfig.inst.ExtraTicketSlot : GameConfig.inst.TicketSlot;
        if (this.ticket < ticketSlot)
        {
            ticket++;
            if (!isFree)
            {
                System.DateTime lastPlayDate = System.DateTime.FromFileTime(Main.inst.userInfo.lastPlayTime);
                lastPlayDate = lastPlayDate.AddSeconds(GameConfig.inst.TicketCountDown);
                lastPlayTime = lastPlayDate.ToFileTime();
            }
        }

        // Saves even when the cap blocked the increment.
        UserInfoManager.Save();
    }

   public bool IsTicketFull()
   {
       int ticketSlot = this.moreTicket ? GameConfig.inst.ExtraTicketSlot : GameConfig.inst.TicketSlot;
       return this.ticket >= ticketSlot;
   }
    #endregion


    #region Lotto Machine
    // Set when lotto start spinning
    public void SetLottoTime()
    {
        // Records the start of the lotto wait as FileTime ticks and persists it at once.
        Main.inst.userInfo.startLottoTime = DateTime.Now.ToFileTime();
        
        UserInfoManager.Save();

    }
    // Get Lotto Time
    public TimeSpan GetLottoTime()
    {
        System.DateTime lastPlayTime = System.DateTime.FromFileTime(Main.inst.userInfo.startLottoTime);
        // The remaining wait is startLottoTime plus CalulateLottoCountDown seconds, minus now,
        // clamped to zero once reached. The length is recomputed from current progress on every
        // call. Example: started 50 seconds ago with a 60-second wait leaves 10 seconds.
        System.TimeSpan lottoCountDown = lastPlayTime.AddSeconds(CalulateLottoCountDown()) - DateTime.Now;
        if (lottoCountDown.TotalMilliseconds > 0)
        {
            return lottoCountDown;
        }
        else
        {
            return TimeSpan.Zero;
        }
    }

    public int CalulateLottoCountDown()
    {
        // A configured LottoCountDown of exactly 20 is returned as it is. Any other configured
        // value is not used, and the wait comes from the chapter border instead.
        if (GameConfig.inst.LottoCountDown == 20)
        {
            return 20;
        }
        else
        {
            int lvlUnlock = GetLastUnlockedLevel(false);
            BorderLevel bordergLevel = LevelDataManager.GetChapterBorder(lvlUnlock);

            int lvlScore = GetLevelHiscore(lvlUnlock);
            if (lvlScore >= 3) lvlScore = 2;

            // Splits the border's comma-separated lottoTime and indexes it by the last unlocked
            // entry's hiScore, capped at 2. For example, "60,120,180" with hiScore 3 picks 180,
            // and with hiScore 0 picks 60. Non-numeric text makes Convert.ToInt32 throw.
            int countdown = Convert.ToInt32(bordergLevel.lottoTime.Split(',')[lvlScore]);

            

            return countdown;
        }

    }
    #endregion Lotto Machine


    public void RecordShownVideo()
    {
        // A new day is detected when at least 24 hours separate today's midnight from the stored
        // day, and the count then restarts at 1; otherwise it grows. While watchedVideoDate is
        // still 0, the stored day lies centuries back, so the first call starts a new count.
        if (DateTime.Today - DateTime.FromFileTime(watchedVideoDate) >= new System.TimeSpan(24, 0, 0))
        {
            watchedVideoDate = DateTime.Today.ToFileTime();
            videosWatched = 1;

        }
        else
        {
            videosWatched++;
        }
    }



}
