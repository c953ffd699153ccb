/*
 * A slide toggle whose knob (this object's sprite) rests at local x = -42 for off or +42 for on,
 * and which writes its state to GameSetting under the key passed to AddVar. ProcessInput takes
 * press, hold and release flags plus a pointer ray, and tells a tap from a drag. A tap on the knob
 * or on the background toggles through OnClicked. A drag moves the knob through OnStateHold and is
 * settled by which side it ends on in OnStateUp. After a change, finishedChanging is cleared and
 * Update slides the knob to the matching end; new presses are ignored until that slide ends.
 */
using UnityEngine;

public class Switch : Button
{
    /// <summary>
    /// Logical on/off value; during a drag or a slide it can differ from where the knob currently
    /// sits.
    /// </summary>
    protected SWITCH_STATE switchState;
    tk2dSprite spriteBG;
    /// <summary>
    /// Set when a press lands on the background while the knob is not pressed; a release still over
    /// the background then toggles.
    /// </summary>
    private bool bgTouch;
    /// <summary>
    /// Pointer x minus the knob's world x at press time, so while dragging the grab point stays
    /// under the pointer instead of the knob centre jumping to it.
    /// </summary>
    float offsetX;
    /// <summary>
    /// Horizontal scale of the grandparent, captured in Init; OnStateHold divides pointer distances
    /// by it, relative to Main.APP_SCALE, to get local units.
    /// </summary>
    float scale;
    string kind;

    /// <summary>
    /// False from a knob press until the knob is dragged within 35 units of centre or the pointer
    /// leaves the knob; on release, false means a tap (toggle) and true means a drag (settle by
    /// side).
    /// </summary>
    bool outYet = true;
    /// <summary>
    /// True when no slide is pending; it is cleared by each state change and set again by Update
    /// once the knob reaches its end.
    /// </summary>
    bool finishedChanging = true;

    /// <summary>
    /// Local units per second, so a full 84-unit travel from -42 to +42 takes 0.28 s.
    /// </summary>
    float moveSpeed = 300;

    /// <summary>
    /// Sets switchState to ON without moving the knob, so if Init runs after AddVar a stored OFF
    /// value becomes ON while the knob stays at -42.
    /// </summary>
    public override void Init()
    {
        sprite = transform.GetComponent<tk2dSprite>();
        spriteBG = transform.FindChild("SlideTap").GetComponent<tk2dSprite>();
        scale = transform.parent.parent.localScale.x;
        initialized = true;
        switchState = SWITCH_STATE.ON;
    }

    /// <summary>
    /// Binds the setting key and snaps the knob to the matching end without animation and without
    /// writing to GameSetting.
    /// </summary>
    public void AddVar(string kind, bool val)
    {
        this.kind = kind;
        if (val)
        {
            switchState = SWITCH_STATE.ON;
            transform.localPosition = new Vector3(42, 0, -1);
        }
        else
        {
            switchState = SWITCH_STATE.OFF;
            transform.localPosition = new Vector3(-42, 0, -1);
        }
    }
    
    /// <summary>
    /// Enabling returns the button to UP and plays the idle animation for the current logical side.
    /// </summary>
    public override bool disabled
    {
        get
        {
            return state == CLICK_STATE.DISABLED;
        }
        set
        {
            state = value ? CLICK_STATE.DISABLED : CLICK_STATE.UP;
            Play(value ? "disable" : (switchState == SWITCH_STATE.ON ? "on up" : "off up"));
        }
    }
    
    /// <summary>
    /// Settles a drag by side: x above 0 is on, 0 or less is off, and the result is written to
    /// GameSetting even when unchanged.
    /// </summary>
    protected override void OnStateUp()
    {
        if (transform.localPosition.x > 0)
        {
            switchState = SWITCH_STATE.ON;
        }
        else
        {
            switchState = SWITCH_STATE.OFF;
        }
        GameSetting.SetSwitch(kind, switchState == SWITCH_STATE.ON);
    }

    protected override void OnStateDown()
    {
    }

    protected override void OnStateHold()
    {
        float x = Input.mousePosition.x - offsetX - transform.parent.position.x;

        // Converts to local units and clamps to the travel range; for example, with scale 2 and
        // APP_SCALE 1 a raw value of 100 becomes 50 and is then clamped to 42.
        x /= (scale / Main.APP_SCALE);
        if (x > 0)
        {
            if (x > 42)
            {
                x = 42;
            }
        }
        else
        {
            if (x < -42)
            {
                x = -42;
            }
        }
        // The knob starts at ±42, so moving it 7 units toward centre turns the gesture into a
        // drag.
        if (Mathf.Abs(x) < 35)
        {
            outYet = true;
        }

        transform.localPosition = new Vector3(x, 0, -1);
    }

