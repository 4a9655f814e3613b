/*
 * A child collider that opens its parent Parachute when a layer-10 object touches it. It greets
 * the player found from that object's parent, calls OpenBox, then deactivates itself.
 */
using System;
using UnityEngine;

namespace BeltaFen.App.Game.Props
{
    public class ParachuteTrigger : MonoBehaviour
    {
        protected Parachute Parachute; 


        private void Awake()
        {
            Parachute = gameObject.transform.parent.GetComponent<Parachute>();
        }

        protected void OnTriggerEnter2D(Collider2D collision)
        {
            int layer = collision.gameObject.layer;
            switch ( layer )
            {
                case 10:

                    PlayerItemStruct p = null;
                    // Any exception in this block, such as a failed player lookup, is swallowed
                    // before the deactivation, so the trigger stays live for later contacts.
                    try
                    {
                        p = PlayersTurnBasedController.Find(collision.gameObject.transform.parent.gameObject);
                        p.Components.Human.Say("Thank you", 1.8f); 
                        Parachute.OpenBox(p);

                        gameObject.active = false;
                    }
                    catch (Exception)
                    {
                    }


                    break;
            }

        }
    }
}
