/*
 * A pooled catapult that takes one passenger at a time and throws it with a random force. Entering
 * its trigger starts a tweened boarding sequence that drives the Animator. A Spine "Drop" event
 * then releases the passenger, applies force and torque, and lowers an energy bar by one of MaxUse
 * uses. At zero it triggers the Destroy animation and refuses new passengers; DestroyEvent and
 * ReleaseToPoolEvent handle teardown and return to the pool, and OnEnable restores full energy for
 * reuse.
 */
using DigitalRuby.Tween;
using UnityEngine;
using Spine;
using Spine.Unity;
using TMPro;

namespace BeltaFen.App.Game.Props
{
    public class Catapult : MonoBehaviour
    {
        public int MaxUse = 5;
        [Header("Set Up Catapult")]
        public float VelocityXMin = 10f;
        public float VelocityXMax = 10f;
        public float VelocityYMin = 10f;
        public float VelocityYMax = 20f;
        public float PowerMin = 80f;
        public float PowerMax = 100f;
        public float Torque = 0.25f;
        public Vector3 BoardingOffset = Vector3.zero;
        
        // storage
        protected SkeletonAnimation SkeletonAnimation;
        protected Animator Animator;
        protected GameObject LaunchPoint;
        protected GameObject BoardingPoint;

        protected AboardMexicanStruct AboardMexican;
        protected MeshRenderer MeshRenderer;
        protected SpriteRenderer SpriteRenderer;
        protected float CurrentEnergy;
        protected float TotalEnergyBarWidth;
        protected bool DestroyingFlag = false;
        
        protected GameObject EnergyHolder;
        protected AudioSource AudioSource;

        [Header("Debug")]
        public Vector3 DebugLineOffset = Vector3.zero;
        private void Awake()
        {
            SkeletonAnimation = GetComponent<SkeletonAnimation>();
            Animator = GetComponent<Animator>();
            LaunchPoint = gameObject.transform
                .Find("SkeletonRoot")
                .Find("root")
                .Find("Launch Root")
                .Find("Launch Point")
                .gameObject;
            
            BoardingPoint = gameObject.transform
                .Find("Boarding Point")
                .gameObject;

            SpriteRenderer = gameObject.transform
                .Find("Holder")
                .Find("Energy")
                .GetComponent<SpriteRenderer>();

            EnergyHolder = gameObject.transform
                .Find("Holder")
                .gameObject;

            MeshRenderer = GetComponent<MeshRenderer>();
            AudioSource = GetComponent<AudioSource>();
            // The bar's width at load is taken as full energy, and OnEnable restores it.
            TotalEnergyBarWidth = SpriteRenderer.size.x;
        }

        private void Start()
        {
            // Start runs once per component, so re-enabling from the pool adds no second handler.
            SkeletonAnimation.AnimationState.Event += HandleEvent;
        }

        private void OnEnable()
        {
            AboardMexican = null;
            MeshRenderer.enabled = true;
            CurrentEnergy = MaxUse;
            DestroyingFlag = false;
            EnergyHolder.active = true;
            SpriteRenderer.size = new Vector2(TotalEnergyBarWidth, SpriteRenderer.size.y);
        }

        public void DestroyEvent()
        {
            MeshRenderer.enabled = false;
            EnergyHolder.active = false;
            // A passenger still aboard is detached and made a dynamic physics body again instead
            // of staying parented to the hidden catapult.
            if (AboardMexican != null) {
                AboardMexican.GameObject.transform.parent = null;
                AboardMexican.Rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
                AboardMexican = null;
            }
        }

        public void ReleaseToPoolEvent()
        {
            // Waits 0.2 s before deactivating the catapult and returning it to the pool.
            TweenFactory.Tween("ReleaseCatapultToPoolEvent", 0f, 1f, 0.2f, TweenScaleFunctions.Linear, null, (t) => {
                gameObject.active = false;
                ObjectPoolManager.Instance.Release(gameObject);
            });
        }

        protected void OnDrawGizmosSelected()
        {
            Debug.DrawLine(transform.position + DebugLineOffset, new Vector2(VelocityXMin, VelocityYMin) * 10f);
            Debug.DrawLine(transform.position + DebugLineOffset, new Vector2(VelocityXMax, VelocityYMax) * 10f);
        }

