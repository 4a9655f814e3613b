/*
 * Relays trigger contacts from the rocket's collider to the S400 set in the S400 field, which
 * detonates the rocket if it is active. The field must be assigned, or a contact throws.
 */
using UnityEngine;

namespace BeltaFen.App.Game.Props
{
    public class S400Rocket : MonoBehaviour
    {
        //---------------------------------------------------------------------
        // Public
        //---------------------------------------------------------------------
        // --------------------------------------------------------------------
        public S400             S400;
        //---------------------------------------------------------------------
        // Methods
        //---------------------------------------------------------------------
        // --------------------------------------------------------------------
        private void OnTriggerEnter2D(Collider2D collision)
        {
            this.S400.OnTriggerEnter2DExternal(collision);
        }
    }
}
