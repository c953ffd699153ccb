/*
 * Each frame, also in the editor, raises the attached tk2dSprite's alpha by 0.0001 and sets it,
 * then lowers it back and sets it again.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ForceColorAnimationUpdating : MonoBehaviour {

    protected tk2dSprite sprite;

    void Start()
    {
        sprite = GetComponent<tk2dSprite>();
    }

    public Color color
    {
        get
        {
            return sprite.color;
        }
        set
        {
            sprite.color = value;
        }
    }

    void Update()
    {
        // Stays null if Start found no tk2dSprite on this object.
        if (sprite != null)
        {
            Color col = sprite.color;
            col.a += 0.0001f;
            color = col;
            col.a -= 0.0001f;
            color = col;
        }
    }
}
