/*
 * A supply crate that lands and then, on OpenBox, rolls one weighted prize and shows its icon.
 * Awake caches named children. OnEnable hides every item icon, the pickup effect and the ground
 * effect, and re-arms the Trigger child, so a pooled crate starts closed. Contact with layer 8
 * plays the landing animation and effect. OpenBox, called by ParachuteTrigger, draws from the five
 * chance weights; it grants weapons to Team1Equipment, green cards to the GUI or a cure to the
 * player, then refreshes the weapon counts.
 */
using System;
using TMPro;
using UnityEngine;

namespace BeltaFen.App.Game.Props
{
    public class Parachute : MonoBehaviour
    {
        /// <summary>
        /// The five chances are relative weights, not percentages that must add up to 100, because
        /// OpenBox draws against their total.
        /// </summary>
        [Range(0, 100)]
        public int ChanceToGetBazooka;
        [Range(0, 100)]
        public int ChanceToGetBomb;
        [Range(0, 100)]
        public int ChanceToGetCluster;
        [Range(0, 100)]
        public int ChanceToGetGreenCard;
        [Range(0, 100)]
        public int ChanceToGetHealth;

        /// <summary>
        /// x is the inclusive minimum and y the exclusive maximum of an integer roll, so (1, 4)
        /// grants 1 to 3.
        /// </summary>
        public Vector2 BazookaMinMax = new Vector2( 1, 4);
        public Vector2 BombMinMax = new Vector2(1, 4);
        public Vector2 ClusterMinMax = new Vector2(1, 4);
        /// <summary>
        /// When min equals max, Unity's int Random.Range returns the minimum, so this setting
        /// always grants one card.
        /// </summary>
        public Vector2 GreenCardMinMax = new Vector2(1, 1);

        protected Animator Animator;

        protected GameObject TouchGroundEffect;

        protected GameObject ItemBazooka;
        protected TextMeshPro ItemBazookaNo;

        protected GameObject ItemBomb;
        protected TextMeshPro ItemBombNo;

        protected GameObject ItemCluster;
        protected TextMeshPro ItemClusterNo;

        protected GameObject ItemGreenCard;
        protected TextMeshPro ItemGreenCardNo;

        protected GameObject ItemHealth;

        protected GameObject PickupEffect;
        protected GameObject Trigger;


        protected MeshRenderer MeshRenderer;


        private void Awake()
        {
            Animator = GetComponent<Animator>();

            TouchGroundEffect = gameObject.transform.Find("TouchGround").gameObject;
            Trigger = gameObject.transform.Find("Trigger").gameObject;
            PickupEffect = gameObject.transform.Find("PickupEffect").gameObject;

            MeshRenderer = GetComponent<MeshRenderer>();

            ItemBazooka = gameObject.transform.Find("Items").Find("Bazooka").gameObject;
            ItemBazookaNo = ItemBazooka.transform.Find("No").GetComponent<TextMeshPro>();

            ItemBomb = gameObject.transform.Find("Items").Find("Bomb").gameObject;
            ItemBombNo = ItemBomb.transform.Find("No").GetComponent<TextMeshPro>();

            ItemCluster = gameObject.transform.Find("Items").Find("ClusterBomb").gameObject;
            ItemClusterNo = ItemCluster.transform.Find("No").GetComponent<TextMeshPro>();

            ItemGreenCard = gameObject.transform.Find("Items").Find("GreenCard").gameObject;
            ItemGreenCardNo = ItemGreenCard.transform.Find("No").GetComponent<TextMeshPro>();

            ItemHealth = gameObject.transform.Find("Items").Find("Health").gameObject;

        }

        protected void OnEnable()
        {
            TouchGroundEffect.active = false;

            ItemBazooka.active = false;
            ItemBomb.active = false;
            ItemCluster.active = false;
            ItemGreenCard.active = false;
            ItemHealth.active = false;

            PickupEffect.active = false;
            Trigger.active = true;
            MeshRenderer.enabled = true;

        }
        private void Update()
        {

        }

