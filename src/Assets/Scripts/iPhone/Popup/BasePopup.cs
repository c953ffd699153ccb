/*
 * Runs the staged reveal that popups share. Once toShow is set, Update scales in one entry of
 * showList, then one entry of btnList, per delay step, and removes each entry from its list on the
 * next frame. DespawnPopup starts the slide-out animations and flags toDestroy. IsFinishedDestroy
 * reports when the node's exit animation has ended, while ForceDespawnPopup destroys the object
 * without animation.
 */
using System;
using System.Collections.Generic;
using GameScene.Utils;
using UnityEngine;
//---------------------------------------
// Base popup class
// define method for every pop up and define sequence to show popup and buttons inside
// also define every methods on ProcessInput function
//---------------------------------------
public class BasePopup : MonoBehaviour
{
    protected Transform node = null;
    protected Transform friendNode = null;
    public bool toDestroy = false;
    public bool toShow = false;
    protected Action<String> callback = null;
    /// <summary>
    /// Countdown in seconds to the next reveal step. The first step comes 0.3 s after the popup
    /// appears; later steps are 0.1 s apart for buttons and 0.3 s apart for showList entries.
    /// </summary>
    float delayShowButton = 0.3f;
    float delayGapBtn = 0.1f;
    float delayGapShow = 0.3f;
    /// <summary>
    /// Buttons still to be revealed; Update removes each one after its reveal, so the list is empty
    /// once the reveal ends.
    /// </summary>
    protected List<Button> btnList = new List<Button>();
    protected List<Transform> showList = new List<Transform>();
    protected List<Transform> showRemoveList = new List<Transform>();
    protected List<Button> btnRemoveList = new List<Button>();
    protected String destroyAnimName = "Slide-TopOUT";

    public virtual void Init(String param)
    {
        AudioManager.inst.PlayGUISfx(GUI_SFX.POPUP);                
    }

    public void AddCallback(Action<String> cb)
    {
        callback = cb;
    }

    public virtual void Start()
    {

    }

    public virtual bool IsFinishedDestroy()
    {
        // True only once DespawnPopup has run and the node's exit animation is no longer playing;
        // node must be set by then.
        return toDestroy && !node.animation.IsPlaying(destroyAnimName);
    }

    public virtual void Update()
    {
        // Removal waits for the next frame because each item is marked inside a foreach that
        // returns at once, and a list cannot change while it is enumerated. At most one item is
        // pending, hence the count of one.
        if (btnRemoveList.Count == 1)
        {
            foreach (Button b in btnRemoveList)
            {
                btnList.Remove(b);
            }
            btnRemoveList.Clear();
        }

        if (showRemoveList.Count == 1)
        {
            foreach (Transform t in showRemoveList)
            {
                showList.Remove(t);
            }
            showRemoveList.Clear();
        }

        if (delayShowButton <= 0)
        {
            if (toShow)
            {
                // Only the first remaining entry is handled per step. A parent named like "Star2"
                // plays the second star sound, a particle burst slightly in front of it, and
                // WinStarEffect2.
                foreach (Transform t in showList)
                {
                    if (t.parent.name.Contains("Star"))
                    {

                        string starName = t.parent.name.Replace("Star", string.Empty);
                        if (starName.Equals("1"))
                        {
                            AudioManager.inst.PlayGUISfx(GUI_SFX.STAR1);
                        }
                        else if (starName.Equals("2"))
                        {
                            AudioManager.inst.PlayGUISfx(GUI_SFX.STAR2);
                        }
                        else if (starName.Equals("3"))
                        {
                            AudioManager.inst.PlayGUISfx(GUI_SFX.STAR3);
                        }

                        SFXManager.inst.PlayParticleFX(PARTICLE_FX_TYPE.STAR_BURST, t.position.x, t.position.y, t.position.z - 0.1f);
                    }
                    t.animation.Play("ScaleIN");
                    string star = t.parent.name.Replace("Star", String.Empty);
                    if(star.Equals("1"))
                    {
                         t.animation.Play("WinStarEffect");
                    }  
                    if (star.Equals("2"))
                    {
                        t.animation.Play("WinStarEffect2");
                    }  
                    if (star.Equals("3"))
                    {
                        t.animation.Play("WinStarEffect3");
                    }                  
                    showRemoveList.Add(t);
                    delayShowButton = delayGapShow;
                    return;
                }

                // Buttons start only after showList is empty, one per 0.1 s step, so three buttons
                // finish 0.2 s after the first.
                foreach (Button btn in btnList)
                {
                    btn.transform.FindChild("Anim").animation.Play("ScaleIN");
                    btnRemoveList.Add(btn);
                    delayShowButton = delayGapBtn;
                    return;
                }

                // With both lists empty, the reveal ends.
                toShow = false;
                delayShowButton = 0;
            }

        }
        else
        {
            delayShowButton -= Time.deltaTime;
        }
    }

    public void SpawnPopup()
    {

    }
    
    public virtual bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        return true;
    }

    public virtual void DespawnPopup()
    {
        if (node != null)
        {
            node.animation.Play(destroyAnimName);
        }

        if (friendNode != null)
        {
            friendNode.animation.Play("Slide-BottomOUT");
        }

        // Only flags the popup; unlike ForceDespawnPopup, nothing here destroys it.
        toDestroy = true;
    }

    public virtual void ForceDespawnPopup()
    {
        Destroy(this.gameObject);
    }

    public virtual void SetAllText()
    {

    }

    public virtual void ReStartPopup()
    {

    }
}
