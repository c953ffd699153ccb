/*
 * Shows the buy-gold popup and runs the in-app purchase flow for it. Start picks the holiday or
 * regular layout, fills five product panels from PurchaseUtility.ItemList and registers the
 * buttons in btnList. A buy press passes the item to PurchaseUtility and sets goldRunning so that
 * later input is ignored. Update then drains PurchaseUtility.OutputMessageList, credits gold on
 * success or reclaim messages, and starts UpdateGold or UpdateGoldForError on Main, so those
 * coroutines keep running after this popup is despawned. Every closing path calls the callback
 * with the param stored by Init and unbinds purchasing; param also decides whether the shadow is
 * cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GetGoldPopup : BasePopup
{
	#region member vars

	private Button buttonClose;
	private List<ButtonBuyItem> buttonBuy;
	private Switch switchSound;
	private tk2dTextMesh titleText;
	private tk2dTextMesh objectiveText;
	private tk2dTextMesh mainGoldText;
	/// <summary>
	/// Argument stored by Init. It is compared against booster names, "KeepShadow" and "FullTicket"
	/// to decide whether despawning clears the shadow, and it is handed back unchanged to the
	/// callback.
	/// </summary>
	private string param;
	
	private bool _gr;
	
	/// <summary>
	/// Stays null unless Start finds the local time inside a promotion. Every XMas branch also
	/// requires GoogleTime.IsCountryPass.
	/// </summary>
	private PromotionEvent currentPromotion = null;
	private PurchaseItemData currentProduct;

	#endregion
	
	/// <summary>
	/// While true, ProcessInput ignores all input. It is set on a buy press and when the gold
	/// count-up starts, and cleared on the cancel and error paths.
	/// </summary>
	private bool goldRunning 
	{ 
		get { return _gr; }
		set { _gr = value; }
	}

	#region method
	
	/// <summary>
	/// Looks up the promotion only when the local time matches one, then builds the UI through the
	/// same NormalStart either way.
	/// </summary>
	void Start()
	{
		bool isPromotionTime = GoogleTime.inst.IsLocalTimeMeetPromotion();
		if (isPromotionTime)
		{
			currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
			NormalStart();
		}
		else
		{
			NormalStart();
		}
	}

	/// <summary>
	/// Callback chain that refreshes the promotion and asks GoogleTime to check the location;
	/// SuccessCheckLocation then ends in NormalStart.
	/// </summary>
	void SuccessCheckTime(bool promotion)
	{		
		//Prepare For Promotion
		currentPromotion = PromotionData.inst.GetPromotionEventByTime(GoogleTime.LocalGoogleTime);
		GoogleTime.inst.CheckGoogleLocation(SuccessCheckLocation);
	}
	
	void SuccessCheckLocation(bool promotion)
	{
		NormalStart();
	}

	void NormalStart()
	{		
		// TransformNode2 is the holiday layout and is used only when the promotion is XMas and the
		// country check passes. The chosen node is the root for every later FindChild.
		node = (currentPromotion != null && 
			currentPromotion.EventName == "XMas" && 
			GoogleTime.IsCountryPass) ? transform.FindChild("TransformNode2") : transform.FindChild("TransformNode");
			
		node.gameObject.SetActive(true);
		node.animation.Play();		
		
		//Gold Popup 
		buttonClose = node.FindChild("PanelTitle").FindChild("ButtonClose").gameObject.GetComponent<Button>();
		Localization.setLocalizeText(node.FindChild("PanelTitle").transform, "Title", Localization.res.GetMoreGoldTitle.ToUpper() );

		mainGoldText = node.FindChild("PanelGold").FindChild("Text").gameObject.GetComponent<tk2dTextMesh>();
		mainGoldText.text = Main.inst.userInfo.gold.ToString();
		mainGoldText.Commit();

		// French text takes a space before the colon.
		if (Localization.code == "fr-FR")
		{
			Localization.setLocalizeText(node.FindChild("PanelGold").transform, "YourBalance",Localization.res.YourBalance.ToUpper() + " :");
		}
		else
		{		
			Localization.setLocalizeText(node.FindChild("PanelGold").transform, "YourBalance",Localization.res.YourBalance.ToUpper() + ":");
		}
		
		if (currentPromotion != null && 
			currentPromotion.EventName == "XMas" && 
			GoogleTime.IsCountryPass)
		{
			Transform TimeText = node.FindChild("PanelXmas");
		}			
		
		
		btnList.Add(buttonClose);
		
		//Gold button
		buttonBuy = new List<ButtonBuyItem>();
		// Panels are named Panel1 to Panel5 and map to ItemList[0] to ItemList[4], so ItemList
		// needs at least five entries.
		for (int i = 1; i <= 5; i ++)
		{
			ButtonBuyItem buyItem = node.FindChild("Panel" + i).FindChild("ButtonBuy").GetComponent<ButtonBuyItem>();
			//Price
			buyItem.SetText("$" + PurchaseUtility.ItemList[i-1].Price);

			//Amount display		
			tk2dTextMesh amountText = node.FindChild("Panel" + i).FindChild("TextAmount").GetComponent<tk2dTextMesh>();			
			amountText.text = string.Empty + PurchaseUtility.ItemList[i-1].Quantity;
			amountText.Commit();
			
			if (currentPromotion != null && 
				currentPromotion.EventName == "XMas" && 
				GoogleTime.IsCountryPass)
			{
				//Check XMas quantity
				int quantity = currentPromotion.GetQuantityById(PurchaseUtility.ItemList[i-1].Id);
								
				// A promoted quantity above 400 is shown as the number with "!", for example 500
				// shows "500!". Any smaller quantity falls back to the generic label.
				if (quantity > 400)
				{
					Localization.setLocalizeText(node.FindChild("Panel" + i), "TextGoldCoins",  quantity > 0 ? quantity.ToString() + "!" : string.Empty);									
				}
				else
				{
					Localization.setLocalizeText(node.FindChild("Panel" + i), "TextGoldCoins",Localization.res.GetMoreGoldCoins.ToUpper());					
				}					
			}
			else
			{
				Localization.setLocalizeText(node.FindChild("Panel" + i), "TextGoldCoins",Localization.res.GetMoreGoldCoins.ToUpper());
			}
			
			//Save
			buyItem.SetPurchaseItemData(PurchaseUtility.ItemList[i-1]);
			//Save show only 2 - 5
			if (i >= 2)
			{
				// The save label appears only on panels 2 to 5, with fixed percentages. For
				// example, panel 3 puts 28 into the {0} of the localized text.
				int percent = 0;
				if (i == 2) percent = 25;
				if (i == 3) percent = 28;
				if (i == 4) percent = 30;
				if (i == 5) percent = 40;				
				string percnetString = Localization.res.GetMoreGoldSave.ToUpper().Replace("{0}", percent.ToString());
				Localization.setLocalizeText(node.FindChild("Panel" + i), "TextSave", percnetString);
			}
			
            // When the XMas promotion applies, the data given to the button carries the promoted
            // quantity. The editor and debug credit in ProcessInput reads Quantity from this data.
            PurchaseItemData tempPID = PurchaseUtility.ItemList[i-1];
			if (currentPromotion != null && 
				currentPromotion.EventName == "XMas" && 
				GoogleTime.IsCountryPass)
			{
				//Check XMas quantity
				tempPID.Quantity = currentPromotion.GetQuantityById(PurchaseUtility.ItemList[i-1].Id);						
			}           
                                   
            buyItem.SetPurchaseItemData(tempPID);
			buttonBuy.Add(buyItem);
			btnList.Add(buyItem);
		}
		
		// Panel3 carries the most-popular badge.
		Localization.setLocalizeText(node.FindChild("Panel3").FindChild("Hole").FindChild("Pop"), "Text", Localization.res.MostPopular);
		toShow = true;
		
		// Registers GetGoldScene so that CheckSceneStateMessage picks up messages addressed to
		// this scene.
		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.GetGoldScene);
		
		// Runs after the buttons are set up. Update credits each item of any
		// ReclaimIncompletePurchase message.
		PurchaseUtility.ReclaimItem();
	}

	/// <summary>
	/// Runs on Main, so it keeps going after despawn. It counts the balance text up to the already
	/// updated userInfo.gold over GetGoldTextTime, then waits that time plus GetGoldTextDelay. It
	/// then despawns, waits GetGoldCallbackDelay, calls the callback and unbinds purchasing.
	/// goldRunning stays true, so input stays blocked until the popup is gone.
	/// </summary>
	private IEnumerator UpdateGold()
	{
		Debug.Log("GetGoldPopup : UpdateGold - Called " + param);

		node.FindChild("PanelGold").GetComponent<Animation>().Play("PanelGoldScaleUp");
		goldRunning = true;
		Transition goldTransition = mainGoldText.GetComponent<Transition>();
		
		// A NUMBER transition starting at time 0; the target balance goes in the x component.
		TransitionNode goldTextNode = goldTransition.AddNode("");
		goldTextNode.duration = GameConfig.inst.GetGoldTextTime;
		goldTextNode.type = TRANS_TYPE.NUMBER;
		goldTextNode.startTime = 0f;
		goldTextNode.target = new Vector4(Main.inst.userInfo.gold, 0f,0f,0f);
		goldTransition.CommitNode(goldTextNode);
		
		yield return new WaitForSeconds(GameConfig.inst.GetGoldTextTime + GameConfig.inst.GetGoldTextDelay);
        
        // The shadow is kept for FreezeTime, MoreHeartSlots, KeepShadow and FullTicket, and
        // cleared for any other param.
        bool clearShadow = param != BoosterTypeDef.FreezeTime.ToString() && 
                            param != BoosterTypeDef.MoreHeartSlots.ToString() && 
                                param != "KeepShadow" && param != "FullTicket";
        
		PopupManager.inst.DespawnPopup(this, false, (bool)clearShadow);	
		
		// Captured before the delay and used only in the log lines.
		var isCallbackExist = callback != null;
        
        Debug.Log("GetGoldPopup : UpdateGold - After Despawn - Delay " + GameConfig.inst.GetGoldCallbackDelay);
        
        yield return new WaitForSeconds(GameConfig.inst.GetGoldCallbackDelay);
        
        Debug.Log("GetGoldPopup : UpdateGold - After Delay - Callback Exist " + isCallbackExist);
        
        if(callback != null)
			callback(param);
        
        PurchaseUtility.EnableReclaim = false;
        PurchaseUtility.UnBindPurchase();
        
        Debug.Log("GetGoldPopup : UpdateGold - Finish Callback Exist " + isCallbackExist);
	}

	/// <summary>
	/// Error close with no count-up: it despawns at once, waits delaySecond, calls back, clears
	/// goldRunning and unbinds. Here the shadow is kept only for FreezeTime and MoreHeartSlots.
	/// </summary>
	private IEnumerator UpdateGoldForError(float delaySecond)
	{
        bool clearShadow = param != BoosterTypeDef.FreezeTime.ToString() && 
                            param != BoosterTypeDef.MoreHeartSlots.ToString();
        
		PopupManager.inst.DespawnPopup(this, false, (bool)clearShadow);	
		
		yield return new WaitForSeconds(delaySecond);
		
		if(callback != null)
			callback(param);
			
		goldRunning = false;
        PurchaseUtility.EnableReclaim = false;
        PurchaseUtility.UnBindPurchase();
	}

	#region Override method
	
	/// <summary>
	/// Plays the exit animation on node and slides friendNode out when present. toDestroy makes
	/// ProcessInput reject further input.
	/// </summary>
	public override void DespawnPopup()
	{
		if (node != null)
		{
			node.animation.Play(this.destroyAnimName);
		}
		
		if (friendNode != null)
		{
			friendNode.animation.Play("Slide-BottomOUT");
		}
		toDestroy = true;
	}
	
	#endregion

	public override void Init(string param)
	{
		base.Init(param);
		this.param = param;
	}

	/// <summary>
	/// Returns true when the close button takes the press or the editor and debug credit path runs.
	/// A real purchase press starts the purchase and still returns false.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if(toDestroy)
			return false;
		
		if (goldRunning)
			return false;
		
		// Close order: despawn, restore the previous scene, call back with param, then disable
		// reclaim and unbind purchasing.
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{		
            bool clearShadow = param != BoosterTypeDef.FreezeTime.ToString() && 
                                param != BoosterTypeDef.MoreHeartSlots.ToString() && 
                                    param != "KeepShadow" && param != "FullTicket";
            
            PopupManager.inst.DespawnPopup(this, false, (bool)clearShadow);	
			
			SceneStateManager.SwitchToPreviousScene();
			
            if(callback != null)
				callback(param);
            
            PurchaseUtility.EnableReclaim = false;
            PurchaseUtility.UnBindPurchase();
            
			return true;
		}

		foreach(ButtonBuyItem button in buttonBuy)
		{
			if(button.ProcessInput(pressed, hold, released, ray))
			{
				if (!NetworkChecker.inst.IsInternetReachable())
				{
					PopupManager.inst.SpawnPopup(POPUP_TYPE.ERROR, string.Empty, null);
				}
				
				//Hack
				if (Application.isEditor || Debug.isDebugBuild)
				{
					Main.inst.userInfo.gold += button.GetPurchaseItemData().Quantity;
					UserInfoManager.Save();
					Main.inst.StartCoroutine(UpdateGold());	
					SceneStateManager.SwitchToPreviousScene();
					return true;
				}

                Debug.LogWarning("GetGoldPopup.ProcessInput PressButton : " + button.GetPurchaseItemData().Id);
                // The purchase result arrives later as a message handled in Update. goldRunning
                // blocks more presses until then.
                PurchaseUtility.PurchaseItem(button.GetPurchaseItemData(), string.Empty);	            
				goldRunning = true;
			}	
		}

        return false;
	}
	
	/// <summary>
	/// Polls every frame. Only messages whose From is PurchaseUtility are acted on; the To filter
	/// only feeds the log count. The whole list is cleared after the loop, so each message is
	/// handled once.
	/// </summary>
	public override void Update()
	{		
		base.Update();
		
		List<MessageData> contains = PurchaseUtility.OutputMessageList.Where(x => x.To == (int)MessageManager.MessageDestination.PurchasePopup).ToList();
		if (contains.Count > 0)
		{
			Debug.LogWarning("GetGoldPopup.Update PurchaseUtility.OutputMessageList Total: " + PurchaseUtility.OutputMessageList.Count);
		}		
		
		foreach (MessageData msg in PurchaseUtility.OutputMessageList)
		{
			if ((int)msg.From == (int)MessageManager.MessageDestination.PurchaseUtility)
			{
				
				if (msg.EventType == (int)PurchaseUtility.PurchaseEventType.PurchaseSuccess)
				{
					// Data[0] is logged as the item, Data[1] is the PurchaseItemData and Data[2]
					// is the receipt queued for validation. Under XMas a positive promoted
					// quantity replaces the item's own: with item 100 and promoted 150 the credit
					// is 150, and with promoted 0 it is 100.
					Debug.LogWarning("GetGoldPopup.Update GetBuyItem: " + msg.Data[0]);
					PurchaseItemData pid = (PurchaseItemData)msg.Data[1];				
					Debug.LogWarning("GetGoldPopup.Update GetCoin: " + pid.Quantity);
					
					//XMas special keep process
					if (currentPromotion != null && 
						currentPromotion.EventName == "XMas" && 
						GoogleTime.IsCountryPass)
					{
						//Check XMas quantity
						int quantity = currentPromotion.GetQuantityById(pid.Id);
						if (quantity > 0)
						{
							Main.inst.userInfo.gold += quantity;	
						}
						else
						{
							Main.inst.userInfo.gold += pid.Quantity;	
						}
					}
					else
					{
						Main.inst.userInfo.gold += pid.Quantity;	
					}
				
					UserInfoManager.Save();
					FlurryCustomEventManager.inst.LogBuyGoldEvent(pid.Id, pid.Price, string.Empty);
					//---Google validate purchase receipt---
					PurchaseValidator.inst.AddGooglePurchaseValidateQueue(pid.Id, msg.Data[2].ToString());
					//---Google validate purchase receipt---
					Main.inst.StartCoroutine(UpdateGold());	
					SceneStateManager.SwitchToPreviousScene();	
				}
				else if (msg.EventType == (int)PurchaseUtility.PurchaseEventType.PurchaseSuccessGold)
				{
					Debug.LogWarning("GetGoldPopup.Update OrderFulfillmentSuccess: gold=" + msg.Data[0]);
					// Sets the balance to the absolute value in Data[0] instead of adding to it.
					// int.Parse throws if that value is not numeric.
					int gold = int.Parse(msg.Data[0].ToString());
					Main.inst.userInfo.gold = gold;
					UserInfoManager.Save();
					Main.inst.StartCoroutine(UpdateGold());	
					SceneStateManager.SwitchToPreviousScene();
				}
				else if (msg.EventType == (int)PurchaseUtility.PurchaseEventType.OrderFulfillmentFailure)
				{
					Main.inst.StartCoroutine(UpdateGoldForError(0f));
					SceneStateManager.SwitchToPreviousScene();					
				}
				else if (msg.EventType == (int)PurchaseUtility.PurchaseEventType.PurchaseError)
				{
					Debug.LogWarning("GetGoldPopup.Update Message PurchaseEventType.PurchaseFail Error " + msg.Data[0].ToString());
					Main.inst.StartCoroutine(UpdateGoldForError(0f));
					SceneStateManager.SwitchToPreviousScene();
				}
				else if (msg.EventType == (int)PurchaseUtility.PurchaseEventType.PurchaseNotSupport)
				{
					Debug.LogWarning("GetGoldPopup.Update Message PurchaseEventType.PurchaseNotSupport Error " + msg.Data[0].ToString());

					// NotSupport closes through the count-up path rather than the error path.
					Main.inst.StartCoroutine(UpdateGold());	
					SceneStateManager.SwitchToPreviousScene();
				}
				else if (msg.EventType == (int) PurchaseUtility.PurchaseEventType.QueryInventoryFailed)
				{
					Debug.LogWarning("GetGoldPopup.Update Message PurchaseEventType.QueryInventoryFailed Error " + msg.Data[0].ToString());
					
					Main.inst.StartCoroutine(UpdateGoldForError(0f));
					SceneStateManager.SwitchToPreviousScene();					
				}
				else if (msg.EventType == (int) PurchaseUtility.PurchaseEventType.ConsumeItemFail)
				{
					Debug.LogWarning("GetGoldPopup.Update Message PurchaseEventType.ConsumeItemFail Error " + msg.Data[0].ToString());
					
					Main.inst.StartCoroutine(UpdateGoldForError(0f));
					SceneStateManager.SwitchToPreviousScene();	
					goldRunning = false;				
				}
				else if (msg.EventType == (int)PurchaseUtility.PurchaseEventType.ReclaimIncompletePurchase)
				{
					Debug.LogWarning("GetGoldPopup.Update Message PurchaseEventType.ReclaimIncompletePurchase ");	
					
					int totalGold = 0;
					// Each element of Data is a PurchaseItemData, credited and logged the same way
					// as PurchaseSuccess. The save happens once, after the loop.
					foreach(object item in msg.Data)
					{
						PurchaseItemData pid = (PurchaseItemData)item;
						Debug.LogWarning("GetGoldPopup.Update Message PurchaseEventType.ReclaimIncompletePurchase Item: " + pid.Id);
						totalGold += pid.Quantity;
						
						//XMas special keep process
						if (currentPromotion != null && 
							currentPromotion.EventName == "XMas" && 
							GoogleTime.IsCountryPass)
						{
							//Check XMas quantity
							int quantity = currentPromotion.GetQuantityById(pid.Id);
							if (quantity > 0)
							{
								Main.inst.userInfo.gold += quantity;	
							}
							else
							{
								Main.inst.userInfo.gold += pid.Quantity;	
							}
						}
						else
						{
							Main.inst.userInfo.gold += pid.Quantity;	
						}
						
						FlurryCustomEventManager.inst.LogBuyGoldEvent(pid.Id, pid.Price, string.Empty);
					}
					
					UserInfoManager.Save();
					Main.inst.StartCoroutine(UpdateGold());	
					SceneStateManager.SwitchToPreviousScene();
				}
				else if(msg.EventType == (int)PurchaseUtility.PurchaseEventType.PurchaseCancelled)
				{
					Debug.LogWarning("GetGoldPopup.Update Message PurchaseEventType.PurchaseCancelled");
					// Cancel only unblocks input; the popup stays open.
					goldRunning = false;
				}
				else if (msg.EventType == (int)PurchaseUtility.PurchaseEventType.NoInternetConnection)
				{
					Debug.LogWarning("GetGoldPopup.Update Message PurchaseEventType.NoInternetConnection");

					Main.inst.StartCoroutine(UpdateGoldForError(0f));
					SceneStateManager.SwitchToPreviousScene();
					goldRunning = false;
				}
			}
		}	
		
		PurchaseUtility.ClearMessageData();
		CheckSceneStateMessage();
	}
	//--------------------------------------------------------
	public string PreparePrice(string formattedPrice)
	{
	    if (GameConfig.inst == null || string.IsNullOrEmpty(GameConfig.inst.AllowedPriceChars))
	    {
	        return formattedPrice;
	    }
	
	    formattedPrice = formattedPrice.Replace(":", ",");
	    
	    string str = formattedPrice;
	    var filteredPrice=new string(str.Where (c => GameConfig.inst.AllowedPriceChars.Contains (c)).ToArray());
	    return filteredPrice.Trim(' ', '\r', '\n', '\t','.');   
	}
	//--------------------------------------------------------

	private void CheckSceneStateMessage()
	{
		List<MessageData> messageDataList = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.GetGoldScene);
		if (messageDataList != null && messageDataList.Count > 0)
		{
			Utils.LogWarning("GetGoldPopup.CheckSceneStateMessage() MSG.Count: " + messageDataList.Count);
			foreach(MessageData msg in messageDataList)
			{
				if (msg.EventType == (int)MessageManager.MessageEventType.SceneEvent)
				{
					Utils.LogWarning("GetGoldPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					bool clearShadow = param != "FreezeTime" && param != "MoreHeartSlots" && param != "KeepShadow" && param != "FullTicket";
					PopupManager.inst.DespawnPopup(this, false, (bool)clearShadow);
					
					if(callback != null)
						callback(param); 
						
					PurchaseUtility.EnableReclaim = false;
           			PurchaseUtility.UnBindPurchase();
						
					SceneStateManager.SwitchToPreviousScene();
				}
			}
			
			SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.GetGoldScene);
		}		
	}
	
	#endregion
}
