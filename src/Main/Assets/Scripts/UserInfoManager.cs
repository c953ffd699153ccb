/*
 * Owns the single in-memory UserInfo and moves it between memory and an injected ILocalStorage.
 * Init picks a source: a generated default in debug mode, else saved data, else the bundled
 * default. It then appends level and chapter records newly defined by the level data, sorts them
 * by id, and saves if anything changed. Load migrates an older UserInfo.xml into storage, keeps a
 * SafeUserInfo backup of any profile that looks played, and falls back to that backup otherwise.
 * ValidataUserInfo later repairs unlock flags and chapter scores.
 */
using System.Security.Cryptography;
using System.IO;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;



public class UserInfoManager   // Data that store in secured place in device.
{
    static private ILocalStorage persistentStore;

    
    /// <summary>
    /// Starts as a fresh UserInfo. Init replaces or fills it, and every caller receives this same
    /// object.
    /// </summary>
    static UserInfo userInfo = new UserInfo();

    static bool isDataReady = false;

    public static bool unlockAllLevel = false;


    // Static
    public static UserInfo Init(ILocalStorage store = null) // called in Main.Init()
    {
        persistentStore = store;
        // Load file from secure place.
        
        bool isUpdate = false;
        if (Main.debugGenerateAllData)
        {
            DebugGenerateDefault();
            isUpdate = true;
        }
        else
        {
            // If Load fails and the bundle has no UserInfo.xml, the initial empty profile stays,
            // and the steps below give it its level records.
            if (!Load())
            {
                CloneFromDefault();
                isUpdate = true;
            }
            
        }


        // update if new level added
        int newLevelCount = LevelDataManager.levelCount - userInfo.userLevelData.FindAll(m => m.levelId<10000).Count;
        // Appends ids after those already stored. With levelCount 50 and 48 normal records, i runs
        // 2 then 1, adding ids 49 and 50. A zero or negative difference adds nothing.
        for (int i = newLevelCount; i > 0; i--)
        {
            isUpdate = true;
            userInfo.userLevelData.Add(new UserLevelData() { levelId = LevelDataManager.levelCount - i + 1 });
        }

        // update if chapter added
        for (int i = 1; i <= LevelDataManager.ChapterCount; i++)
        {
            int borderId = 10000 + i;
            UserLevelData chapter = userInfo.userLevelData.Find(m => m.levelId == borderId);
            // Each chapter id from 10001 to 10000 plus ChapterCount is added, locked, when absent.
            if (chapter == null)
            {
                userInfo.userLevelData.Add(new UserLevelData() { levelId = borderId });
            }
        }

        // Sorting puts normal levels before chapter ids and lets UserInfo's FindLast calls return
        // the highest matching id.
        userInfo.userLevelData = userInfo.userLevelData.OrderBy(m => m.levelId).ToList();

        // data loaded.
        isDataReady = true;
        Debug.Log("UserInfoManager.Init() gold: " + userInfo.gold + " ticket: " + userInfo.ticket + " last unlocked: " + userInfo.GetLastUnlockedLevel());

        // Writes only when data was generated, cloned, or given new level records.
        if (isUpdate) Save();
        return userInfo;
    }


    public static void SetLocalStorage(ILocalStorage store)
    {
        persistentStore = store;
    }

    // Saving the file into file in secure place.
    public static void Save()
    {
        // isDataReady becomes true at the end of Init, or in Load once data is found.
        // persistentStore must already be set, through Init or SetLocalStorage.
        if (isDataReady == false) return;  // dont save default data to the file.
        Debug.Log("Writing UserInfoFile");
        persistentStore.SaveUserData(userInfo, "UserInfo");
        
    }

