/*
 * Turns a drag that starts on the current player into a shot. The pointer is mirrored through
 * Origin to get the aim point, and VirtualAimController turns the drag distance into a 0–1
 * magnitude. Each active frame, that magnitude times MaxPower sets Power, and the Dots are laid
 * out along the matching gravity arc. SetActive(true) must run before dragging, because every drag
 * handler returns early while Active is false. Releasing the drag sends FIRE with the aim
 * direction scaled by Power, then hides the dots, deactivates aiming and disables the joystick.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Spine.Unity;
using Random = UnityEngine.Random;

namespace BeltaFen.App.Game.Players.Components
{
    public class Aim : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
    {
        public GameObject                   Origin;
        public GameObject                   AimConstraint;
        /// <summary>
        /// Markers for the predicted arc, placed in list order at 0.02 s steps of flight time.
        /// </summary>
        public List<GameObject>             Dots = new List<GameObject>();
        public float                        MaxPower = 30.0f;

        /// <summary>
        /// Only written inside CalculatePosition, so FIRE uses the value from the last Update that
        /// placed dots.
        /// </summary>
        private float                       Power;
        /// <summary>
        /// World point the shot aims at, kept on the opposite side of Origin from the pointer.
        /// </summary>
        private Vector2                     AimPosition = Vector2.zero;

        public bool Active;

        private Camera  Camera;

        public Action OnBeginDragEvent;

        public static Aim   Instance;

        public Aim()
        {
            Instance = this;
        }

        private void Awake()
        {
            Camera  = Camera.main;
        }

        private void Update()
        {
            if (!Active)
                return;

            for (int i = 0; i < Dots.Count; ++i)
            {
                // Dot i sits where the projectile would be after 0.02·i seconds, so dot 10 shows
                // the position 0.2 s into the flight.
                Dots[i].transform.position = (Vector2)Origin.transform.position + CalculatePosition((0.02f) * i);
            }

            // A factor of 20·deltaTime closes about a third of the gap per frame at 60 fps, so the
            // constraint eases toward the aim point instead of jumping.
            if (AimConstraint != null)
                AimConstraint.transform.position = Vector3.Lerp(AimConstraint.transform.position, AimPosition, 20.0f * Time.deltaTime);
        }

        public void SetActive(bool active)
        {
            Active = active;

            if (Active)
            {
                // Resets the constraint to a fixed spot beside the player, and syncs AimPosition
                // to it so the easing in Update starts with nothing to close.
                AimConstraint.transform.localPosition = new Vector3(2, 0.3f, 0);
                AimPosition = AimConstraint.transform.position;

                PlayersTurnBasedController.CurrentPlayer.Components.Animator.SetBool("Aim", true);
            }
            else PlayersTurnBasedController.CurrentPlayer.Components.Animator.SetBool("Aim", false);
        }

        public void OnPointerDown(PointerEventData pointerEventData)
        {
            // Clicks are ignored while MainMenu.GetActive() returns null.
            if (BeltaFen.GUI.Game.MainMenu.GetActive() == null)
                return;

            // Acts only when this component's parent object is the current player's object.
            if (gameObject.transform.parent.gameObject.Equals(PlayersTurnBasedController.CurrentPlayer.Player))
            {
                Camera2D.EnableManualDrag = false;

                PlayersTurnBasedController.CurrentPlayer.Components.Human.SendCMD(Human.HumanCommands.CLICK);

                Camera2D.ZoomOut(2.0f);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!Active)
                return;
            
            // Clears menu selection and disables menu entries, passing String.Empty as the
            // exception, before the joystick appears.
            BeltaFen.GUI.Game.MainMenu.DeselectAll();
            BeltaFen.GUI.Game.MainMenu.DisableAllExcept(String.Empty);

            BeltaFen.GUI.Game.Instance.Animator.SetInteger("Icons", (int)BeltaFen.GUI.MainMenu.IconsType.UNSELECT);

            VirtualAimController.Instance.EnableJoy();

            PlayersTurnBasedController.CurrentPlayer.Components.Human.SendCMD(Human.HumanCommands.AIM);

            if (OnBeginDragEvent != null)
                OnBeginDragEvent.Invoke();

            ShowHideAim(true);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!Active)
                return;
            
            // The same world point drives the joystick knob.
            var pos = Camera.ScreenToWorldPoint(eventData.position);
            VirtualAimController.Instance.Joy(pos);

            // Reflects the pointer through Origin: with Origin (0,0) and pointer (-3,-1),
            // AimPosition becomes (3,1), so pulling back aims forward.
            pos = Origin.transform.position - pos; 

            AimPosition = Origin.transform.position + pos;

            FlipPlayer();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!Active)
                return;

            PlayersTurnBasedController.CurrentPlayer.Components.Animator.SetBool("Aim", false);

            // Only the direction of AimPosition is used; the length of the shot vector comes from
            // Power alone.
            PlayersTurnBasedController.CurrentPlayer.Components.Human.SendCMD(Human.HumanCommands.FIRE,
                (AimPosition - (Vector2)Origin.transform.position).normalized * Power);

            ShowHideAim(false);

            SetActive(false);
            VirtualAimController.Instance.DisableJoy();
        }

        private Vector2 CalculatePosition(float elapsedTime)
        {
            Vector2     origin = Origin.transform.position;
            Vector2     velocity;

            Power = VirtualAimController.Instance.GetMagnitude() * MaxPower;

            velocity = (AimPosition - origin).normalized * Power;

            // Standard projectile offset 0.5·g·t² + v·t; with Power 15, gravity (0,-9.81) and t
            // 0.2, the dot sits 3 units along the aim direction and about 0.196 units lower.
            return Physics2D.gravity * elapsedTime * elapsedTime * 0.5f + velocity * elapsedTime;
        }

        private void ShowHideAim(bool _show)
        {
            for (int i = 0; i < Dots.Count; ++i)
            {
                    Dots[i].active = _show;
            }
        }

        private void FlipPlayer()
        {
            // An aim point straight above or below Origin counts as left and sets ScaleX to -1.
            if (AimPosition.x > Origin.transform.position.x)
            {
                // Aiming to the right of Origin faces the skeleton right.
                PlayersTurnBasedController.CurrentPlayer.Components.SkeletonAnimation.skeleton.ScaleX = 1;
            }
            else
            {
                PlayersTurnBasedController.CurrentPlayer.Components.SkeletonAnimation.skeleton.ScaleX =  -1;
            }
        }
    }
}
