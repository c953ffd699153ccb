/*
 * A pre-game booster toggle. Setup looks up the booster, decides whether it is locked from the
 * player's last unlocked level, and shows the lock, price or check node to match. SwitchButton
 * changes Selected after checking the lock, charm and gold rules. DisplayUpdate then copies
 * Selected into BoosterManager's start boosters and swaps the price for a check mark. Charm
 * boosters go through a confirm popup instead: its BuyCharm callback spends gold and reports back
 * through the callback given to Setup. GetCurrentCost gives the price only while the booster is
 * selected.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

using JsonFx.Json;

public class BoosterButton : Button
{

    public Color SelectingColor;

    BoosterTypeDef boosterType;
    public bool Selected = false;
    public bool justBuy;

    bool unlocked;
    tk2dSprite bg;
    Transform priceNode, checkNode;

    int cost;

    System.Action<BoosterButton> updateCostCallback;
    Booster booster;

    public Button InfoButton;

    public void Setup(BoosterTypeDef bt, System.Action<BoosterButton> callback)
    {
        boosterType = bt;
        bg = transform.FindChild("Anim").FindChild("Sprite").GetComponent<tk2dSprite>();
        priceNode = transform.FindChild("Anim").FindChild("PriceNode");
        checkNode = transform.FindChild("Anim").FindChild("Check");
        InfoButton = transform.FindChild("ButtonInformation").GetComponent<Button>();

        Transform lockNode = transform.FindChild("Anim").FindChild("LockNode");

        booster = BoosterManager.inst.GetBooster(bt);
        tk2dTextMesh txt = priceNode.FindChild("Text").GetComponent<tk2dTextMesh>();
        tk2dAnimatedSprite sprite = transform.FindChild("Anim").FindChild("Icon").GetComponent<tk2dAnimatedSprite>();
        // Unlocking needs a booster and an AvailableAfterLevel strictly below the last unlocked
        // level. For example, AvailableAfterLevel 5 stays locked at last level 5 and unlocks at 6.
        unlocked = booster != null && booster.AvailableAfterLevel < Main.inst.userInfo.GetLastUnlockedLevel();
        sprite.Play(bt.ToString());

        disabled = false;

        // The None slot hides the icon, check and price.
        if (bt == BoosterTypeDef.None)
        {
            sprite.renderer.enabled = false;
            checkNode.localScale = Vector3.zero;
            priceNode.localScale = Vector3.zero;
        }
        else if (!unlocked)
        {
            tk2dTextMesh lockedLevel = lockNode.FindChild("Text").GetComponent<tk2dTextMesh>();
            // Shows the level after which the booster becomes available.
            lockedLevel.text = booster.AvailableAfterLevel.ToString();
            lockedLevel.Commit();
            checkNode.localScale = Vector3.zero;
            priceNode.localScale = Vector3.zero;
            sprite.color = new Vector4(0.28f, 0.28f, 0.5f, 1f);
        }
        else
        {
            // Only this branch stores cost and the callback. Locked and None buttons keep cost 0
            // and a null updateCostCallback.
            lockNode.localScale = Vector3.zero;
            txt.text = booster.Cost.ToString();
            txt.Commit();
            cost = booster.Cost;
            updateCostCallback = callback;
            // The starting selection follows what BoosterManager already reports as available.
            // DisplayUpdate then syncs the start list and the visuals.
            Selected = BoosterManager.inst.CheckBoosterAvailable(bt);
            sprite.color = new Vector4(1f, 1f, 1f, 1f);
            DisplayUpdate();

        }

    }
    public BoosterTypeDef getBoosterType()
    {
        return boosterType;
    }

    public override void Reset()
    {
        holdTouch = false;

        _isIntersectRay = false;
    }

    /// <summary>
    /// Passes this button back to the owner's callback so it can recompute totals. The string
    /// argument is ignored.
    /// </summary>
    public void GetGoldCallback(string param)
    {
        updateCostCallback(this);
    }

    public void ShopCallback(string param)
    {

        DisplayUpdate();
    }

    /// <summary>
    /// Popup callback for a charm purchase. It spends gold, sets freezeTime, logs the activity and
    /// congratulates only when the returned name matches this booster's type and gold covers Cost.
    /// The save, justBuy and the owner callback run either way.
    /// </summary>
    public void BuyCharm(string charm)
    {

        if (charm.Equals(booster.BoosterType.ToString()) && Main.inst.userInfo.gold >= booster.Cost)
        {
            FlurryCustomEventManager.inst.LogEventWithFurthestLevelNumberAndPlayersCurrentGold("GetFreezeTime");
            Main.inst.userInfo.freezeTime = true;
            Main.inst.userInfo.gold -= booster.Cost;
            ServerUserManager.inst.AddServerActivity(ActivityType.buyCharm, new string[] {
                "freezeTime"
            });
            PopupManager.inst.SpawnPopup(POPUP_TYPE.CONGRATS_CHARM, booster.BoosterType.ToString(), null);

            if (ServerUserManager.inst.IsLoggedIn && ServerUserManager.inst.SocialHelper.IsLoggedIn)
                ((FacebookHelper)ServerUserManager.inst.SocialHelper).FacebookPostUnlockBooster(ServerUserManager.inst.fbUser.Name, BoosterTypeDef.FreezeTime);
        }
        UserInfoManager.Save();
        // justBuy makes the next SwitchButton skip the charm popup branch once and fall through to
        // the normal toggle, which clears it.
        justBuy = true;
        GetGoldCallback(string.Empty);
    }

    /// <summary>
    /// Checks run in order: locked shows the unlock popup; a charm not just bought shows the
    /// confirm popup; unselected with too little gold shows Get Gold; otherwise Selected flips.
    /// Example: cost 300 and gold 200 while unselected only opens Get Gold. Deselecting ignores
    /// gold.
    /// </summary>
    public void SwitchButton(int gold, bool toGetGold = true)
    {
        if (!unlocked)
        {
            PopupManager.inst.SpawnPopup(POPUP_TYPE.UNLOCK_BOOSTER, booster.AvailableAfterLevel.ToString() + "," + booster.BoosterType.ToString() + ",NotCenter", null);
            return;
        }

        if (!justBuy && (booster.UsageType & BoosterUsageTypeDef.Charm) > 0)
        {
            // If the charm is already owned, or toGetGold is false, the popup gets no callback, so
            // confirming buys nothing.
            if (!Main.inst.userInfo.freezeTime && toGetGold)
            {

                PopupManager.inst.SpawnPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, booster.BoosterType.ToString(), BuyCharm);
            }
            else
            {
                PopupManager.inst.SpawnPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, booster.BoosterType.ToString(), null);
            }
            return;
        }
        justBuy = false;

        if (!Selected && gold < cost)
        {
            if (toGetGold)
            {
                PopupManager.inst.SpawnPopup(POPUP_TYPE.GET_GOLD, "KeepShadow", GetGoldCallback);
            }
            return;
        }

        // Only the flag changes here. DisplayUpdate must run afterwards to update BoosterManager
        // and the visuals.
        Selected = !Selected;
    }

    /// <summary>
    /// using for display cost to game shop
    /// </summary>
    public int GetCurrentCost()
    {
        return Selected ? this.cost : 0;
    }

    public string GetBoosterServerName()
    {
        return booster.ServerBoosterName;
    }
    public void DisplayUpdate()
    {
        if (!unlocked)
        {
            return;
        }
        // An owned FreezeTime charm is forced on at zero cost, so GetCurrentCost then reports 0.
        if ((booster.UsageType & BoosterUsageTypeDef.Charm) > 0 && booster.BoosterType == BoosterTypeDef.FreezeTime && Main.inst.userInfo.freezeTime)
        {
            Selected = true;
            cost = 0;
        }

        // Keeps BoosterManager's start list in step with Selected on every refresh.
        if (Selected) BoosterManager.inst.AddStartBooster(booster.BoosterType);
        else BoosterManager.inst.RemoveBooster(booster.BoosterType);

        checkNode.localScale = Selected ? Vector3.one : Vector3.zero;
        priceNode.localScale = Selected ? Vector3.zero : Vector3.one;

        if (Selected)
        {
            bg.animation.Play("buttoncolor_down");
        }
        else
        {
            bg.animation.Play("buttoncolor_up");
        }

    }
    int gold;
    System.Action<string> activateCallback;

    /// <summary>
    /// Stores gold and the callback for ActiveInfoCallback. A non-charm booster passes its type and
    /// selection joined by a bar, for example "Name|True".
    /// </summary>
    public void ShowInfo(int gold, System.Action<string> activateCallback)
    {
        this.gold = gold;
        this.activateCallback = activateCallback;

        if ((booster.UsageType & BoosterUsageTypeDef.Charm) > 0)
        {
            if (!Main.inst.userInfo.freezeTime)
            {

                PopupManager.inst.SpawnPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, booster.BoosterType.ToString(), BuyCharm);
            }
            else
            {
                PopupManager.inst.SpawnPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, booster.BoosterType.ToString(), null);
            }
            return;
        }
        PopupManager.inst.SpawnPopup(POPUP_TYPE.CONFIRM_BUY_CHARM, booster.BoosterType.ToString() + "|" + Selected, this.ActiveInfoCallback);
    }

    /// <summary>
    /// Toggles with the stored gold and Get Gold allowed, then fires the activate callback once and
    /// clears it.
    /// </summary>
    public void ActiveInfoCallback(string param)
    {
        SwitchButton(gold);

        activateCallback(string.Empty);
        activateCallback = null;
    }
}
