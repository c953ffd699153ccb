using UnityEngine;

public class AnimatedSpriteController : MonoBehaviour
{
    public void Play()
    {
        GetComponent<tk2dAnimatedSprite>().Play();
    }

    public void Stop()
    {
        GetComponent<tk2dAnimatedSprite>().Stop();
    }
}
