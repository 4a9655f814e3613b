/*
 * Fires the animator's "Active" trigger every time the indicator is enabled. The animator is
 * cached in Awake, which Unity runs before the first OnEnable, so the reference is ready on the
 * first enable.
 */
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.Tween;

namespace BeltaFen.GUI
{
    public class ActivePlayerIndicator : MonoBehaviour
    {
        //---------------------------------------------------------------------
        // Protected
        //---------------------------------------------------------------------
        protected      Animator     Animator;
        //---------------------------------------------------------------------
        // Methods
        //---------------------------------------------------------------------
        private void Awake()
        {
            this.Animator   =   this.GetComponent<Animator>();
        }
        // --------------------------------------------------------------------
        void OnEnable ()
        {
            this.Animator.SetTrigger("Active");
        }
        // -------------------------------------------------------
    }
}
