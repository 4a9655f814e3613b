/*
 * Runs the on-screen aiming joystick, whose knob chases a target point around the Edge circle.
 * Awake finds the named child objects, and the knob's distance from the circle centre is clamped
 * between MinEdgeRadius and half of EdgeRadius. That clamped distance is rescaled into a 0–1
 * Magnitude, which sizes the progress bar and which Aim reads through GetMagnitude to set shot
 * power. The indicator turns to face the target. EnableJoy and DisableJoy show and hide the whole
 * rig, and Joy feeds in the pointer's world position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BeltaFen.App.Game.Players.Components
{
    public class VirtualAimController : MonoBehaviour
    {
        public static VirtualAimController  Instance;

        private GameObject                  JoyObject;
        public float                        JoyFollowSpeed = 5.0f;
        public float                        EdgeRadius;
        public float                        MinEdgeRadius;
        public float                        Scaler = 1.0f;

        private GameObject                  EdgeCircle;


        private SpriteRenderer              Progress;
        private float                       ProgressMaxWidth;

        private GameObject                  AimIndicator;
        private GameObject                  AimIndicatorHolder;

        public bool IsActive;

        /// <summary>
        /// 0 at MinEdgeRadius and 1 at EdgeRadius/2; recomputed only while the knob is active.
        /// </summary>
        public float                        Magnitude;

        private Vector3                     JoyNewPosition = Vector3.zero;

        public VirtualAimController()
        {
            Instance    = this;
        }

        protected void Awake()
        {
            // Children are looked up by these exact names; renaming one breaks Awake.
            JoyObject               = gameObject.transform.Find("Joy").gameObject;

            EdgeCircle              = gameObject.transform.Find("Edge").gameObject;

            AimIndicatorHolder      = gameObject.transform.Find("Aim Indicator Holder").gameObject;
            AimIndicator            = AimIndicatorHolder.transform.Find("Aim Indicator").gameObject;
            Progress                = AimIndicator.transform.Find("Progress").GetComponent<SpriteRenderer>();

            // Full bar width, used as the width when Magnitude is 1.
            ProgressMaxWidth        = Progress.size.x;
        }

        private void OnEnable()
        {
            // Retargets the knob to where it already is, so it does not drift when shown again.
            JoyNewPosition          = JoyObject.transform.position;
            JoyObject.active        = false;

            Progress.size = new Vector2(0, Progress.size.y);
        }

        private void Update()
        {
            if (!JoyObject.active)
                return;

            // Unit vector from the circle centre toward the target point.
            Vector3     joy_center_edge = (EdgeCircle.transform.position - JoyNewPosition).normalized * -1;
            float       magnitude_center_edge = (EdgeCircle.transform.position - JoyNewPosition).magnitude;
            // Keeps the knob between MinEdgeRadius and half of EdgeRadius from the centre, however
            // far the pointer goes.
            float       magnitude_lock = Mathf.Clamp(magnitude_center_edge, MinEdgeRadius, EdgeRadius / 2);

            JoyObject.transform.position = Vector3.Lerp(JoyObject.transform.position, EdgeCircle.transform.position + (joy_center_edge * magnitude_lock), JoyFollowSpeed * Time.deltaTime);

            // With MinEdgeRadius 0.5 and EdgeRadius 3 the range is 0.5–1.5; a distance of 1.0
            // gives (1/1.0)·0.5 = 0.5, and anything beyond 1.5 gives 1.
            Magnitude   = (1.0f / ((EdgeRadius / 2) - MinEdgeRadius)) * (magnitude_lock - MinEdgeRadius);

            Progress.size = new Vector2(ProgressMaxWidth * Magnitude, Progress.size.y);

            float       rotation = Mathf.Atan2(joy_center_edge.y, joy_center_edge.x) * Mathf.Rad2Deg;
            // Atan2 gives the target's angle from the x axis, turned a further 90° about Z.
            AimIndicatorHolder.transform.rotation = Quaternion.AngleAxis(rotation + 90, Vector3.forward);
        }

        public void SetOrigin(GameObject _aim)
        {
            gameObject.transform.parent = _aim.transform;
            gameObject.transform.localPosition = Vector3.zero;

            gameObject.active = true;
        }

        public void Joy(Vector3 _new_position)
        {
            // z is dropped so the target lies in the joystick's plane.
            JoyNewPosition          = new Vector3(_new_position.x, _new_position.y, 0);
        }

        public void EnableJoy()
        {
            gameObject.active           = true;

            JoyObject.active            = true;
            // Each new drag starts the knob at the centre, at minimum magnitude.
            JoyObject.transform.localPosition = Vector3.zero;

            Progress.enabled        = true;
            AimIndicatorHolder.active = true;

            IsActive = true;
        }

        public void DisableJoy()
        {
            JoyObject.active            = false;
            // Hides the whole rig; Magnitude keeps its last value until the next active Update.
            gameObject.active           = false;

            Progress.enabled        = false;
            AimIndicatorHolder.active = false;

            IsActive = false;
        }

        public float    GetMagnitude()
        {
            return Magnitude;
        }
    }
}
