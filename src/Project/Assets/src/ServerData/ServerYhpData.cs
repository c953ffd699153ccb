/*
 * Request and response shapes for tickets, gold, purchases, chapter unlocks, lotto results, gifts
 * and device registration. Types that implement IJsonSerializable produce their own JSON with
 * JsonFx, except ServerRegistrationID, which builds its JSON string by hand.
 */
using System.Collections.Generic;

public class ServerUserOnlineData {
	public int status;
	public string lastPlayTime;
	public string lastHeartAdded;
	public string currentTime;
	public int ticket;
	public int gold;
	public string systemMessage;
}

public class ServerUseGold {
	public int gold;
}


public class ServerTicketData : IJsonSerializable {
	public int ticket;
	public Action actionType;
	public bool updateLastPlayTime;
	
	/// <summary>
	/// add is the only ticket action defined.
	/// </summary>
	public enum Action {
		add,
	}
	
	public string ToJson() {
		return JsonFx.Json.JsonWriter.Serialize(this);
	}
}

public class ServerBuyData : IJsonSerializable {
	public string itemType;
	/// <summary>
	/// items is a list of plain objects, so JsonFx writes whatever each element holds.
	/// </summary>
	public List<object> items;
	
	public string ToJson() {
		return JsonFx.Json.JsonWriter.Serialize(this);
	}
	
	public enum ItemType {
		charm,
		unlock_chapter,
		ticket_slot,
		ingame_booster, 
	}
}

public class ServerPlayData : IJsonSerializable {
	public int levelNumber;
	public List<string> buyBoosters;
	public List<string> consumeBoosters;
	public List<string> gifts;
	
	public string ToJson() {
		return JsonFx.Json.JsonWriter.Serialize(this);
	}
}

public class ServerBuyFullTicketData {
	public string buyType;
	public bool isPromotion;
}

public class ServerUnlockChapter {
	public int level;
}

public class ServerPaymentData : IJsonSerializable {
	public int userItemId;
	public string productId;
	
	public string ToJson() {
		return JsonFx.Json.JsonWriter.Serialize(this);
	}
}

public class ServerPaymentOrderFulfillmentData : IJsonSerializable {
	public string signedRequest;
	
	public string ToJson() {
		return JsonFx.Json.JsonWriter.Serialize(this);
	}
}

public class ServerOrderfulfillmentResult {
	public int gold;
}

public class ServerRequestIDData {
	public string requestId;
}

public class ServerBuyCharmData {
	public string charm;
	public bool isPromotion;
}

public class ServerLottoData : IJsonSerializable {
	public string startLottoTime;
	public int timeFail;
	public bool resultLotto;

	public string ToJson() {
		return JsonFx.Json.JsonWriter.Serialize(this);
	}
}

public class ServerLottoResult {
	public bool success;
}

public class ServerCreateUserGiftData : IJsonSerializable {
	public List<ServerGiftData> gifts;
	public string ToJson() {
		return JsonFx.Json.JsonWriter.Serialize(this);
	}
}

public class ServerUserGiftResult {
	public int status;
	public List<OnlineGiftData> gifts;
}

public class OnlineGiftData {
	public int levelNumber;
	public GiftTypeDef giftType;
	public int giftAmount;
}

public class ServerGiftData {
	public int levelNumber;
	public GiftTypeDef giftType;
}

public class ServerRegistrationID : IJsonSerializable {
	public string type;
	public string deviceId;
	
	public string ToJson() {
		// deviceId abc with type gcm gives {"deviceId":"abc", "type":"gcm"}, while a null or empty
		// type gives just {"deviceId":"abc"}.
		string tmp = "{\"deviceId\":\"" + deviceId + "\"";
		if (!string.IsNullOrEmpty(type))
			tmp += ", \"type\":\"" + type + "\"";
		tmp += "}";
		return tmp;
	}
}

public class GooglePurchaseChecking : IJsonSerializable {
	public int userItemId;
	public string productId;
	public string purchaseToken;

	public string ToJson() {
		return JsonFx.Json.JsonWriter.Serialize(this);
	}
}
