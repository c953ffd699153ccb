using UnityEngine;

public class SwitchSpriteInAnimationSystem : MonoBehaviour {

    //Switches the sprite of a game object on command
    void SwitchSprite(string sprite)
    {
        tk2dAnimatedSprite anim = gameObject.GetComponent<tk2dAnimatedSprite>();
        // The argument is a clip name on the tk2dAnimatedSprite, not a sprite id.
        anim.Play(sprite);
    }

    void CreateFruitSlice(int type)
    {
        SFXManager.inst.PlayFruitFX(type, gameObject.transform.position.x, gameObject.transform.position.y, true, true, false, -2f);
    }

    //Get/set variables for setting rotation direction and speed
    private int rotationVelo = 0;

    /// <summary>
    /// Degrees per second about the local z axis. The sign sets the direction, and 0 stops
    /// rotation.
    /// </summary>
    void setRotationSpeed(int input)
    {
        rotationVelo = input;
    }

    void Update ()
    {
       //if velocity isnt set to zero
       if(rotationVelo != 0)
       {
            //Rotate the object by the given velocity each frame
            transform.Rotate(Vector3.forward * rotationVelo * Time.deltaTime, Space.Self);
        }
    }//End of Update Method
}