    protected override void OnClicked()
    {
        // Toggles from the logical state, not from the knob position; the caller then clears
        // finishedChanging so Update slides the knob.
        switchState = switchState == SWITCH_STATE.ON ? SWITCH_STATE.OFF : SWITCH_STATE.ON;

        GameSetting.SetSwitch(kind, switchState == SWITCH_STATE.ON);
    }

    /// <summary>
    /// Used by IsOn; writes the setting and starts the slide, which Update only performs while the
    /// button is UP.
    /// </summary>
    void On()
    {
        switchState = SWITCH_STATE.ON;
        GameSetting.SetSwitch(kind, true);
        finishedChanging = false;
    }

    void Off()
    {
        switchState = SWITCH_STATE.OFF;
        GameSetting.SetSwitch(kind, false);
        finishedChanging = false;
    }

    public bool IsOn
    {
        get
        {
            return switchState == SWITCH_STATE.ON;
        }
        set
        {
            if (value)
            {
                On();
            }
            else
            {
                Off();
            }
        }
    }

    public override void Update()
    {
        // Each frame moves the knob by moveSpeed * deltaTime toward the end for switchState;
        // finishedChanging is set on the first frame that finds it at or past that end.
        if (state == CLICK_STATE.UP && !finishedChanging)
        {
            if (switchState == SWITCH_STATE.ON)
            {
                if (transform.localPosition.x < 42)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x + moveSpeed * Time.deltaTime, 0, -1);
                }
                else
                {
                    finishedChanging = true;
                }
            }
            else
            {
                if (transform.localPosition.x > -42)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x - moveSpeed * Time.deltaTime, 0, -1);
                }
                else
                {
                    finishedChanging = true;
                }
            }
        }
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (sprite != null)
        {
            _isIntersectRay = sprite.collider.bounds.IntersectRay(ray);

            if (_isIntersectRay)
            {
                if (state != CLICK_STATE.DOWN)
                {
                    if (pressed || holdTouch)
                    {
                        // A press during a slide is ignored, so the knob cannot be grabbed
                        // mid-animation.
                        if (finishedChanging)
                        {
                            state = CLICK_STATE.DOWN;
                            OnStateDown();
                            outYet = false;

                            offsetX = Input.mousePosition.x - transform.position.x;
                        }
                    }
                }
                else
                {
                    // On release the button always returns to UP and true is returned, but the tap
                    // or drag is only acted on when no slide is pending.
                    if (released)
                    {
                        holdTouch = false;
                        state = CLICK_STATE.UP;
                        if (finishedChanging)
                        {
                            if (outYet)
                            {
                                OnStateUp();
                            }
                            else
                            {
                                OnClicked();    
                            }
                            finishedChanging = false;
                        }
                        return true;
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
                    // Leaving the knob while pressed always counts as a drag, so the release below
                    // settles by side.
                    outYet = true;
                    if (released)
                    {
                        holdTouch = false;
                        state = CLICK_STATE.UP;
                        if (outYet)
                        {
                            OnStateUp();
                        }
                        else
                        {
                            OnClicked();    
                        }
                        finishedChanging = false;
                        return true;
                    }
                    else
                    {
                        OnStateHold();
                    }
                }
                else
                {
                    if (released)
                    {
                        holdTouch = false;
                        outYet = false;

                        // A background tap toggles only when the press and the release both land
                        // on the background and no slide is pending.
                        if (spriteBG != null && bgTouch)
                        {
                            _isIntersectRay = spriteBG.collider.bounds.IntersectRay(ray);

                            if (_isIntersectRay)
                            {
                                if (finishedChanging)
                                {
                                    finishedChanging = false;
                                    OnClicked();
                                }
                            }
                        }

                        bgTouch = false;
                    }
                    else if (pressed && spriteBG != null)
                    {
                        _isIntersectRay = spriteBG.collider.bounds.IntersectRay(ray);

                        if (_isIntersectRay)
                        {
                            bgTouch = true;
                        }
                    }
                }
            }
        }
        // False for every case except a release that ends a knob press.
        return false;
    }
}