        protected void OnTriggerEnter2D(Collider2D collision)
        {
            if (DestroyingFlag) {
                return;
            }

            // Only one passenger at a time: while one is aboard, or once destruction has started,
            // further triggers are ignored. Any collider that enters is taken as the passenger and
            // must carry Rigidbody2D and Mexican components.
            if (AboardMexican != null) {
                return;
            }

            AboardMexican = new AboardMexicanStruct();
            AboardMexican.GameObject = collision.gameObject;
            AboardMexican.Rigidbody2D = AboardMexican.GameObject.GetComponent<Rigidbody2D>();
            AboardMexican.Mexican = AboardMexican.GameObject.GetComponent<Mexican>();
            // Made static so physics does not move the passenger while it is parented and tweened
            // onto the catapult.
            AboardMexican.Rigidbody2D.bodyType = RigidbodyType2D.Static;
            AboardMexican.Mexican.OnBoard = true;
            
            AboardMexican.GameObject.transform.parent = BoardingPoint.transform;
            // Step one moves the passenger to BoardingPoint over 0.2 s. Step two fires the
            // Boarding trigger, waits 1 s, then reparents the passenger to LaunchPoint so the
            // launch animation carries it, and fires Shoot.
            TweenFactory.Tween("Mexican_boarding", AboardMexican.GameObject.transform.position, BoardingPoint.transform.position, 0.2f, TweenScaleFunctions.Linear, (t) => {
                AboardMexican.GameObject.transform.position = t.CurrentValue;
            }, (t) => {
                Animator.SetTrigger("Boarding");
                AboardMexican.GameObject.transform.localPosition = BoardingOffset;
                TweenFactory.Tween("Boarding", 0f, 1f, 1f, TweenScaleFunctions.Linear, (ta) => {
                }, (ta) => {
                    AboardMexican.GameObject.transform.parent = LaunchPoint.transform;
                    Animator.SetTrigger("Shoot");
                    AudioSource.Play();
                    AboardMexican.Mexican.OnBoard = false;
                });
            });
        }

        private void HandleEvent(TrackEntry trackEntry, Spine.Event e)
        {
            switch(e.Data.Name) {
                case "Drop":
                    if (AboardMexican == null) {
                        return;
                    }
                    // Release: the passenger leaves the launch point, becomes dynamic with all
                    // constraints lifted, and is pushed in a random direction scaled by a random
                    // power.
                    AboardMexican.GameObject.transform.parent = null;
                    AboardMexican.Rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
                    AboardMexican.Rigidbody2D.constraints = RigidbodyConstraints2D.None;

                    // Example: a direction of (10, 15) with power 90 applies a force of (900,
                    // 1350).
                    AboardMexican.Rigidbody2D.AddForce(new Vector2(Random.Range(VelocityXMin, VelocityXMax), Random.Range(VelocityYMin, VelocityYMax)) * Random.Range(PowerMin, PowerMax));
                    AboardMexican.Rigidbody2D.AddTorque(Torque);
                    AboardMexican = null;
                    EnergyDecrease();
                break;
            }
        }

        private void EnergyDecrease()
        {
            // Bar width is proportional to remaining energy: with a full width of 2 and MaxUse 5,
            // going from 5 to 4 animates the width from 2 to 1.6 over 0.5 s.
            float FromBarWidth = TotalEnergyBarWidth / MaxUse * CurrentEnergy;
            CurrentEnergy--;
            
            // Clamped so the energy, and with it the bar width, never goes below zero.
            if (CurrentEnergy < 0f) {
                CurrentEnergy = 0f;
            } 
            float ToBarWidth = TotalEnergyBarWidth / MaxUse * CurrentEnergy;
            TweenFactory.Tween("catapult_health_change", FromBarWidth, ToBarWidth, 0.5f, TweenScaleFunctions.Linear, (t) => {
                SpriteRenderer.size = new Vector2(t.CurrentValue, SpriteRenderer.size.y);
            }, null);
            
            // On reaching zero, the Destroy trigger plays and DestroyingFlag blocks new boarding
            // until OnEnable clears it.
            if (CurrentEnergy <= 0f) {
                Animator.SetTrigger("Destroy");
                DestroyingFlag = true;
            }
        }

        /// <summary>
        /// References to the current passenger, kept together so boarding, release and DestroyEvent
        /// share them.
        /// </summary>
        public class AboardMexicanStruct
        {
            public GameObject GameObject;
            public Rigidbody2D Rigidbody2D;
            public Mexican Mexican;
        }
    }
}
