/*
 * Data shapes for messages and requests exchanged with the server, plus local records of which
 * friends were already sent passports, hearts, heart requests and gifts, and when. Messages and
 * requests carry a Facebook request ID alongside a message type and a level.
 */
using System.Collections.Generic;
using System.Linq;

public class ServerMessages {
	public List<ServerMessage> messages;

	public List<ServerMessage> GetDistinctMessages() {
		// Messages that share sender, level and type collapse to the first one in list order; two
		// requests from the same friend for level 5 of one type leave only the earlier one, whose
		// fbRequestID is kept.
		var result = messages
			.GroupBy(m => new { m.from, m.levelID , m.type})
				.Select(n => n.First())
				.ToList();
		
		return result;
	}
}

public class ServerMessage {
	public string fbRequestID;
	public string from;
	public ServerMessageType type;
	public int levelID;
}

public class ServerRequests : IJsonSerializable {
	public List<ServerRequest> requests;
	public List<string> acknowledgements;
	
	/// <summary>
	/// Serializes both the request list and the acknowledgement list in one JSON object.
	/// </summary>
	public string ToJson() {
		return JsonFx.Json.JsonWriter.Serialize(this);
	}
}

public class ServerWebRequests {
	public List<ServerTicketData> tickets;
	public List<ServerBuyData> boosters;
}

public class ServerRequest {
	public string fbRequestID;
	public string to;
	public ServerMessageType type;
	public int levelID;
}

public class FacebookRequest {
	public string[] relatedRequestId;
	public ServerMessageType messageType;
	public int levelId;
	public string friends;
}

public class AlreadySentPassportList {
	public List<AlreadySentPassportFriendList> sentList;
	public List<AlreadySentHeartList> sentHeartList;
	public List<AlreadyRequestHeartList> requestHeartList;
	public List<AlreadySentGiftList> sentGiftList;
}

public class AlreadySentPassportFriendList {
	public int levelId;
	public List<string> sentFriends;
}

public class AlreadyRequestHeartList {
	public string facebookId;
	public System.DateTime LastSendingTime;
}

public class AlreadySentHeartList {
	public string facebookId;
	public System.DateTime LastSendingTime;
}

public class AlreadySentGiftList {
	public string facebookId;
	public System.DateTime LastSendingTime;
}

public class ServerLogList {
	public List<PurchaseLogDetail> purchaseData;
}

public class PurchaseLogDetail {
	public string facebookID;
	public string installDate;
	public int furthestLevel;
	public string productID;
	public string deviceModel;
	public string deviceID;
	public string os;
}
