/*
 * Keeps the player's gift counts per level and gift type and persists them as XML in UserGift.xml.
 * Start publishes the instance through the static inst field. Init loads the saved data and writes
 * it straight back, and AddGift and UseGift save the file after every change. Entries are looked
 * up by level and gift type pair: AddGift creates or increments one, and UseGift decrements it and
 * drops it when it reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserGiftData {
	public List<GiftData> GiftData;
}

public class GiftData {
	public int levelId;
	public GiftTypeDef giftType;
	public int amount;
}

public class GiftManager : MonoBehaviour {
	public static GiftManager inst;
	
	public void Start() {
		GiftManager.inst = this;
	}
	
	public UserGiftData UserGiftData { get; set; }
	
	public void Init() {
		UserGiftData = new UserGiftData();
		UserGiftData.GiftData = new List<GiftData>();
		Load();
		Save();
	}

	private void DebugTestData() {
		UserGiftData = new UserGiftData();
		UserGiftData.GiftData = new List<GiftData>();
		UserGiftData.GiftData.Add(new GiftData() { levelId = 1, amount = 5 } ); 
	}
	
	public void Load() {
		string xmlText = XML.LoadUserXML("UserGift.xml");
		// If the loader returns empty text, the gifts start as an empty list.
		if (xmlText != string.Empty){
			UserGiftData = XML.DeserializeObject(xmlText,"UserGiftData") as UserGiftData;
		} else {
			UserGiftData = new UserGiftData();
			UserGiftData.GiftData = new List<GiftData>();
		}
	}
	
	public void Save() {
		string xmlText = XML.SerializeObject(UserGiftData,"UserGiftData");
		XML.CreateUserXML("UserGift.xml",xmlText);
	}
	
	public int GetGiftCount(int levelId, GiftTypeDef giftType) {
		// A pair with no entry counts as zero gifts.
		GiftData gift = UserGiftData.GiftData.Find(g => (g.levelId == levelId) && g.giftType == giftType);
		if (gift != null) return gift.amount; 
		return 0;
	}
	
	public bool UseGift(int levelId, GiftTypeDef giftType) {
		GiftData gift = UserGiftData.GiftData.Find(g => (g.levelId == levelId) && g.giftType == giftType);
		// With amount 1 this leaves 0, removes the entry and returns true; a missing entry returns
		// false without saving.
		if (gift != null && gift.amount > 0) {
			gift.amount--;
			if (gift.amount <= 0) {
				UserGiftData.GiftData.Remove(gift);
			}
			Save();
			return true;
		}
		return false;
	}
	
	public void AddGift(int levelId, GiftTypeDef giftType) {
		GiftData gift = UserGiftData.GiftData.Find(g => (g.levelId == levelId) && g.giftType == giftType);
		if (gift != null) {
			gift.amount++;
		} else {
			// A new pair starts at one gift.
			UserGiftData.GiftData.Add(new GiftData() { giftType = giftType, amount = 1, levelId = levelId});
		}
		Save();
	}
}
