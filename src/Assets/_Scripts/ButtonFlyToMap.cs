/*
 * A button whose disabled flag plays a scale-out clip when set and a scale-in clip when cleared,
 * instead of the base disable and up clips.
 */
using UnityEngine;

public class ButtonFlyToMap : Button
{
    public override bool disabled
    {
        get
        {
            return state == CLICK_STATE.DISABLED;
        }
        set
        {
            // Returns early when the value is unchanged, so a clip never replays.
            if ((state == CLICK_STATE.DISABLED) == value) return;

            state = value ? CLICK_STATE.DISABLED : CLICK_STATE.UP;
            if (value)
            {
                transform.FindChild("Anim").animation.Play("ScaleOUT");
            }
            else
            {
                transform.FindChild("Anim").animation.Play("ScaleIN");
            }
        }
    }
}
