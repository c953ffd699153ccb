/*
 * Plays the plane's rotor and idle clips by name on every Animation component found on this object
 * and its children in Start. Each method plays its clip only on components that have that clip,
 * leaving the rest alone, and the idle clip loops until StopFloatingMovement sets it to play once.
 */
using UnityEngine;

public class PlaneController : MonoBehaviour
{

    private Animation[] anims;

    void Start()
    {
        // Active objects only, and the array is not refreshed after Start.
        anims = transform.GetComponentsInChildren<Animation>();
    }

    void StartRotor()
    {
        foreach (Animation anim in anims)
        {
            AnimationState state = anim["PlaneRotorStart"];
            if (state != null)
            {
                anim.Play("PlaneRotorStart");
            }
        }
    }

    void SpinRotor()
    {
        foreach (Animation anim in anims)
        {
            AnimationState state = anim["PlaneRotorSpin"];
            if (state != null)
            {
                anim.Play("PlaneRotorSpin");
            }
        }
    }

    void StopRotor()
    {
        foreach (Animation anim in anims)
        {
            AnimationState state = anim["PlaneRotorStop"];
            if (state != null)
            {
                anim.Play("PlaneRotorStop");
            }
        }
    }

    void StartFloatingMovement()
    {
        foreach (Animation anim in anims)
        {
            AnimationState state = anim["Plane_Idle"];
            if (state != null)
            {
                anim["Plane_Idle"].wrapMode = WrapMode.Loop;
                anim.Play("Plane_Idle");
            }
        }
    }

    void StopFloatingMovement()
    {
        foreach (Animation anim in anims)
        {
            AnimationState state = anim["Plane_Idle"];
            if (state != null)
            {
                // Only the wrap mode changes, so the idle clip runs to its end instead of being
                // cut off.
                anim["Plane_Idle"].wrapMode = WrapMode.Once;
            }
        }
    }
}
