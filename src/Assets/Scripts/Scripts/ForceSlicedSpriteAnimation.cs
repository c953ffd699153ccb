/*
 * Each frame, widens the attached tk2dSlicedSprite by 0.0001 and narrows it back, then nudges its
 * alpha the same way, so size and color are each set twice.
 */
using UnityEngine;

public class ForceSlicedSpriteAnimation : MonoBehaviour {

    private tk2dSlicedSprite slice;

    private bool forceUpdate;

    void Start()
    {
        slice = GetComponent<tk2dSlicedSprite>();
        forceUpdate = false;
    }

    public Color color
    {
        get
        {
            return slice.color;
        }
        set
        {
            slice.color = value;
        }
    }

    void Update () {
        // The second line reads the widened width, so it restores the original.
        slice.dimensions = new Vector2(slice.dimensions.x + 0.0001f, slice.dimensions.y);
        slice.dimensions = new Vector2(slice.dimensions.x - 0.0001f, slice.dimensions.y);

        Color col = slice.color;
        col.a += 0.0001f;
        color = col;
        col.a -= 0.0001f;
        color = col;
    }

    void StartUpdateColor()
    {
    }

    void StopUpdateColor()
    {
    }
}
