/*
 * Builds parameter dictionaries from the player's state in Main.inst.userInfo, the current level
 * data and a BoardManager, then logs named non-timed events through FlurryUtility. Every event
 * carries FacebookID and DateInstalled alongside its own keys. Purchases are also reported to
 * AdXUtillity and the Facebook logger, and a first success to the Facebook logger.
 * FlurryUtility.logEventWithParameters checks its init flag, so events sent before
 * FlurryUtility.Init are dropped.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook;
using AnalyticsEventUtility = FlurryUtility;

public class FlurryCustomEventManager : MonoBehaviour
{
	/// <summary>
	/// Set by Awake; with several instances the last one to wake is the one other code reaches.
	/// </summary>
	public static FlurryCustomEventManager inst;
	private void Awake()
	{
		inst = this;
	}

    public string FacebookID(){
        
        // Returns an empty string when no Facebook user is loaded, so the FacebookID key is always
        // present.
        return ServerUserManager.inst.fbUser != null ? ServerUserManager.inst.fbUser.Id : string.Empty;
    }
	

	public void LogEventWithFurthestLevelNumberAndPlayersCurrentGold (string eventName)
	{
		// Dictionary.Add throws on a repeated key, so each key may be added only once per event.
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel(false).ToString());
		dictionary.Add("PlayersCurrentGold", Main.inst.userInfo.gold.ToString());
        dictionary.Add("FacebookID", FacebookID());
       dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
		AnalyticsEventUtility.logEventWithParameters(eventName, dictionary, false);
	}

	/// <summary>
	/// An empty furtherestLevel is replaced by the furthest unlocked level, e.g.
	/// GetLastUnlockedLevel(false) returning 12 gives "12"; any non-empty value is sent as given.
	/// </summary>
	public void LogBuyGoldEvent (string productId, float usdPrice, string furtherestLevel = "")
	{
		if (furtherestLevel == string.Empty) {
			furtherestLevel = Main.inst.userInfo.GetLastUnlockedLevel (false).ToString ();
		}

		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("ProductID", productId);
        dict.Add("FurthestLevelNumber", furtherestLevel);
        Debug.Log ("FurthestLevelNumber =>"+ dict ["FurthestLevelNumber"]);
        dict.Add("FacebookID", FacebookID());
       dict.Add("DateInstalled", Main.inst.userInfo.installedDate);
		AnalyticsEventUtility.logEventWithParameters ("BuyGold", dict, false);

		// float.ToString uses the current culture, so the price string can carry a comma decimal
		// separator on some devices; the Facebook purchase receives the float itself.
		AdXUtillity.logEventBuyInApp("Sale", usdPrice.ToString(), "USD");
		FacebookEventLoggerManager.logger.LogPurchase (usdPrice);
	}

	/// <summary>
	/// Logs SuccessFirst with level and attempt count, then reports the level name to Facebook,
	/// e.g. levelId 7 gives "Level7".
	/// </summary>
	public void LogSuccessFirstEvent ()
	{
		LogEventWithLevelNumberAndAttemptCount ("SuccessFirst");
		FacebookEventLoggerManager.logger.AchievedLevel ("Level"+Main.inst.userInfo.levelId.ToString ());
	}

	public void LogEventWithLevelNumber (string eventName)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string> ();
		dictionary.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
        dictionary.Add("FacebookID", FacebookID());
       dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
		AnalyticsEventUtility.logEventWithParameters (eventName, dictionary, false);
	}

	public void LogEventWithLevelNumberAndAttemptCount (string eventName)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string> ();
		dictionary.Add ("LevelNumber", Main.inst.userInfo.levelId.ToString ());
		// Attempt count is the play count for the current levelId.
		dictionary.Add ("AttemptCount", Main.inst.userInfo.GetLevelPlayCount (Main.inst.userInfo.levelId).ToString ());
        dictionary.Add("FacebookID", FacebookID());
       dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
		AnalyticsEventUtility.logEventWithParameters (eventName, dictionary, false);
	}

	public void LogEventWithLevelNumberAndFurthestLevelNumber (string eventName)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string> ();
		dictionary.Add ("LevelNumber", Main.inst.userInfo.levelId.ToString ());
		dictionary.Add ("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel (false).ToString ());
        dictionary.Add("FacebookID", FacebookID());
       dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
		AnalyticsEventUtility.logEventWithParameters (eventName, dictionary, false);
	}

	/// <summary>
	/// Same payload as LogEventWithFurthestLevelNumber, under the caller's event name.
	/// </summary>
	public void LogViewGoldEvent (string eventName)
	{
		LogEventWithFurthestLevelNumber(eventName);
	}

	public void LogEventWithFurthestLevelNumber (string eventName)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel(false).ToString());
        dictionary.Add("FacebookID", FacebookID());
       dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
		AnalyticsEventUtility.logEventWithParameters(eventName, dictionary, false);
	}

	public void LogEventWithFurthestLevelNumberAndAmtOfMessage (string eventName, int msgNo)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel(false).ToString());
		// msgNo is sent as given.
		dictionary.Add("AmtOfMessage", msgNo.ToString());
        dictionary.Add("FacebookID", FacebookID());
       dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
		AnalyticsEventUtility.logEventWithParameters(eventName, dictionary, false);
	}

	public void LogEventWithFurthestLevelNumberAndCurrentLevelAndPlayersCurrentGold (string eventName)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel(false).ToString());
		dictionary.Add("CurrentLevel", Main.inst.userInfo.levelId.ToString());
		dictionary.Add("PlayersCurrentGold", Main.inst.userInfo.gold.ToString());
        dictionary.Add("FacebookID", FacebookID());
       dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
		AnalyticsEventUtility.logEventWithParameters(eventName, dictionary, false);
	}


	/// <summary>
	/// The event name follows the objective: Sand, Cocktail and Order wins send score and moves
	/// used, while ReachScore levels branch on the constraint. Objectives or constraints not listed
	/// log nothing.
	/// </summary>
	public void LogWinEvent (GameScene.Utils.Board.BoardManager boardManager)
	{
        LevelData.OBJECTIVE objective = Main.inst.currentLevelData.objective;
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
        dictionary.Add("FacebookID", FacebookID());
        dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
        switch (objective)
        {
            case LevelData.OBJECTIVE.DestroyGel://Sand Level
                    dictionary.Add("ScoreObtained", boardManager.Score.ToString());
                    dictionary.Add("MoveUsed", boardManager.MoveUsed.ToString());
                AnalyticsEventUtility.logEventWithParameters("SandSuccess", dictionary, false);
                break;
            case LevelData.OBJECTIVE.DropToBottom://Cocktail Level
                    dictionary.Add("ScoreObtained", boardManager.Score.ToString());
                    dictionary.Add("MoveUsed", boardManager.MoveUsed.ToString());
                AnalyticsEventUtility.logEventWithParameters("CocktailSuccess", dictionary, false);
                break;
            case LevelData.OBJECTIVE.DestroyCube://Order Level
                    dictionary.Add("ScoreObtained", boardManager.Score.ToString());
                    dictionary.Add("MoveUsed", boardManager.MoveUsed.ToString());
                AnalyticsEventUtility.logEventWithParameters("OrderSuccess", dictionary, false);
                break;
            case LevelData.OBJECTIVE.ReachScore:

            switch (Main.inst.currentLevelData.constraint) {
                case LevelData.CONSTRAINT.Move://Move Level
                            dictionary.Add("ScoreObtained", boardManager.Score.ToString());
                    AnalyticsEventUtility.logEventWithParameters("MoveSuccess", dictionary, false);
                    break;
                case LevelData.CONSTRAINT.TimeAttack://Time Level
                    // Seconds rounded to the nearest whole number, e.g. 42.6 gives "43".
                    string s_TimeSpent = Mathf.RoundToInt(boardManager.TimeSpent).ToString();
                            dictionary.Add("ScoreObtained", boardManager.Score.ToString());
                            dictionary.Add("TimeUsed", s_TimeSpent);
                    AnalyticsEventUtility.logEventWithParameters("TimeSuccess", dictionary, false);
                    break;
            }
            break;
        }
	}

    /// <summary>
    /// Uses the same event names as the per-objective fail methods below, with FailCause fixed to
    /// "Quit" and the status fields built the same way.
    /// </summary>
    public void LogFailGameAndQuitEvent(GameScene.Utils.Board.BoardManager boardManager){
        Dictionary<string,string> dictionary = new Dictionary<string, string>();
        dictionary.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
        dictionary.Add("FacebookID", FacebookID());
        dictionary.Add("FailCause", "Quit");
        dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);

        LevelData.OBJECTIVE objective = Main.inst.currentLevelData.objective;

        switch (objective)
            {
            case LevelData.OBJECTIVE.DestroyGel://Sand Level
                dictionary.Add("ScoreObtained", boardManager.Score.ToString());
                dictionary.Add("SandLeft", boardManager.JellyCount.ToString());

                AnalyticsEventUtility.logEventWithParameters("SandFail", dictionary, false);

                break;
            case LevelData.OBJECTIVE.DropToBottom://Cocktail Level
                dictionary.Add("ScoreObtained", boardManager.Score.ToString());

                string cocktailStatus = string.Empty;
                // One bracket pair per target, current count then required count, e.g. GameTarget
                // {2,0} and targetNumber {5,3} give "[2-5][0-3]". The loop runs over targetNumber,
                // so GameTarget needs at least as many entries.
                for (int i = 0; i < Main.inst.currentLevelData.targetNumber.Count; i++) {
					cocktailStatus += "[" + boardManager.GameTarget [i] + "-" + Main.inst.currentLevelData.targetNumber [i] + "]";
                }
                dictionary.Add("CocktailStatus", cocktailStatus);

                AnalyticsEventUtility.logEventWithParameters("CocktailFail", dictionary, false);

                break;
            case LevelData.OBJECTIVE.DestroyCube://Order Level
                dictionary.Add("ScoreObtained", boardManager.Score.ToString());

                string orderStatus = string.Empty;
                for (int i = 0; i < Main.inst.currentLevelData.targetNumber.Count; i++) {
					orderStatus += "[" + boardManager.GameTarget [i] + "-" + Main.inst.currentLevelData.targetNumber [i] + "]";
                }
                dictionary.Add("OrderStatus", orderStatus);

                AnalyticsEventUtility.logEventWithParameters("OrderFail", dictionary, false);

                break;
            case LevelData.OBJECTIVE.ReachScore:

                LevelData levelData = Main.inst.currentLevelData;

                dictionary.Add("ScoreObtained", boardManager.Score.ToString());

                // Points still needed against the first score target, e.g. 5000 - 3200 gives
                // "1800"; the value turns negative once the score passes the target.
                dictionary.Add("ScoreLeftToWin", (Main.inst.currentLevelData.scoreTarget[0] - boardManager.Score).ToString());

                // Constraints other than Move and TimeAttack log nothing.
                if (levelData.constraint == LevelData.CONSTRAINT.Move) {

                    AnalyticsEventUtility.logEventWithParameters("MoveFail", dictionary, false);

                } else if (levelData.constraint == LevelData.CONSTRAINT.TimeAttack) {

                    AnalyticsEventUtility.logEventWithParameters("TimeFail", dictionary, false);

                }
                break;
            }
    }

    /// <summary>
    /// The caller supplies the cause; the Quit path above builds the same SandFail payload with
    /// "Quit".
    /// </summary>
    public void LogSandFailEvent (GameScene.Utils.Board.BoardManager boardManager, string failCause)
	{

        Dictionary<string, string> dictionary = new Dictionary<string, string> ();
        dictionary.Add ("LevelNumber", Main.inst.userInfo.levelId.ToString ());
        dictionary.Add("FacebookID", FacebookID());
        dictionary.Add ("FailCause", failCause);
        dictionary.Add ("ScoreObtained", boardManager.Score.ToString ());
        dictionary.Add ("SandLeft", boardManager.JellyCount.ToString ());
      dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
        AnalyticsEventUtility.logEventWithParameters ("SandFail", dictionary, false);

    }

    public void LogCocktailFailEvent (GameScene.Utils.Board.BoardManager boardManager, string failCause)
	{
		
        Dictionary<string, string> dictionary = new Dictionary<string, string> ();
        dictionary.Add ("LevelNumber", Main.inst.userInfo.levelId.ToString ());
        dictionary.Add("FacebookID", FacebookID());
        dictionary.Add ("FailCause", failCause);
        dictionary.Add ("ScoreObtained", boardManager.Score.ToString ());

        string cocktailStatus = string.Empty;
		for (int i = 0; i < Main.inst.currentLevelData.targetNumber.Count; i++) {
			cocktailStatus += "[" + boardManager.GameTarget [i] + "-" + Main.inst.currentLevelData.targetNumber [i] + "]";
		}
        dictionary.Add("CocktailStatus", cocktailStatus);
      dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
        AnalyticsEventUtility.logEventWithParameters ("CocktailFail", dictionary, false);

    }

    /// <summary>
    /// The caller picks the event name, such as the MoveFail or TimeFail names used by the Quit
    /// path; FailCause is fixed to "Score".
    /// </summary>
    public void LogTimeOrMoveFailEvent (string eventName, GameScene.Utils.Board.BoardManager boardManager)
	{
		
        Dictionary<string, string> dictionary = new Dictionary<string, string> ();
        dictionary.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
        dictionary.Add("FacebookID", FacebookID());
        dictionary.Add("FailCause", "Score");
        dictionary.Add("ScoreObtained", boardManager.Score.ToString());
        dictionary.Add("ScoreLeftToWin", (Main.inst.currentLevelData.scoreTarget[0] - boardManager.Score).ToString());
     dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
        AnalyticsEventUtility.logEventWithParameters(eventName, dictionary, false);

    }

    /// <summary>
    /// Order status uses the same "[current-required]" format as the cocktail status.
    /// </summary>
    public void LogOrderFailEvent (GameScene.Utils.Board.BoardManager boardManager, string failCause)
	{
		
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("LevelNumber", Main.inst.userInfo.levelId.ToString());
        dictionary.Add("FacebookID", FacebookID());
        dictionary.Add("FailCause", failCause);
        dictionary.Add("ScoreObtained", boardManager.Score.ToString());
        string orderStatus = string.Empty;

		for (int i = 0; i < Main.inst.currentLevelData.targetNumber.Count; i++) {
			orderStatus += "[" + boardManager.GameTarget [i] + "-" + Main.inst.currentLevelData.targetNumber [i] + "]";
		}
		dictionary.Add ("OrderStatus", orderStatus);
      dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
        AnalyticsEventUtility.logEventWithParameters("OrderFail", dictionary, false);

    }

    /// <summary>
    /// Records the expected and actual gold amounts side by side with the furthest level.
    /// </summary>
    public void LogEventCheatUser(int PredefinedGold,int CurrentGold)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string> ();
		dictionary.Add ("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel (false).ToString ());
        dictionary.Add("FacebookID", FacebookID());
       dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
		dictionary.Add ("PredefinedAmount", PredefinedGold.ToString ());
		dictionary.Add ("CurrentAmountinGold", CurrentGold.ToString ());
		FlurryUtility.logEventWithParameters ("CheatLoggingEvent", dictionary, false);
	}

    /// <summary>
    /// SessionDate is sent exactly as the caller formats it.
    /// </summary>
    public void LogEventActiveUser(string SessionDate){
		Dictionary<string, string> dictionary = new Dictionary<string, string> ();
		dictionary.Add ("FurthestLevelNumber", Main.inst.userInfo.GetLastUnlockedLevel (false).ToString ());
        dictionary.Add("FacebookID", FacebookID());
       dictionary.Add("DateInstalled", Main.inst.userInfo.installedDate);
        dictionary.Add("SessionDate", SessionDate);
		FlurryUtility.logEventWithParameters ("ActiveUserEvent", dictionary, false);
	}
}
