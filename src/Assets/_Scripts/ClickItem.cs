/*
 * The base for touchable sprites. A per-frame ProcessInputInt call moves the item between UP, DOWN
 * and DISABLED using the pressed, hold and released flags and a pointer ray. It returns 0 for no
 * event, 2 when a press starts and 1 when a click completes. Subclasses react through the
 * OnStateDown, OnStateUp, OnStateHold and OnClicked hooks.
 */
using UnityEngine;

public class ClickItem : AnimatedSprite
{
    protected CLICK_STATE state;

    public bool holdTouch = false;
    public bool touch = false;

    protected bool _isIntersectRay = false;

    #region implemented abstract members of AnimatedSprite
    public override void Init()
    {
        // Init runs only on the first call; Reset follows base initialisation.
        if (!initialized)
        {
            base.Init();
            Reset();
        }
    }

    public virtual void Reset()
    {
        // Reset replays the disable visual for disabled items.
        if(state == CLICK_STATE.DISABLED)
        {
            Play("disable");
        }
        holdTouch = false;

        _isIntersectRay = false;
    }

    public virtual bool disabled
    {
        get
        {
            return state == CLICK_STATE.DISABLED;
        }
        set
        {
            state = value ? CLICK_STATE.DISABLED : CLICK_STATE.UP;
        }
    }
    #endregion

    public bool IntersectRay(Ray ray)
    {
        // Tests the pointer ray against the sprite collider's bounding box.
        return sprite.collider.bounds.IntersectRay(ray);
    }

    #region event handlers
    protected virtual void OnStateUp()
    {
    }

    protected virtual void OnStateDown()
    {
    }

    protected virtual void OnClicked()
    {
    }

    protected virtual void OnStateHold() { }

    #endregion

    public virtual bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        return ProcessInputInt(pressed, hold, released, ray) == 1;
    }

    /// <summary>
    /// Trace: press over the item goes DOWN and returns 2. Holding over it calls OnStateHold and
    /// returns 0. Releasing over it clicks and returns 1. Sliding off while down goes UP with
    /// holdTouch set, so sliding back on while still holding presses again without a new press.
    /// </summary>
    public int ProcessInputInt(bool pressed, bool hold, bool released, Ray ray)
    {
        if (sprite != null)
        {
            ClickItem obj = this;
            Bounds b = sprite.collider.bounds;
            
            // The assignment also caches the hit for isIntersectRay.
            if (obj._isIntersectRay = b.IntersectRay(ray))
            {
                // DISABLED is not DOWN, so this path can still press. Button's ProcessInput blocks
                // input while disabled.
                if (state != CLICK_STATE.DOWN)
                {
                    if (pressed || holdTouch)
                    {
                        touch = true;
                        state = CLICK_STATE.DOWN;
                        OnStateDown();

                        return 2;
                    }
                }
                else
                {
                    if (released)
                    {
                        holdTouch = false;
                        touch = false;
                        state = CLICK_STATE.UP;
                        AudioManager.inst.PlayGUISfx(GUI_SFX.BUTTON_UP);
                        OnClicked();
                        OnStateUp();

                        return 1;
                    }
                    else
                    {
                        OnStateHold();
                    }
                }
            }
            else
            {
                if (state == CLICK_STATE.DOWN)
                {
                    holdTouch = true;
                    state = CLICK_STATE.UP;
                    OnStateUp();
                }
                else if (released)
                {
                    touch = false;
                    holdTouch = false;
                }
            }
        }
        // Returns 0 when the hit does not start a press or finish a click, and when there is no
        // sprite.
        return 0;
    }

    public bool isClickHold
    {
        get
        {
            return state == CLICK_STATE.DOWN;
        }
    }

    public bool isIntersectRay
    {
        get
        {
            return _isIntersectRay;
        }
    }

}
