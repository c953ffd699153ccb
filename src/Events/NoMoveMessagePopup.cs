/*
 * Shows a timed no-possible-move banner. Start plays the in-animation, sets the localized
 * upper-case text and starts a coroutine. The coroutine plays a sound, waits ShowTime seconds and
 * asks PopupManager to despawn the popup, and despawning plays the out sound. Init stores the
 * parameter and plays the message-in sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

    public class NoMoveMessagePopup : BasePopup
    {
        private tk2dTextMesh text1;
        public float ShowTime;
        
        private string endType;

        private void Start()
        {
            destroyAnimName = "BARtop-Out";
            node = transform.FindChild("TransformNode");
            node.animation.Play("BARtop-In");
            Localization.setLocalizeText(node, "Text", Localization.res.NoPossibleMove.ToUpper());
            
            StartCoroutine(TerminateMeSelf());
        }
        
        public override void Init(string param)
        {
            endType = param;

            AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_IN);
        }

        private IEnumerator TerminateMeSelf()
        {
            AudioManager.inst.PlayGUISfx(GUI_SFX.FINALIZE);

            // ShowTime is read only when this wait begins, which is right after Start starts the
            // coroutine.
            yield return new WaitForSeconds(ShowTime);
            PopupManager.inst.DespawnPopup(this);
        }

        public override void DespawnPopup()
        {
            base.DespawnPopup();
            AudioManager.inst.PlayGUISfx(GUI_SFX.MSG_OUT);
        }
    }
