/*
 * Plain data shapes for the user's progress, scores, chapter status, friend rankings and friends'
 * latest levels as exchanged with the server.
 */
using System;
using System.Collections.Generic;

public class ServerUserInfo {
	public string facebookID;
	public string[] charms;
	public ServerLevelData[] levelData;
	public ServerChapterData[] chapterData;
}

public class ServerLevelData {
	public int levelID;
	public int score;
}

public class ServerChapterData {
	public int levelID;
	public string status;
	public string[] friends;
	public int boughtMapPieces;
}

public class ServerResponse {
	public bool success;
	public bool anyMessage;
	public string message;
	public int messageCount;
}

public class ServerFriendRankDetail {
	public int rank;
	public string facebookID;
	public bool me;
	public int score;
}


public class ServerFriendProgressWithLastPlay {
	public List<ServerFriendsLatestLevelWithLastPlay> friendLatestLevelList;
	/// <summary>
	/// Set to the current UTC time when the object is built, so a new instance counts as just
	/// updated until this field is overwritten.
	/// </summary>
	public DateTime lastUpdate = DateTime.UtcNow;
	
}

public class ServerFriendsLatestLevelWithLastPlay {
	public int levelID;
	public string[] currents;
	public DateTime[] lastPlay;
	
}

public class ServerFriendScoreList {
	public List<ServerFriendScore> friendScoreList;
	/// <summary>
	/// Like the progress list, this defaults to the UTC time of construction.
	/// </summary>
	public DateTime lastUpdate = DateTime.UtcNow;
}

public class ServerFriendScore {
	public int levelID;
	public List<ServerFriendScoreDetail> friendScores;
}

public class ServerFriendScoreDetail {
	public string facebookID;
	public int score;
}

public class ServerRequestFriendRank {
	public List<string> friends;
}
