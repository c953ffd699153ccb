/*
 * A ClickItem with visuals. Setting disabled plays the disable or up clip, input is ignored while
 * disabled, and pressing and releasing play the down and up clips. SetText writes into the tk2d
 * text mesh, or goes through Localization for non-numeric strings in Korean.
 */
using UnityEngine;

public class Button : ClickItem
{

    #region implemented abstract members of ClickItem


    public override bool disabled
    {
        get
        {
            return state == CLICK_STATE.DISABLED;
        }
        set
        {
            state = value ? CLICK_STATE.DISABLED : CLICK_STATE.UP;
            Play(value ? "disable" : "up");
        }
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (disabled) return false;
        return base.ProcessInput(pressed, hold, released, ray);
    }

    protected override void OnStateUp()
    {
        Play("up");
    }

    protected override void OnStateDown()
    {
        Play("down");
    }

    #endregion

    public void SetText(string text)
    {
        // An empty string leaves the current text unchanged.
        if (text.Equals(string.Empty)) return;
        double num;
        // Numeric text such as " 250 " parses, so it stays in the tk2d mesh even in Korean.
        bool isNum = double.TryParse(text.Trim(), out num);
        // Korean text is localized only when the language is Korean and the string is not a number
        if (Localization.code == "ko" && !isNum)
        {
            Localization.setLocalizeText(transform.FindChild("Anim"), "Text", text);
        }
        else
        {
            tk2dTextMesh textMesh = transform.FindChild("Anim").FindChild("Text").GetComponent<tk2dTextMesh>();
            textMesh.renderer.enabled = true;
            if (textMesh != null)
            {
                textMesh.text = text;
                textMesh.Commit();
            }

            // Hides the Korean TextMesh and its shadow when present, so only the tk2d text shows.
            Transform objectKR = transform.FindChild("Anim").FindChild("Text_kr");

            if (objectKR != null)
            {
                TextMesh textMeshKR = objectKR.GetComponent<TextMesh>();
                TextMesh textMeshKRShadow = objectKR.FindChild("shadow").GetComponent<TextMesh>();
                textMeshKRShadow.renderer.enabled = textMeshKR.renderer.enabled = false;
            }
        }
    }
}