    // Load the file from secure place. 
    static bool Load()
    {
        // An old UserInfo.xml, when present, wins over storage: it is deleted and rewritten into
        // storage under the key UserInfo, so the migration happens once.
        UserInfo data = LoadOldUserInfo();

        if (data == null)
        {
            data = persistentStore.LoadUserData<UserInfo>("UserInfo");
        }
        else
        {
            Debug.Log("UserServerInfo:: Load from old data");
            Debug.Log("UserServerInfo:: Last unlock " + data.GetLastUnlockedLevel());
            XML.DeleteUserXML("UserInfo.xml");
            persistentStore.SaveUserData(data, "UserInfo");

        }


        // A profile that looks played is copied to the SafeUserInfo backup; any other profile is
        // replaced by that backup, which may itself be null.
        if (xmlIsValid(data))
        {
            Debug.Log("GOOD DATA");
            XML.DeleteUserXML("SafeUserInfo.xml");
            persistentStore.SaveUserData(data, "SafeUserInfo");
        }
        else
        {
            data = persistentStore.LoadUserData<UserInfo>("SafeUserInfo");
        }
        


        if (data != null) data.HandleVersionUpdates();

        if (data != null)
        {
            userInfo = data;
            isDataReady = userInfo != null;
            return isDataReady;
        }
        return false;
    }


    // Check validation of the userinfo
    public static bool xmlIsValid(UserInfo data)
    {
        if (data != null)
        {
            // Treats a profile as played if its last unlocked level is past 1, it has fewer than 5
            // tickets, or it holds any gold. A new profile with level 1 unlocked, 5 tickets and no
            // gold fails, while the same profile with 1 gold passes. Null fails.
            if (data.GetLastUnlockedLevel() > 1 || data.ticket < 5 || data.gold > 0)
            {
                return true;
            }
        }
        return false;
    }


    static UserInfo LoadOldUserInfo()
    {
        UserInfo data;

        string XMLresult = string.Empty;
        XMLresult = XML.LoadUserXML("UserInfo.xml");

        if (XMLresult != string.Empty)
        {
            data = XML.DeserializeObject(XMLresult, "UserInfo") as UserInfo;
            // The old file keeps gold encrypted in goldEncypt. A non-empty decryption is parsed
            // and assigned through the gold setter, and int.Parse throws on non-numeric text.
            string gold2 = StringCipher.Decrypt(data.goldEncypt, "<GOLD_CIPHER_PASSPHRASE>");
            if (gold2 != string.Empty)
            {
                data.gold = int.Parse(gold2);
            }
            return data;
        }

        return null;


    }

    // Generate Default Data starting level 1 unlocked.
    public static void DebugGenerateDefault()
    {
        userInfo.GenerateDefaultData();
    }

    // remove xml data save file *SAFE* just in case userinfo is broken.
    public static void RemoveSafeUserData()
    {
        // Picks the folder by platform: Android and iOS use persistentDataPath, and other
        // platforms a path relative to dataPath.
        string filePath = Application.dataPath + "/../../Documents/FruitCrush/";
        if (Application.platform == RuntimePlatform.Android)
        {
            filePath = Application.persistentDataPath + "/";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            filePath = Application.persistentDataPath + "/FruitCrush/";

        }


        // LocalStorage keeps the safe copy in the account's folder
        LocalStorage store = persistentStore as LocalStorage;
        // When the store is a LocalStorage with an account id, the backup sits in that account's
        // subfolder. A missing file is skipped rather than deleted.
        if (store != null && !string.IsNullOrEmpty(store.AccountId)) filePath += store.AccountId + "/";
        if (System.IO.File.Exists(filePath + "SafeUserInfo.xml"))
        {
            System.IO.File.Delete(filePath + "SafeUserInfo.xml");
        }
    }


    // Load user file from the UserInfo.xml.
    public static UserInfo CloneFromDefault()
    {
        string XMLresult = string.Empty;
        XMLresult = XML.LoadAppBundleXML("UserInfo.xml");
        // Only a non-empty bundled file replaces the in-memory profile; otherwise the current one
        // is returned unchanged.
        if (XMLresult != string.Empty)
        {
            userInfo = XML.DeserializeObject(XMLresult, "UserInfo") as UserInfo;
            userInfo.Init();
        }
        return userInfo;
    }


