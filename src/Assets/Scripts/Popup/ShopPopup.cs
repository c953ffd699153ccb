/*
 * Runs a shop panel where the player spends gold on two charms: extra heart slots and freeze time.
 * Start (or SuccessCheckTime) looks up the current promotion, and NormalStart then picks one of
 * two layout nodes. NormalStart also wires the buttons, labels and prices, and calls DisplayUpdate
 * to show charms the player already owns. In ProcessInput, the buy and info buttons both open a
 * confirmation popup that calls back into BuyCharm with the booster type name. BuyCharm deducts
 * gold, sets the owned flag, swaps the button art for an owned label, logs, saves and invokes the
 * base callback. Update also polls scene-state messages, so a Close message sent to the shop scene
 * dismisses the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShopPopup : BasePopup
{
	private Button buttonClose;

	private Button buttonBuyHeart;
	private Button buttonInfoHeart;
	
	private Button buttonBuyTime;
	private Button buttonInfoTime;
	
	private Button buttonBuyPaint;
	private Button buttonInfoPaint;
	
	private tk2dTextMesh titleText;
	private tk2dTextMesh objectiveText;
	private tk2dTextMesh timeText;
	
	/// <summary>
	/// Filled in NormalStart from userInfo.lastPlayTime, read as a Windows file time
	/// (100-nanosecond ticks since 1601) and converted to local time.
	/// </summary>
	private DateTime lastPlayTime;

	private Booster heartBooster;
	private Booster freezeBooster;
	private Booster paintBooster;
	
	private Transform earnNode1;
	private Transform earnNode2;
	private Transform earnNode3;
	
	private Transform buttonNode1;
	private Transform buttonNode2;
	private Transform buttonNode3;
	
	/// <summary>
	/// Stays null when no promotion applies. When it is not null, its EventName is "XMas" and
	/// GoogleTime.IsCountryPass holds, it selects the alternate layout node and the alternate heart
	/// cost path, and it hides the "discount" node once the heart charm is owned.
	/// </summary>
	private PromotionEvent currentPromotion;
	/// <summary>
	/// The heart charm price that is both displayed and charged; BuyCharm checks and deducts this
	/// value, not heartBooster.Cost.
	/// </summary>
	private int currentHeartCost;

	/// <summary>
	/// Only the currentPromotion lookup depends on IsLocalTimeMeetPromotion. Both branches then run
	/// NormalStart, so when the check fails currentPromotion stays null and the regular layout and
	/// price are used.
	/// </summary>
	private void Start ()
	{
		bool pass = GoogleTime.inst.IsLocalTimeMeetPromotion();
		
		if(pass)
		{
			this.currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
			NormalStart();
		}
		else
		{
			NormalStart();
		}
	}
	
	/// <summary>
	/// Looks up the promotion without checking the local time and without reading its argument,
	/// then builds the popup the same way as Start's passing branch.
	/// </summary>
	private void SuccessCheckTime(bool promotion)
	{
		this.currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
		NormalStart();
	}
	
	private void NormalStart()
	{
		// Every later FindChild goes through the chosen node, so both "TransformNode" and
		// "TransformNode2" need the same child names (PanelTitle, Panel1, Panel2, ButtonBuy,
		// ButtonInformation, EarnNode, Anim).
		this.node = this.currentPromotion != null && this.currentPromotion.EventName == "XMas" && GoogleTime.IsCountryPass ? 
			base.transform.FindChild("TransformNode2") : base.transform.FindChild("TransformNode");
		
		this.buttonClose = node.FindChild("PanelTitle").FindChild("ButtonClose").gameObject.GetComponent<Button>();
		
		this.buttonBuyHeart = node.FindChild("Panel1").FindChild("ButtonBuy").gameObject.GetComponent<Button>();
		this.buttonInfoHeart = node.FindChild("Panel1").FindChild("ButtonInformation").gameObject.GetComponent<Button>();
		
		this.buttonBuyTime = node.FindChild("Panel2").FindChild("ButtonBuy").gameObject.GetComponent<Button>();
		this.buttonInfoTime = node.FindChild("Panel2").FindChild("ButtonInformation").gameObject.GetComponent<Button>();

		this.earnNode1 = this.node.FindChild("Panel1").FindChild("EarnNode");
		this.earnNode2 = this.node.FindChild("Panel2").FindChild("EarnNode");

		// The EarnNode label carries the owned-charm text but starts hidden just below; it is
		// shown once the charm is owned.
		Localization.setLocalizeText(this.earnNode1, "Text", Localization.res.OwnCharmMessage.ToUpper());
		Localization.setLocalizeText(this.earnNode2, "Text", Localization.res.OwnCharmMessage.ToUpper());

		this.buttonNode1 = this.node.FindChild("Panel1").FindChild("ButtonBuy").FindChild("Anim");
		this.buttonNode2 = this.node.FindChild("Panel2").FindChild("ButtonBuy").FindChild("Anim");

		// The owned labels start hidden; DisplayUpdate and BuyCharm reveal them for charms the
		// player owns.
		this.HideChildren(earnNode1);
		this.HideChildren(earnNode2);
		
		this.heartBooster = BoosterManager.inst.GetBooster(BoosterTypeDef.MoreHeartSlots);
		this.freezeBooster = BoosterManager.inst.GetBooster(BoosterTypeDef.FreezeTime);
			
		if(this.currentPromotion != null && this.currentPromotion.EventName == "XMas" && GoogleTime.IsCountryPass)
		{
			// The promotion path divides Cost by 1f and floors the result; for example, a Cost of
			// 30 gives 30f, which floors to 30.
			this.currentHeartCost = (int)Math.Floor(this.heartBooster.Cost / 1f);
		}
		else
		{
			this.currentHeartCost = this.heartBooster.Cost;
		}

		// The label uses currentHeartCost so the shown price matches the amount BuyCharm checks
		// and deducts.
		this.buttonBuyHeart.SetText(this.currentHeartCost.ToString());
		
		this.buttonBuyTime.SetText(this.freezeBooster.Cost.ToString());

		Localization.setLocalizeText(node.FindChild("PanelTitle").transform, "Title", 
                             Localization.res.ShopTitle.ToUpper());
		
		Localization.setLocalizeText(node.FindChild("Panel1").transform, "Text", Localization.res.ShopLife.ToUpper());
		Localization.setLocalizeText(node.FindChild("Panel2"), "Text", Localization.res.ShopFreezeTime.ToUpper());
		
		// DisplayUpdate must run after the buttons, earn nodes and Anim nodes are assigned,
		// because it disables and toggles them.
		this.DisplayUpdate();
		
		//Add button to manager
		this.btnList.Add(buttonClose);
		this.btnList.Add(buttonBuyHeart);
		this.btnList.Add(buttonInfoHeart);
		this.btnList.Add(buttonBuyTime);
		this.btnList.Add(buttonInfoTime);
		
		// Converted on every NormalStart from the value stored in userInfo.
		this.lastPlayTime = System.DateTime.FromFileTime(Main.inst.userInfo.lastPlayTime);
		
		// Activates the chosen layout and plays its animation. Recording BeachShopScene as the
		// current state ties this popup to the destination that CheckSceneStateMessage reads.
		this.node.gameObject.SetActive(true);
		this.node.animation.Play();
		this.toShow = true;
		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.BeachShopScene);
	}
	
	
	/// <summary>
	/// charm is the booster type name passed back by the confirmation popup. A branch runs only
	/// when the name matches and gold is at least the price; for example, 100 gold and a price of
	/// 30 leave 70. If gold is short or the name matches neither charm, nothing changes, but user
	/// info is still saved and the callback still receives an empty string.
	/// </summary>
	public void BuyCharm(string charm)
	{
		if (charm.Equals(this.heartBooster.BoosterType.ToString()) && Main.inst.userInfo.gold >= this.currentHeartCost) 
		{
			FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("GetHeartBucket");
			
			Main.inst.userInfo.moreTicket = true;
			Main.inst.userInfo.gold -= this.currentHeartCost;

			// Disabling the buy button and hiding its Anim children stops a second purchase from
			// this popup; the owned label takes their place.
			this.buttonBuyHeart.disabled = true;
			this.HideChildren(buttonNode1);

			if(this.currentPromotion != null && this.currentPromotion.EventName == "XMas" && GoogleTime.IsCountryPass)
			{
				// The "discount" child is looked up only under the promotion condition that
				// selected TransformNode2.
				HideChildren(this.node.FindChild("discount"));
			}
			
			this.ShowChildren(this.earnNode1);

			// Server Log Activities
			ServerUserManager.inst.AddServerActivity(ActivityType.buyCharm, new string[] { "moreHeart" });
			
			PopupManager.inst.SpawnPopup(POPUP_TYPE.CONGRATS_CHARM, this.heartBooster.BoosterType.ToString(), null);

			// The unlock is posted only when both the server user and the social helper are logged
			// in; SocialHelper is cast to FacebookHelper for the post.
			if(ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn)
			{
				((FacebookHelper)ServerUserManager.inst.SocialHelper).FacebookPostUnlockBooster(ServerUserManager.inst.fbUser.Name, BoosterTypeDef.MoreHeartSlots);
			}
		}
		
		if (charm.Equals(this.freezeBooster.BoosterType.ToString()) && Main.inst.userInfo.gold >= this.freezeBooster.Cost) 
		{
			FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("GetFreezeTime");
			
			Main.inst.userInfo.freezeTime = true;
			Main.inst.userInfo.gold -= this.freezeBooster.Cost;
			this.buttonBuyTime.disabled = true;
			this.HideChildren(buttonNode2);
			ShowChildren(earnNode2);
			
			// Server Log Activities
			ServerUserManager.inst.AddServerActivity(ActivityType.buyCharm, new string[] { "freezeTime" });

			PopupManager.inst.SpawnPopup(POPUP_TYPE.CONGRATS_CHARM, this.freezeBooster.BoosterType.ToString(), null);
			
			if(ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn)
			{
				((FacebookHelper)ServerUserManager.inst.SocialHelper).FacebookPostUnlockBooster(ServerUserManager.inst.fbUser.Name, BoosterTypeDef.FreezeTime);
			}
		}
		
		// Runs whether or not a purchase happened, so a gold deduction and owned flag are stored
		// as soon as they change.
		UserInfoManager.Save();
		
		if (callback != null)
			callback(string.Empty);
	}
	
	/// <summary>
	/// Rebuilds the owned state from the userInfo flags. For each owned charm it disables the buy
	/// button, hides its Anim children and shows the owned label. Under the promotion layout, an
	/// owned heart charm also hides the discount node and replaces Panel1's price object with its
	/// EarnNode.
	/// </summary>
	private void DisplayUpdate()
	{
		if(Main.inst.userInfo.moreTicket)
		{
			buttonBuyHeart.disabled = true;
			HideChildren(buttonNode1);
			ShowChildren(earnNode1);

			if(this.currentPromotion != null && this.currentPromotion.EventName == "XMas" && GoogleTime.IsCountryPass)
			{
				HideChildren(node.FindChild("discount"));
				node.FindChild("Panel1").FindChild("price").gameObject.SetActive(false);
				node.FindChild("Panel1").FindChild("EarnNode").gameObject.SetActive(true);
			}
		}
		
		if(Main.inst.userInfo.freezeTime)
		{
			buttonBuyTime.disabled = true;
			HideChildren(buttonNode2);
			ShowChildren(earnNode2);
		}

		if(Main.inst.userInfo.paintOne)
		{
		}
	}
	
	public override void Update()
	{
		// The base update runs first, then the scene-state messages for the shop are polled on
		// every call.
		base.Update();
		
		this.CheckSceneStateMessage();
	}

	/// <summary>
	/// Returns false once toDestroy is set or when no button handles the input. Close is tested
	/// first and the first button that consumes the input returns true, so at most one action runs
	/// per call. A charm's buy and info buttons open the same confirmation popup, with BuyCharm as
	/// its callback.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (this.toDestroy)
			return false;
		
		if (this.buttonClose != null && this.buttonClose.ProcessInput(pressed, hold, released, ray)) 
		{			
			PopupManager.inst.DespawnPopup(this, false, false);
			SceneStateManager.SwitchToPreviousScene();
			return true;
		}
		
		if (this.buttonBuyHeart != null && this.buttonBuyHeart.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.SpawnPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, heartBooster.BoosterType.ToString(), this.BuyCharm);
			return true;
		}
		
		if (this.buttonInfoHeart != null && this.buttonInfoHeart.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.SpawnPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, heartBooster.BoosterType.ToString(), this.BuyCharm);
			return true;
		}
		
		if (this.buttonBuyTime != null && this.buttonBuyTime.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.SpawnPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, freezeBooster.BoosterType.ToString(), this.BuyCharm);
			return true;
		}
		
		if (this.buttonInfoTime != null && this.buttonInfoTime.ProcessInput(pressed, hold, released, ray))
		{
			PopupManager.inst.SpawnPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, freezeBooster.BoosterType.ToString(), this.BuyCharm);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Deactivates only the direct children and leaves t itself active; a transform with no
	/// children is left unchanged.
	/// </summary>
	private void HideChildren(Transform t)
	{
		for(int i = 0; i < t.GetChildCount(); i++)
		{
			t.GetChild(i).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Activates only the direct children of t, the reverse of HideChildren.
	/// </summary>
	private void ShowChildren(Transform t)
	{
		for(int i = 0; i < t.GetChildCount(); i++)
		{
			t.GetChild(i).gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Does nothing for a null or empty list. Each Close event despawns the popup and returns to
	/// the previous scene.
	/// </summary>
	private void CheckSceneStateMessage()
	{
		List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination(
			(int)SceneStateManager.SceneStateType.BeachShopScene);
		
		if(msgList != null && msgList.Count > 0)
		{
			Utils.LogWarning("ShopPopup.CheckSceneStateMessage() MSG.Count: " + msgList.Count);
			
			foreach(MessageData msg in msgList)
			{
				if((SceneStateManager.SceneEvent)msg.EventType == SceneStateManager.SceneEvent.Close)
				{
					Utils.LogWarning("ShopPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					
					PopupManager.inst.DespawnPopup(this, false, false);
			    	SceneStateManager.SwitchToPreviousScene();
				}
			}
			
			// Clears every message for this destination, including non-Close ones, so none is
			// processed on a later frame.
			SceneStateManager.ClearMessageDataFromDestination(
				(int)(SceneStateManager.SceneStateType.BeachShopScene));
		}
	}
}
