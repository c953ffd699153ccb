/*
 * Turns press and hold into a drag offset. OnStateDown records the start from the first touch on
 * device or from the mouse in the editor. OnStateHold measures the offset, and once its squared
 * length passes the threshold, isDragging latches and diff is published. OnStateUp ends the drag.
 * Reset clears only drag data; FullReset also runs ClickItem's Reset.
 */
using UnityEngine;

public class DragItem : ClickItem
{

    public bool isDragging = false;
    Vector2 startPos = Vector2.zero;

    Vector2 _diff = Vector2.zero;
    public Vector2 diff = Vector2.zero;

    /// <summary>
    /// An 18-pixel radius, squared to 324. An offset of (10,14) gives 296 and does not drag;
    /// (10,15) gives 325 and does.
    /// </summary>
    static float START_DRAG_THRESHOLD_SQR = 18 * 18;

    #region implemented abstract members of AnimatedSprite

    public override void Init()
    {
        base.Init();
        isDragging = false;
    }

    #endregion

    #region implemented abstract members of ClickItem

    protected override void OnStateDown() 
    {
        if (!Application.isEditor)
        {
            if (Input.touches.Length > 0)
            {
                startPos.x = Input.touches[0].position.x;
                startPos.y = Input.touches[0].position.y;
            }
        }
        else
        {
            startPos.x = Input.mousePosition.x;
            startPos.y = Input.mousePosition.y;
        }
        // This is DragItem's Reset, which zeroes diff and stops dragging but leaves the touch
        // state alone.
        Reset();
    }

    protected override void OnStateHold() 
    {
        Vector2 v;
        if (!Application.isEditor)
        {
            if (Input.touches.Length > 0)
            {
                v.x = Input.touches[0].position.x;
                v.y = Input.touches[0].position.y;
            }
            else
            {
                // With no touches the offset is zero.
                v = startPos;
            }
        }
        else
        {
            v.x = Input.mousePosition.x;
            v.y = Input.mousePosition.y;
        }

        _diff = v - startPos;

        if (!isDragging && _diff.sqrMagnitude > START_DRAG_THRESHOLD_SQR)
        {
            isDragging = true;
        }

        if (isDragging)
        {
            // diff changes only while dragging, so it stays zero until the threshold is crossed.
            diff = _diff;
        }
    }

    protected override void OnStateUp() 
    {
        isDragging = false;
    }

    #endregion

    /// <summary>
    /// Rebases the start at the current pointer and zeroes diff, but keeps the dragging flag so a
    /// continuing drag measures from here.
    /// </summary>
    public void ResetDragDiff()
    {
        bool b = isDragging;
        OnStateDown();
        isDragging = b;
    }

    public override void Reset()
    {
        _diff = diff = Vector2.zero;
        isDragging = false;
    }

    public void FullReset()
    {
        Reset();
        base.Reset();
    }
}
