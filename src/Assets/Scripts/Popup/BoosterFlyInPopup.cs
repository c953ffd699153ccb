/*
 * Displays a booster description bar that takes no part in input while it is shown. Init parses
 * the booster type name and fetches the booster. Start then positions the bar, fills in the
 * localized text and icon for that booster, and picks the exit animation. Init must therefore run
 * before Start, or booster is null.
 */
using UnityEngine;

public class BoosterFlyInPopup : BasePopup {

    private bool isWeb = false;
	
	private Button buttonClose;
	private Button buttonBuy;
	
	private tk2dTextMesh titleText;
	private tk2dAnimatedSprite icon;
    private string param;
	
	private Booster booster;
	
	// Use this for initialization
	void Start () 
    {
        if (GUIManager.inst != null)
        {
            // Centres vertically, then drops 380 scaled units: with Screen.height 1136 and
            // APP_SCALE 1, y = 568 - 380 = 188, and z sits 6 units in front of the bottom GUI.
            transform.position = new Vector3(transform.position.x, Screen.height / 2 - 380 * Main.APP_SCALE, GUIManager.inst.bottomGUI.position.z - 6);
            transform.localScale = Vector3.one;
        }

        node = transform.FindChild("TransformNode");

        // Only these four booster types get a description; any other type leaves the text empty.
        string text = string.Empty;
        if (booster.BoosterType == BoosterTypeDef.ShuffleGameBoard)
        {
            text = Localization.res.ShuffleGameBoardText.ToUpper();
        }
        else if (booster.BoosterType == BoosterTypeDef.SwitchTwoFruits)
        {
            text = Localization.res.SwitchTwoFruitsText.ToUpper();
        }
        else if (booster.BoosterType == BoosterTypeDef.RemoveOneFruit)
        {
            text = Localization.res.RemoveOneFruitText.ToUpper();
        }
        else if (booster.BoosterType == BoosterTypeDef.DestroyCastle)
        {
            text = Localization.res.DestroyCastleText.ToUpper();
        }
        Localization.setLocalizeText(node, "Text", text);
        icon = node.FindChild("Booster").GetComponent<tk2dAnimatedSprite>();
        // The icon animation clip must be named exactly like the booster type.
        icon.Play(booster.BoosterType.ToString());

        if (isWeb)
        {
            destroyAnimName = "BARleft-Out";
        }
        else
        {
            destroyAnimName = "BARbottom-Out-Zfix";
        }

        toShow = true;
	}

    public override void Init(string param)
    {
        base.Init(param);
        this.param = param;
        // Enum.Parse throws if param is not a BoosterTypeDef name.
        booster = BoosterManager.inst.GetBooster((BoosterTypeDef)System.Enum.Parse(typeof(BoosterTypeDef), param));
    }
	
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
		// When this popup on, no input will allow.
		return false;
	}
	
	private void FlurryGetBoosterEvent(BoosterTypeDef boosterType )
	{
		switch( boosterType )
		{
		case BoosterTypeDef.FreezeTime:
			FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("GetFreezeTime");
			break;
		case BoosterTypeDef.MoreHeartSlots:
			FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("GetHeartBucket");
			break;
		}
			
	}
}