    // Reset User file and save.
    public static UserInfo ResetToDefault()
    {
        // Regenerates the levels on the same object, clears the current level selection and saves.
        // Tickets and gold are kept.
        userInfo.GenerateDefaultData();
        Main.inst.currentLevelData = null;
        Save();
        return userInfo;
    }


    // Validate the userinfo when first load
    // make sure the user borders are unlocked correctly.
    // check lotto time.
    public static bool ValidataUserInfo()
    {
        if (userInfo == null) return false;

        try
        {
            int lastUnlocked = userInfo.GetLastUnlockedLevel(true); // get last unlocked id in range 0-9999

			// Marks every normal level below the last unlocked one as unlocked. Chapter ids are
			// all above it and stay untouched.
			Debug.Log("lastUnlockedLevel " + lastUnlocked);
            // before last unlocked level, every level must be unlocked
            userInfo.userLevelData.FindAll(m => m.levelId < lastUnlocked).ForEach(n =>
            {
                n.unlocked = true;
            });

            int latestChapter = LevelDataManager.GetCurrentChapterNo(lastUnlocked);
            List<BorderLevel> normalLevels = LevelDataManager.GetBorderLevelList();
            for (int i = 1; i <= normalLevels.Count; i++)
            {
                // Chapter i is unlocked when it comes before the current chapter, or when its
                // border level has at least one star. Earlier chapters get hiScore 3.
                if (i < latestChapter || userInfo.GetLevelStar(normalLevels[i - 1].level) > 0)
                {
                    UserLevelData chapter = userInfo.userLevelData.Find(m => m.levelId == 10000 + i);
                    chapter.unlocked = true;

                    if (i < latestChapter)
                    {
                        chapter.hiScore = 3;
                    }
                    else
                    {
                        // For the current chapter, a hiScore below 3 is replaced by the number of
                        // friend scores the server lists for that chapter id, then capped at 3.
                        // For example, 5 friend scores give 3, 2 give 2, and 0 give 0.
                        if (ServerUserManager.inst.serverFriendScoreList != null && ServerUserManager.inst.serverFriendScoreList.friendScoreList != null)
                        {
                            ServerFriendScore serverFriendScore = ServerUserManager.inst.serverFriendScoreList.friendScoreList.Find(m => m.levelID == 10000 + i);
                            if (serverFriendScore != null && serverFriendScore.friendScores != null)
                            {                     
                                if (chapter.hiScore < 3) {
                                    // hidden lotto.
                                    chapter.hiScore = serverFriendScore.friendScores.Count;
                                }
                                // fair game.
                                if (chapter.hiScore > 3) chapter.hiScore = 3;
                            } 
                        }                        
                    }
                }
                else
                {
                    // Chapters not yet reached are relocked and their score cleared.
                    UserLevelData chapter = userInfo.userLevelData.Find(m => m.levelId == 10000 + i);
                    chapter.unlocked = false;
                    chapter.hiScore = 0;
                }
            }

            UserLevelData lastPlayLevelData = userInfo.userLevelData.Find(m => m.levelId == lastUnlocked);
            BorderLevel borderLevelData = LevelDataManager.GetChapterBorder(10000+latestChapter);
            // If the last unlocked level is not the current chapter's border and its score reaches
            // the first target, the next id is unlocked. SetLevelUnlocked ignores an id with no
            // record.
            if (borderLevelData.level != lastPlayLevelData.levelId && lastPlayLevelData.hiScore >= LevelDataManager.LoadLevel(lastUnlocked).scoreTarget[0])
            {
                // force unlock next stage
                userInfo.SetLevelUnlocked(lastPlayLevelData.levelId + 1, true);
            }
        }
        catch (System.Exception ex)
        {
            // Any failed lookup above is logged, and the ticket check and save below still run.
            Debug.LogException(ex);
        }


        if (userInfo.IsTicketFull())
        {
            // FullfillTicket also restarts lastPlayTime at now and saves.
            userInfo.FullfillTicket();
        }


        Save();
        // Returns true whenever userInfo is non-null, even if repairs above failed.
        return true;
    }

    public static bool isUnlockAllLevel()
    {
        return unlockAllLevel;
    }




}
