/*
 * The in-game booster slot. Setup applies the same lock rule as the pre-game button and hides the
 * selection border. SwitchButton either shows an unlock popup and pauses the game, or asks
 * BoosterManager to select this booster, which may refuse. Deselecting clears every in-game
 * booster. The selection drives board activation, the icon animation, the border sparkles and a
 * fly-in popup that is despawned on deselect.
 */
using UnityEngine;
using System.Security.Cryptography;

public class BoosterInGameButton : Button
{


    BoosterTypeDef boosterType;
    bool selected;
    bool unlocked;
    tk2dSprite bg;
    Transform border;
    Transform priceNode;
    Transform animIcon;
    Booster booster;

    AnimatedSpriteController[] sparkles;
    BasePopup relatedPopup = null;

    public void Setup(BoosterTypeDef bt)
    {
        bg = transform.FindChild("Anim").FindChild("Sprite").GetComponent<tk2dSprite>();
        priceNode = transform.FindChild("Anim").FindChild("PriceNode");
        Transform lockNode = transform.FindChild("Anim").FindChild("LockNode");
        booster = BoosterManager.inst.GetBooster(bt);
        tk2dTextMesh txt = priceNode.FindChild("Text").GetComponent<tk2dTextMesh>();
        animIcon = transform.FindChild("Anim").FindChild("AnimIcon");
        tk2dAnimatedSprite sprite = animIcon.FindChild("Icon").GetComponent<tk2dAnimatedSprite>();
        border = transform.FindChild("Anim").FindChild("Border").FindChild("Sparkles");
        sparkles = border.GetComponentsInChildren<AnimatedSpriteController>();

        // Unlocked only when the booster exists and AvailableAfterLevel is strictly below the last
        // unlocked level.
        unlocked = booster != null && booster.AvailableAfterLevel < Main.inst.userInfo.GetLastUnlockedLevel();
        sprite.Play(bt.ToString());

        disabled = false;

        // The border and its sparkles stay hidden until the booster is selected.
        border.parent.renderer.enabled = false;
        boosterType = bt;
        if (bt == BoosterTypeDef.None)
        {
            sprite.renderer.enabled = false;
            priceNode.localScale = Vector3.zero;
        }
        else if (!unlocked)
        {
            tk2dTextMesh lockedLevel = lockNode.FindChild("Text").GetComponent<tk2dTextMesh>();
            lockedLevel.text = booster.AvailableAfterLevel.ToString();
            lockedLevel.Commit();
            priceNode.localScale = Vector3.zero;
            sprite.color = new Vector4(0.28f, 0.28f, 0.5f, 1f);

        }
        else
        {
            lockNode.localScale = Vector3.zero;
            txt.text = booster.Cost.ToString();
            txt.Commit();
        }
    }

    public override void Reset()
    {
        holdTouch = false;

        _isIntersectRay = false;
    }

    /// <summary>
    /// With forceNoSelect, a locked button shows no popup. An unlocked one is treated as selected,
    /// so it always ends up deselected and cleared.
    /// </summary>
    public void SwitchButton(bool forceNoSelect = false)
    {
        if (!unlocked)
        {
            if (!forceNoSelect)
            {
                BasePopup popup = PopupManager.inst.SpawnPopup(POPUP_TYPE.UNLOCK_BOOSTER, booster.AvailableAfterLevel.ToString() + "," + booster.BoosterType.ToString() + ",CenterPosition", null);
                // The game pauses only if the popup actually spawned.
                if (popup != null)
                    GameScene.GameSceeneManager.inst.Pause();
            }
            return;
        }
        if (forceNoSelect) selected = true;
        if (!selected)
        {
            // If BoosterManager refuses the selection, nothing changes.
            if (!BoosterManager.inst.SelectInGameBooster(boosterType))
            {
                return;
            }
        }
        else
        {
            // Deselecting removes all in-game boosters, not only this one.
            BoosterManager.inst.RemoveAllInGameBooster();
        }

        selected = !selected;
        if (selected)
        {
            Debug.Log("Booster Selected: " + boosterType);

            animIcon.animation.Play();
            border.parent.renderer.enabled = true;
            SetSparkles(true);
            FlurryEventsForSelectingBooster();

            GameScene.GameSceeneManager.boardManager.ActiveInGameBooster(boosterType, true);
            // Keeps the popup so deselecting can despawn it.
            relatedPopup = PopupManager.inst.ForceSpawnPopup(POPUP_TYPE.BOOSTER_FLY_IN, booster.BoosterType.ToString(), null);
        }
        else
        {
            if (relatedPopup != null)
                PopupManager.inst.DespawnPopup(relatedPopup);
            GameScene.GameSceeneManager.boardManager.ActiveInGameBooster(boosterType, false);
            border.parent.renderer.enabled = false;
            animIcon.animation.Stop();
            SetSparkles(false);
        }
    }

    /// <summary>
    /// Starts or stops every sparkle found under the border in Setup.
    /// </summary>
    private void SetSparkles(bool active)
    {
        foreach (AnimatedSpriteController sparkle in sparkles)
        {
            if (active)
                sparkle.Play();
            else
                sparkle.Stop();
        }
    }

    private void FlurryEventsForSelectingBooster()
    {

    }
}
