/*
 * Builds the Facebook request payloads and Open Graph story URLs for the game. The feed
 * dictionaries are fixed message and title pairs, some with a "[FriendId]" placeholder. Each Open
 * Graph property maps one object key to a URL that createFullUrl builds from the stored host and
 * app names. Call SetHostName and SetAppName before reading those properties, because the URLs are
 * built at read time from whatever values are set. Bracketed tokens such as [Name] are left
 * unreplaced here.
 */
using System.Collections.Generic;
using UnityEngine;

public class FacebookURL
{
	/// <summary>
	/// Starts empty, and SetHostName stores only the first non-empty value it is given.
	/// </summary>
	private static string hostName = string.Empty;
	private static string appName = string.Empty;

	//FB URLs
	#region Feed			
	public static Dictionary<string, string> FacebookSendTicketToHelpFriendMessage = new Dictionary<string,string>()
	{
		{"message", "Here is a ticket!"},
		{"title", "Give a ticket to your friend!"},
        {"to", "[FriendId]"},
	};
	
    /// <summary>
    /// The single-friend dictionaries carry a "to" entry holding the "[FriendId]" placeholder.
    /// </summary>
    public static Dictionary<string, string> FacebookSendPassportToHelpFriendMessage = new Dictionary<string,string>()
	{
		{"message", "I will help you unlock the next episode!"},
		{"title", "Here is your passport!"},
        {"to", "[FriendId]"},
	};
	
    public static Dictionary<string, string> FacebookSendTicketRequestToFriendMessage = new Dictionary<string,string>()
	{
		{"message", "I'm out of tickets could you please send me one?"},
		{"title", "This friend can help you out!"},
        {"to", "[FriendId]"},
	};
	
    public static Dictionary<string, string> FacebookSendPassportRequestToFriendMessage = new Dictionary<string,string>()
	{
		{"message", "I need to unlock the next episode! Can you please help me out?"},
		{"title", "This friend can help you out!"},
        {"to", "[FriendId]"},
	};

    /// <summary>
    /// Unlike the single-friend versions, the multi-friend dictionaries have no "to" entry.
    /// </summary>
    public static Dictionary<string, string> FacebookSendTicketRequestsToFriendsMessage = new Dictionary<string,string>()
	{
		{"message", "I'm out of tickets could you please send me one?"},
		{"title", "These friends can help you out!"},
	};
	
    public static Dictionary<string, string> FacebookSendPassportRequestsToFriendsMessage = new Dictionary<string,string>()
	{
		{"message", "I need to unlock the next episode! Can you please help me out?"},
		{"title", "These friends can help you out!"},
	};
	#endregion	
	
	#region Open Graph Activity Post
	/// <summary>
	/// A new dictionary is built on each read, so the URL picks up the current host, app name and
	/// locale, and changing one result leaves the others as they are.
	/// </summary>
	public static Dictionary<string, string> FacebookCompletedLevelMessage
	{
		get 
		{
			return new Dictionary<string,string>()
			{
				{"level", createFullUrl(("/complete_level/?levelNo=[LevelNo]&starGained=[StarGained]&scoreGained=[ScoreGained]&playerName=[Name]"))},
			};
		}
	}
	
	public static Dictionary<string, string> FacebookGaveTicketMessage
	{
		get 
		{
			return new Dictionary<string,string>()
			{
				{"heart", createFullUrl(("/give_heart/?playerName=[Name]"))},
			};
		}
	}
	
	public static Dictionary<string, string> FacebookGavePassportMessage
	{
		get 
		{
			return new Dictionary<string,string>()
			{
				{"map_piece", createFullUrl(("/give_mappiece/?playerName=[Name]"))},
			};
		}
	}
	
	public static Dictionary<string, string> FacebookCombineMultiFruitBombAndDynamiteMessage
	{
		get 
		{
			return new Dictionary<string,string>()
			{
				{"bomb", createFullUrl(("/combine_superdynamite/?playerName=[Name]"))},
			};
		}
	}
	
	public static Dictionary<string, string> FacebookCombineMultiFruitBombAndBombMessage
	{
		get 
		{
			return new Dictionary<string,string>()
			{
				{"bomb", createFullUrl(("/combine_doublebomb/?playerName=[Name]"))},
			};
		}
	}
	
	public static Dictionary<string, string> FacebookCombineMultiFruitBombAndMultiFruitBombMessage
	{
		get 
		{
			return new Dictionary<string,string>()
			{
				{"bomb", createFullUrl(("/combine_megafruit/?playerName=[Name]"))},
			};
		}
	}
	
	/// <summary>
	/// Carries four placeholders: player name, friend name, level number and friend id.
	/// </summary>
	public static Dictionary<string, string> FacebookPassFriendMessage
	{
		get 
		{
			return new Dictionary<string,string>()
			{
				{"profile", createFullUrl(("/passed_friend/?playerName=[Name]&friendName=[FriendName]&levelNo=[LevelNo]&friendFbId=[FbId]"))},
			};
		}
	}
	
	public static Dictionary<string, string> FacebookUnlockMessage
	{
		get 
		{
			return new Dictionary<string,string>()
			{
				{"island", createFullUrl(("/unlock_island/?playerName=[Name]"))},
			};
		}
	}
	
	public static Dictionary<string, string> FacebookUnlockBoosterMessage
	{
		get 
		{
			return new Dictionary<string,string>()
			{
				{"booster", createFullUrl(("/unlock_booster/?playerName=[Name]&boosterType=[type]&boosterTitle=[title]"))},
			};
		}
	}
	#endregion

	/// <summary>
	/// Set-once: after a non-empty value is stored, later calls are ignored. A null or empty
	/// argument leaves the field unset, so a later call can still set it.
	/// </summary>
	public static void SetHostName(string hostName)
	{
		if (string.IsNullOrEmpty(FacebookURL.hostName))
		{
			FacebookURL.hostName = hostName;
		}
	}
	
	/// <summary>
	/// Uses the same set-once rule as SetHostName, and logs only the value it accepts.
	/// </summary>
	public static void SetAppName(string appName)
	{
		if (string.IsNullOrEmpty(FacebookURL.appName))
		{
			Debug.Log("FacebookURL.SetAppName :" + appName);
			FacebookURL.appName = appName;
		}
	}
	
	public static string AppName()
	{
		return appName;
	}
	
	/// <summary>
	/// methodUrl must already contain "?", because the app and language parameters are joined with
	/// "&amp;". With host "H", app "A" and "/give_heart/?playerName=[Name]", the result is
	/// "H/open_graph/stories/juicecubes/give_heart/?playerName=[Name]&amp;appName=A". When the
	/// locale code is "ko", "&amp;language=ko" is appended; other locales add nothing.
	/// </summary>
	private static string createFullUrl(string methodUrl)
	{
		string localeParameter = (Localization.code == "ko") ? "&language=" + Localization.code : string.Empty;
       return FacebookURL.hostName + "/open_graph/stories/juicecubes" + methodUrl + "&appName=" + FacebookURL.appName + localeParameter;
	}
}
