/*
 * A level-map node button that shows stars. SetStar takes the star count from the level data for
 * ids below 10000, otherwise from the saved high score. With updateNode, it also picks a node
 * sprite and a pressed color from the level's objective. Play is overridden so the pressed state
 * tints the sprite with that color.
 */
using UnityEngine;

public class ButtonWithStar : Button
{

    /// <summary>
    /// The pressed tint. It stays red unless SetStar assigns an objective color.
    /// </summary>
    Color downColor = Color.red;
    Color reachScoreMoveColor = new Color(1f, 0.6f, 0.3f, 1f);
    Color reachScoreTimeColor = new Color(1f, 0.4f, 1f, 1f);
    Color dropColor = new Color(0.4f, 0.8f, 0.4f, 1f);
    Color desGelColor = new Color(0.4f, 0.4f, 1f, 1f);
    Color desCubeColor = new Color(0.8f, 0.28f, 0.28f, 1f);

    public override bool disabled
    {
        get
        {
            return state == CLICK_STATE.DISABLED;
        }
        set
        {
            // Disabling also hides the text and star renderers, and enabling shows them again.
            state = value ? CLICK_STATE.DISABLED : CLICK_STATE.UP;
            Play(value ? "disable" : "up");            
            transform.FindChild("Anim").FindChild("Text").renderer.enabled = !value;
            transform.FindChild("Anim").FindChild("Star").renderer.enabled = !value;
            transform.FindChild("Anim").FindChild("Star").renderer.enabled = !value;
        }
    }

    /// <summary>
    /// Marks the button disabled without playing clips or hiding the text and star.
    /// </summary>
    public void SetSpecialDisabled()
    {
        state = CLICK_STATE.DISABLED;
    }
    private void SetStarSprite(int star)
    {
        // Caps the sprite at 3, so a count of 5 plays clip "3".
        if (star > 3) star = 3;
        tk2dAnimatedSprite spriteStar = transform.FindChild("Anim").FindChild("Star").GetComponent<tk2dAnimatedSprite>();
        spriteStar.Play(star.ToString());
    }

    public void SetStar(int id, bool updateNode = false)
    {
        int star = 0;
        // Level data is loaded only for regular level ids below 10000.
        var levelData = id < 10000 ? LevelDataManager.LoadLevel(id) : null;
        if (id < 10000) star = Main.inst.userInfo.GetLevelStar(levelData);
        else
        {
            star = Main.inst.userInfo.GetLevelHiscore(id);
        }
        SetStarSprite(star);
        // Skips the coming-soon level. levelData is non-null here because id is below 10000.
        if (updateNode && id < 10000 && id != LevelDataManager.GetCommingSoonLevel())
        {
            string spriteName = "node";
            // ReachScore with a time constraint keeps sprite "node". An unmatched objective keeps
            // "node" and the previous downColor.
            if (levelData.objective == LevelData.OBJECTIVE.ReachScore)
            {
                if (levelData.constraint == LevelData.CONSTRAINT.Move)
                {
                    downColor = reachScoreMoveColor;
                    spriteName = "node2";
                }
                else
                {
                    downColor = reachScoreTimeColor;
                    spriteName = "node";
                }
            }
            else if (levelData.objective == LevelData.OBJECTIVE.DropToBottom)
            {
                downColor = dropColor;
                spriteName = "node4";
            }
            else if (levelData.objective == LevelData.OBJECTIVE.DestroyGelato)
            {
                downColor = desGelColor;
                spriteName = "node3";
            }
            else if (levelData.objective == LevelData.OBJECTIVE.DestroyCube)
            {
                downColor = desCubeColor;
                spriteName = "node6";
            }
            tk2dSprite spriteNode = transform.FindChild("Anim").FindChild("Sprite").GetComponent<tk2dSprite>();
            spriteNode.SetSprite(spriteName);
        }

    }

    public override void Play(string clipName)
    {
        if (sprite != null)
        {
            // Animates only when the runtime type name is tk2dSprite or tk2dSlicedSprite.
            if (sprite.GetType().ToString() == "tk2dSprite" || sprite.GetType().ToString() == "tk2dSlicedSprite")
            {

                if (sprite.animation != null)
                {
                    if (clipName == "up")
                    {
                        sprite.animation.Play("buttoncolor_up");
                        gameObject.transform.FindChild("Anim").animation.Play("button_up");
                    }
                    else if (clipName == "down")
                    {
                        // The pressed look sets the color directly. The up clip restores it.
                        sprite.color = downColor;
                        gameObject.transform.FindChild("Anim").animation.Play("button_down");

                    }
                    else if (clipName == "disable")
                    {
                        sprite.animation.Play("buttoncolor_disable");
                    }
                }
            }
        }

    }
}