        protected void OnTriggerEnter2D(Collider2D collision)
        {

            switch (collision.gameObject.layer)
            {
                case 8:
                        Animator.SetTrigger("OnGround");
                        TouchGroundEffect.active = true;

                    break;
                case 10:
                    break;
            }

        }

        public void OpenBox(PlayerItemStruct HitPlayer)
        {
            PickupEffect.active = true;
            MeshRenderer.enabled = false;

            // The branches below use cumulative ranges. For example, weights of 20 each give
            // Bazooka 1-20, Bomb 21-40, Cluster 41-60, GreenCard 61-80 and Health 81-100, so a
            // draw of 35 lands on Bomb.
            int total = ChanceToGetBazooka + ChanceToGetBomb + ChanceToGetCluster + ChanceToGetHealth + ChanceToGetGreenCard;
            // Int Random.Range excludes its maximum, so this yields 1 to total. If every weight is
            // 0 it returns 1, no branch matches, and only the menu refresh runs.
            int random = UnityEngine.Random.Range(1, total + 1);

            int amount = 0;
            if (random > 0 && random <= ChanceToGetBazooka)
            {
                ItemBazooka.active = true;

                amount = UnityEngine.Random.Range((int)BazookaMinMax.x, (int) BazookaMinMax.y );
                ItemBazookaNo.text = "x " + amount;

                // Weapons are added to the shared Team1Equipment; HitPlayer is used only by the
                // health branch.
                PlayersTurnBasedController.Team1Equipment.AddWithoutEvent(WeaponDefine.BAZOOKA, amount, true, true);
            }
            else if (random > ChanceToGetBazooka && random <= ChanceToGetBazooka + ChanceToGetBomb)
            {
                ItemBomb.active = true;

                amount = UnityEngine.Random.Range((int)BombMinMax.x, (int)BombMinMax.y);
                ItemBombNo.text = "x " + amount;

                PlayersTurnBasedController.Team1Equipment.AddWithoutEvent(WeaponDefine.BOMB, amount, true, true);
            }
            else if (random > ChanceToGetBazooka + ChanceToGetBomb && random <= ChanceToGetBazooka + ChanceToGetBomb + ChanceToGetCluster)
            {
                ItemCluster.active = true;

                amount = UnityEngine.Random.Range((int)ClusterMinMax.x, (int)ClusterMinMax.y);
                ItemClusterNo.text = "x " + amount;

                PlayersTurnBasedController.Team1Equipment.AddWithoutEvent(WeaponDefine.CLUSTERBOMB, amount, true, true);
            }
            else if (random > ChanceToGetBazooka + ChanceToGetBomb + ChanceToGetCluster && random <= ChanceToGetBazooka + ChanceToGetBomb + ChanceToGetCluster + ChanceToGetGreenCard)
            {
                ItemGreenCard.active = true;

                amount = UnityEngine.Random.Range((int)GreenCardMinMax.x, (int)GreenCardMinMax.y);
                ItemGreenCardNo.text = "x " + amount;

                BeltaFen.GUI.Game.Instance.GreenCardIncrease(amount);
            }
            else if (random > ChanceToGetBazooka + ChanceToGetBomb + ChanceToGetCluster + ChanceToGetGreenCard && random <= ChanceToGetBazooka + ChanceToGetBomb + ChanceToGetCluster + ChanceToGetGreenCard + ChanceToGetHealth)
            {
                ItemHealth.active = true;
                // The health prize shows its icon, sets no count label, and sends CURE to the
                // player who opened the box.
                HitPlayer.Components.Human.SendCMD(Human.HumanCommands.CURE);

            }

            // This runs for every outcome, so the menu counts reflect any weapons just added.
            BeltaFen.GUI.Game.MainMenu.UpdateWeaponNumbers();

        }

    }
}
