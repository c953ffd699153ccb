/*
 * Tracks which screen the game is on and turns Back and Menu key presses into queued messages for
 * the screen that should react. Init must run once before anything else; it creates the message
 * list and a history stack that starts with SceneManager. Screens report arrivals through
 * SetCurrentSceneState, which pushes onto the history and drops any unread messages;
 * SwitchToPreviousScene pops it. Update must be called every frame: it reads the keys and calls
 * PressBackButton or PressMenuButton, which choose an event and a target state from CurrentScene
 * and queue at most one message per destination. Receivers fetch their messages with
 * GetMessageDataListFromDestination and remove them with ClearMessageDataFromDestination.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class SceneStateManager
{
	
	/// <summary>
	/// Visited states with the newest on top; after SetCurrentSceneState the top equals
	/// CurrentScene. A state is never pushed twice in a row, but it can reappear further down, as
	/// in WelcomeScene, AdventureScene, WelcomeScene.
	/// </summary>
	private static Stack<SceneStateType> _sceneStateHistory;
	/// <summary>
	/// Set once by Init; the guarded methods do nothing, or return null, until it is true.
	/// </summary>
	private static bool _isInit = false;
	
	public enum SceneStateType
	{
		SceneManager 		= 00,
		WelcomeScene 		= 01,
		OptionScene  		= 02,
		LanguageScene		= 03,
		HowToPlayScene		= 04,
		LoginFailScene 		= 05,
		AdventureScene		= 06,
		BriefingScene		= 07,
		InstructionScene	= 08,
		BeachShopScene		= 09,
		BoosterExplanationScene 		= 10,
		MessageCenterScene	= 11,
		GamePlayScene		= 12,
		EngageGameBooster	= 13,
		AdvertisementScene	= 14,
		GetGoldScene		= 15,
		Idle	= 16,
		NoTicketScene = 17,
		FailConfirmation = 18,
		BoosterActive = 19,
		WinPopupSummary = 20,
		FailPopupSummary = 21,
		CreditScene = 22,
		BoosterUnlock = 23,
		ComingSoon = 24,
		// other names of the states above, as their listeners and senders use them
		WelcomePopup = WelcomeScene,
		BriefDialogScene = BriefingScene,
		GetBoosterPopupScene = BoosterExplanationScene,
		GameScene = GamePlayScene,
		/// <summary>
		/// GameScene and CommonSprite share GamePlayScene's value 12, so a switch case on any of
		/// the three matches the others, and ToString in the logs may print any of the three names.
		/// </summary>
		CommonSprite = GamePlayScene,
		PopupManager = MessageDefinition.POPUP_MANAGER
	}
	
	// where and what the Back and Menu keys' messages are, as BoosterManager reads them
	public enum MessageDestinationType { Booster = (int)SceneStateType.BoosterActive }
	/// <summary>
	/// Scene has the value of SceneEvent.Cancel, 4, which is the event both keys queue while
	/// BoosterActive is current.
	/// </summary>
	public enum MessageEventType { Scene = (int)SceneEvent.Cancel }

	/// <summary>
	/// Stored in MessageData.EventType as its int value, so receivers compare against these
	/// numbers.
	/// </summary>
	public enum SceneEvent
	{
		Open 	 = 0x00,
		Close	= 0x01,
		GotoScene 	= 0x02,
		CloseApp = 0x03,
		Cancel = 0x04
	}
	
	
	
	public static List<MessageData> OutputMessageList{get;private set;}
	/// <summary>
	/// Changes only through Init, SetCurrentSceneState and SwitchToPreviousScene; both key handlers
	/// branch on it.
	/// </summary>
	public static SceneStateType CurrentScene{get;private set;}
	/// <summary>
	/// Updated only by SetCurrentSceneState and SetPreviousSceneState; SwitchToPreviousScene leaves
	/// it unchanged, and in this class it is read only for logging.
	/// </summary>
	public static SceneStateType PreviousScene{get;private set;}
	/// <summary>
	/// While true, Update ignores the Back and Menu keys.
	/// </summary>
	public static bool IsLoading{get;set;}
	/// <summary>
	/// public  Initialize method
	/// </summary>
	public static void Init()
	{
		// Every call clears the loading flag, even a repeat call. The rest runs only the first
		// time, so a second Init keeps the history and any pending messages.
		IsLoading = false;
		
		if(_isInit == false)
		{
			Utils.LogWarning("SceneStateManager.Init() Call");
			OutputMessageList = new List<MessageData>();
			CurrentScene = SceneStateType.SceneManager;
			PreviousScene = SceneStateType.SceneManager;
			_sceneStateHistory = new Stack<SceneStateType>();
			_sceneStateHistory.Push(CurrentScene);
			_isInit = true;
			IsLoading = false;
		}

	}
	
	/// <summary>
	/// Removes every pending message for all destinations; it expects Init to have created the
	/// list.
	/// </summary>
	public static void ClearMessageData()
	{
		OutputMessageList.Clear();
	}
	
	public static void ClearMessageDataFromDestination(int messageDestination)
	{
		if(_isInit == true)
		{
			Utils.LogWarning("SceneStateManager.ClearMessageDataFromDestination() messageDestination: " + messageDestination);
			// ToList builds a separate list, so removing items from OutputMessageList inside this
			// loop does not disturb the iteration.
			var msgList = GetMessageDataListFromDestination(messageDestination);
			foreach(MessageData msg in msgList)
			{
				OutputMessageList.Remove(msg);
			}
		}
	}
	
	/// <summary>
	/// Expects Init to have run. PreviousScene takes the old CurrentScene even when the new state
	/// is the same one.
	/// </summary>
	public static void SetCurrentSceneState(SceneStateType state)
	{
		Utils.LogWarning("SceneStateManager.SetCurrentSceneState() NewState: " + state.ToString());
		PreviousScene = CurrentScene;
		
		
		
		CurrentScene = state;
		// A state is pushed only when it differs from the top, so reporting the same state twice
		// leaves one entry. After ResetSceneState the stack is empty and takes the new state
		// directly.
		if(_sceneStateHistory.Count > 0)
		{
			if(_sceneStateHistory.Peek()!=CurrentScene)
			{
				_sceneStateHistory.Push(CurrentScene);
			}
		}
		else
		{
			_sceneStateHistory.Push(CurrentScene);
		}
		
		// Drops the messages queued for the old screen so the new screen does not act on an
		// earlier key press.
		ClearMessageData();
		
	}
	
	public static void SetPreviousSceneState(SceneStateType state)
	{
		Utils.LogWarning("SceneStateManager.SetPreviousSceneState() NewState: " + state.ToString());
		PreviousScene = state;
	}
	
	/// <summary>
	/// Empties only the history; CurrentScene and PreviousScene keep their values.
	/// </summary>
	public static void ResetSceneState()
	{
		Utils.LogWarning("SceneStateManager.ResetSceneState()");
		_sceneStateHistory.Clear();
	}
	
	/// <summary>
	/// Pops the current entry and makes the one below it current. Example: a history of
	/// SceneManager, WelcomeScene, AdventureScene becomes SceneManager, WelcomeScene, and
	/// CurrentScene becomes WelcomeScene. If the pop empties the stack, CurrentScene stays as it
	/// was.
	/// </summary>
	public static void SwitchToPreviousScene()
	{
		Utils.LogWarning("SceneStateManager.SwitchToPreviousScene() PreviousScene: " + PreviousScene.ToString());
		if(_sceneStateHistory.Count > 0)
		{
			_sceneStateHistory.Pop();
			if(_sceneStateHistory.Count > 0)
			{
				CurrentScene = _sceneStateHistory.Peek();
			}	
			Utils.LogWarning("SceneStateManager.SwitchToPreviousScene() CurrentScene: " + CurrentScene.ToString());
		}
	}
	
	/// <summary>
	/// Returns a new list of the pending messages addressed to the given destination. The list is
	/// empty if none match, and the method returns null before Init.
	/// </summary>
	public static List<MessageData> GetMessageDataListFromDestination(int messageDestination)
	{
		if(_isInit == true)
		{
			var msgList = (from m in OutputMessageList
				where m.To == messageDestination
				select m).ToList<MessageData>();
			
			return msgList;
		}
		return null;
	}
	
	/// <summary>
	/// Menu key handler. WelcomeScene, AdventureScene and GamePlayScene get Open with OptionScene
	/// as data, BriefingScene gets Open with InstructionScene, and BoosterActive gets Cancel. The
	/// other listed screens get Close naming themselves. States without a case, such as CreditScene
	/// or AdvertisementScene, queue nothing.
	/// </summary>
	public static void PressMenuButton()
	{
		if(_isInit == true)
		{
			Utils.LogWarning("SceneStateManager.PressMenuButton() Call ");
			Utils.LogWarning("SceneStateManager.PressMenuButton() CurrentScene: " + CurrentScene.ToString());
			
			switch(CurrentScene)
			{
			case SceneStateType.WelcomeScene:
				AddMessageDataToOutputList((int)PageDestination.WelcomeScene, SceneEvent.Open , SceneStateType.OptionScene);
				break;
			case SceneStateType.OptionScene:
				AddMessageDataToOutputList((int)PageDestination.OptionScene, SceneEvent.Close , SceneStateType.OptionScene);
				break;
			case SceneStateType.LanguageScene:
				AddMessageDataToOutputList((int)PageDestination.LanguageScene, SceneEvent.Close , SceneStateType.LanguageScene);
				break;
			case SceneStateType.HowToPlayScene:
				AddMessageDataToOutputList((int)PageDestination.HowToPlayScene, SceneEvent.Close , SceneStateType.HowToPlayScene);
				break;
			case SceneStateType.LoginFailScene:
				AddMessageDataToOutputList((int)PageDestination.LoginFailScene, SceneEvent.Close , SceneStateType.LoginFailScene);
				break;
			case SceneStateType.AdventureScene:
				AddMessageDataToOutputList((int)PageDestination.AdventureScene, SceneEvent.Open, SceneStateType.OptionScene);
				break;
			case SceneStateType.BriefingScene:
				AddMessageDataToOutputList((int)PageDestination.BriefingScene, SceneEvent.Open, SceneStateType.InstructionScene);
				break;
			case SceneStateType.InstructionScene:
				AddMessageDataToOutputList((int)PageDestination.InstructionScene, SceneEvent.Close, SceneStateType.InstructionScene);
				break;
			case SceneStateType.BeachShopScene:
				AddMessageDataToOutputList((int)PageDestination.BeachShopScene, SceneEvent.Close , SceneStateType.BeachShopScene);
				break;
			case SceneStateType.BoosterExplanationScene:
				AddMessageDataToOutputList((int)PageDestination.BoosterExplanationScene, SceneEvent.Close , SceneStateType.BoosterExplanationScene);
				break;
			case SceneStateType.MessageCenterScene:
				AddMessageDataToOutputList((int)PageDestination.MessageCenterScene, SceneEvent.Close , SceneStateType.MessageCenterScene);
				break;
			case SceneStateType.NoTicketScene:
				AddMessageDataToOutputList((int)PageDestination.NoTicketScene, SceneEvent.Close , SceneStateType.NoTicketScene);
				break;
			case SceneStateType.GetGoldScene:
				AddMessageDataToOutputList((int)PageDestination.GetGoldScene, SceneEvent.Close , SceneStateType.GetGoldScene);
				break;
			case SceneStateType.GamePlayScene:
				AddMessageDataToOutputList((int)PageDestination.GamePlayScene, SceneEvent.Open , SceneStateType.OptionScene);
				break;
			case SceneStateType.BoosterActive:
				AddMessageDataToOutputList((int)PageDestination.BoosterActive, SceneEvent.Cancel , SceneStateType.BoosterActive);
				break;
			case SceneStateType.ComingSoon:
				AddMessageDataToOutputList((int)PageDestination.ComingSoon, SceneEvent.Close , SceneStateType.ComingSoon);
				break;
			default:
				break;
			}
		}
		
	}
	
	/// <summary>
	/// Back key handler. Most screens get Close naming themselves. WelcomeScene gets CloseApp,
	/// several screens get GotoScene toward WelcomeScene or AdventureScene, and GamePlayScene opens
	/// the options as the Menu key does.
	/// </summary>
	public static void PressBackButton()
	{
		if(_isInit == true)
		{
			Utils.LogWarning("SceneStateManager.PressBackButton() Call ");
			
			Utils.LogWarning("SceneStateManager.PressBackButton() CurrentScene: " + CurrentScene.ToString());
			
			switch(CurrentScene)
			{
			case SceneStateType.WelcomeScene:
				AddMessageDataToOutputList((int)PageDestination.WelcomeScene, SceneEvent.CloseApp , SceneStateType.WelcomeScene);
				break;
			case SceneStateType.OptionScene:
				AddMessageDataToOutputList((int)PageDestination.OptionScene, SceneEvent.Close , SceneStateType.OptionScene);
				break;
			case SceneStateType.LanguageScene:
				AddMessageDataToOutputList((int)PageDestination.LanguageScene, SceneEvent.Close , SceneStateType.LanguageScene);
				break;
			case SceneStateType.HowToPlayScene:
				AddMessageDataToOutputList((int)PageDestination.HowToPlayScene, SceneEvent.Close , SceneStateType.HowToPlayScene);
				break;
			
			case SceneStateType.LoginFailScene:
				AddMessageDataToOutputList((int)PageDestination.LoginFailScene, SceneEvent.Close , SceneStateType.LoginFailScene);
				break;
			case SceneStateType.AdventureScene:
				AddMessageDataToOutputList((int)PageDestination.AdventureScene, SceneEvent.GotoScene , SceneStateType.WelcomeScene);
				break;
			case SceneStateType.BriefingScene:
			
				// Pops the top two entries and pushes them back in reverse order. This reads the
				// state beneath the top without changing the stack, and it expects at least two
				// entries.
				var BriefingPrevHistory = _sceneStateHistory.Pop();
				var GotoSceneBeforeBriefing = _sceneStateHistory.Pop();
				
				_sceneStateHistory.Push(GotoSceneBeforeBriefing);
				_sceneStateHistory.Push(BriefingPrevHistory);
				
				// Example: a history ending OptionScene, BriefingScene sends GotoScene with
				// AdventureScene; a history ending AdventureScene, BriefingScene sends Close.
				if(GotoSceneBeforeBriefing == SceneStateType.OptionScene || GotoSceneBeforeBriefing == SceneStateType.FailConfirmation)
				{
					AddMessageDataToOutputList((int)PageDestination.BriefingScene, SceneEvent.GotoScene , SceneStateType.AdventureScene);
				}
				else
				{
					AddMessageDataToOutputList((int)PageDestination.BriefingScene, SceneEvent.Close , SceneStateType.BriefingScene);
				}
				break;
			case SceneStateType.InstructionScene:
				AddMessageDataToOutputList((int)PageDestination.InstructionScene, SceneEvent.Close , SceneStateType.InstructionScene);
				break;
			case SceneStateType.BeachShopScene:
				AddMessageDataToOutputList((int)PageDestination.BeachShopScene, SceneEvent.Close , SceneStateType.BeachShopScene);
				break;
			case SceneStateType.BoosterExplanationScene:
				AddMessageDataToOutputList((int)PageDestination.BoosterExplanationScene, SceneEvent.Close , SceneStateType.BoosterExplanationScene);
				break;
			case SceneStateType.MessageCenterScene:
				AddMessageDataToOutputList((int)PageDestination.MessageCenterScene, SceneEvent.Close , SceneStateType.MessageCenterScene);
				break;
			case SceneStateType.NoTicketScene:
				AddMessageDataToOutputList((int)PageDestination.NoTicketScene, SceneEvent.Close , SceneStateType.NoTicketScene);
				break;
			case SceneStateType.GetGoldScene:
				AddMessageDataToOutputList((int)PageDestination.GetGoldScene, SceneEvent.Close , SceneStateType.GetGoldScene);
				break;
			case SceneStateType.GamePlayScene:
				AddMessageDataToOutputList((int)PageDestination.GamePlayScene, SceneEvent.Open , SceneStateType.OptionScene);
				break;
			case SceneStateType.BoosterActive:
				AddMessageDataToOutputList((int)PageDestination.BoosterActive, SceneEvent.Cancel , SceneStateType.BoosterActive);
				break;
			case SceneStateType.AdvertisementScene:
				AddMessageDataToOutputList((int)PageDestination.AdvertisementScene, SceneEvent.GotoScene , SceneStateType.AdventureScene);
				break;
			case SceneStateType.CreditScene:
				AddMessageDataToOutputList((int)PageDestination.CreditScene, SceneEvent.GotoScene , SceneStateType.WelcomeScene);
				break;
			case SceneStateType.BoosterUnlock:
				// Unlike the other Close cases, the data names GamePlayScene rather than the
				// screen being closed.
				AddMessageDataToOutputList((int)PageDestination.BoosterUnlock, SceneEvent.Close , SceneStateType.GamePlayScene);
				break;
			case SceneStateType.ComingSoon:
				AddMessageDataToOutputList((int)PageDestination.ComingSoon, SceneEvent.Close , SceneStateType.ComingSoon);
				break;
			default:
				break;
			}
		}
		
	}
	
	public static void Update()
	{
		
		// GetKeyDown is true only in the frame the key goes down, so this check must run every
		// frame. Nothing is handled while Idle, before Init, or during loading.
		if(CurrentScene != SceneStateType.Idle && _isInit == true && IsLoading == false){
			
			if(Input.GetKeyDown(KeyCode.Escape)){
				PressBackButton();	
			}
			else if(Input.GetKeyDown(KeyCode.Menu)){
				PressMenuButton();
			}
				
			// In the editor, A also acts as Menu and S as Back, independently of the real keys
			// above.
			if(Application.isEditor){
				//Temp buttons added for testing purposes
				if(Input.GetKeyDown(KeyCode.A)){
					PressMenuButton();
				}else if(Input.GetKeyDown(KeyCode.S)){
					PressBackButton();
				}
			}
	
		}
	}
	
	/// <summary>
	/// Queues at most one message per destination. If a message for this destination is still
	/// pending, the new press is dropped, so a second Back before the screen reads the first has no
	/// effect.
	/// </summary>
	private static void AddMessageDataToOutputList( int destination , SceneEvent eventType , SceneStateType sceneState )
	{
		var msgExist = from m in OutputMessageList
						where m.To == destination
						select m;
						
		
		if(msgExist.FirstOrDefault<MessageData>() == null)
		{
			Utils.LogWarning("SceneStateManager.AddMessageDataToOutputList() destination: " + destination + " event: " + eventType.ToString() + " SceneType: " + sceneState.ToString());
			MessageData msg = new MessageData();
			// The sender is always the SceneManager page, and Data is a one-element list holding
			// the target state.
			msg.From = (int)PageDestination.SceneManager;
			msg.To = destination;
			msg.EventType = (int)eventType;
			var msgData = new List<System.Object>();
			msgData.Add(sceneState);
			msg.Data = msgData;
			OutputMessageList.Add(msg);
		}
		
	}
	
}
