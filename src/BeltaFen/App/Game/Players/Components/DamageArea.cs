/*
 * Applies damage to the parent's Players component when a trigger collider on layer 15 enters this
 * area, picking the amount from the collider's tag. Tags not listed still cost 20 health.
 * Colliders on other layers do nothing, and nothing is applied while Players.Indestructible is
 * set.
 */
using BeltaFen.App.Game;
using UnityEngine;
using UnityEngine.UI;
using BeltaFen.App.Game.Players.Components;

namespace BeltaFen.App.Game.Players.Components
{
    public class DamageArea : MonoBehaviour
    {
        public BeltaFen.App.Players    Players;

        private void Awake()
        {
            // The parent object must carry a Players component, or every trigger will fail on the
            // null reference.
            Players = gameObject.transform.parent.GetComponent<BeltaFen.App.Players>();
        }

        private void Update()
        {
        }

        protected void OnTriggerEnter2D(Collider2D collision)
        {
            // Checked before the layer test, so an indestructible player ignores every hit.
            if (Players.Indestructible)
                return;

            // Only layer 15 deals damage; each entry of a collider applies its amount once.
            if (collision.gameObject.layer == 15)
            {
                switch (collision.tag)
                {
                    case "Weapon Peach":
                        Players.DecreaseHealth(5);
                    break;

                    case "Weapon Bazooka":
                        Players.DecreaseHealth(15);
                    break;

                    case "Weapon Bomb":
                        Players.DecreaseHealth(30);
                    break;

                    case "Weapon Cluster":
                        Players.DecreaseHealth(40);
                    break;

                    case "Weapon Cluster Bullet":
                        Players.DecreaseHealth(15);
                    break;

                    case "Weapon Cyber PingPong":
                        Players.DecreaseHealth(40);
                    break;

                    case "Weapon Tramp Bazooka":
                        Players.DecreaseHealth(20);
                    break;

                    case "Weapon Tramp Bomb":
                        Players.DecreaseHealth(40);
                    break;
                    
                    case "Weapon Tramp Cluster":
                        Players.DecreaseHealth(50);
                    break;

                    case "Weapon Tramp Cluster Bullet":
                        Players.DecreaseHealth(20);
                    break;

                    // Any other tag on layer 15 falls back to 20, so an unlisted weapon tag still
                    // deals damage.
                    default:
                        Players.DecreaseHealth(20);
                    break;
                }
            }
        }
    }
}
