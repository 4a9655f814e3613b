/*
 * Moves an orthographic camera toward a followed object each physics step, keeping the view inside
 * Layout, with optional shake and zoom toward set limits. Most state is static and the constructor
 * stores the instance, so the static Follow, Unfollow, ZoomIn, ZoomOut, Shake and Focus calls act
 * on that one camera. In Update, a press starts a manual drag: the camera switches to following a
 * helper PanObject that the pointer moves. ManualDragEndAfter seconds after release, it returns to
 * the earlier target and raises PanOverEvent.
 */
using BeltaFen.App;
using BeltaFen.App.Game.Players.Components;
using BeltaFen.GUI;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BeltaFen
{
    public class Camera2D : MonoBehaviour
    {
        public static Camera2D Instance; //singleton

        /// <summary>
        /// World units PanObject moves for a full viewport width or height of pointer travel during
        /// a drag.
        /// </summary>
        public float PanSpeed = 20f;
        /// <summary>
        /// Seconds after release before the camera returns to the object it followed before the
        /// drag.
        /// </summary>
        public float ManualDragEndAfter = 2f;

        public float Speed = 10f;
        public float MaxZoom = 4.0f;
        public float MinZoom = 8.0f;
        /// <summary>
        /// Static, so the amount last passed to Shake stays in effect for later shakes.
        /// </summary>
        private static float ShakeAmount = .7f;

        /// <summary>
        /// Area the view must stay inside. Its x and y are the centre rather than a corner, as both
        /// the clamping in FixedUpdate and the gizmo treat it.
        /// </summary>
        public Rect Layout;
        public Rect ScreenOverlayWithOffset;

        public static bool EnableManualDrag;

        private float CameraVerticalSize;
        private float CameraHorizontalSize;

        private Camera Cam;

        public enum ZOOM_CMD
        {
            ZOOM_IN,
            ZOOM_OUT,
            NONE,
        }
        /// <summary>
        /// Set by ZoomIn or ZoomOut and consumed in FixedUpdate.
        /// </summary>
        private static ZOOM_CMD ZoomCMD = ZOOM_CMD.NONE;

        private static GameObject FollowObj;

        private static float ShakeDuration;
        private static bool ManualMovingFlag;
        private static float ZoomSpeed;

        private Vector3 _target = Vector3.zero;
        private Vector3 _last_target_position = Vector3.zero;
        private Vector3 panOrigin;
        private Vector3 oldPosOrigin;
        private GameObject PanObject;

        /// <summary>
        /// Target to return to once a manual drag ends; null when there is nothing to restore.
        /// </summary>
        private GameObject FollowObjectOnQueue;

        /// <summary>
        /// Counts down after a release. The restore happens on the frame it first drops below zero,
        /// and the counter then stays negative until the next release.
        /// </summary>
        private float ManualDragCounter = 2;
        private bool ManualDrag;

        public Action PanOverEvent;

        /// <summary>
        /// The instance is stored on construction, before Awake, so static members can reach it; a
        /// later camera replaces it.
        /// </summary>
        public Camera2D()
        {
            Instance = this;
        }

        void Awake()
        {
            // Static fields outlive this object, so they are reset here to keep state from an
            // earlier camera from carrying over.
            ZoomSpeed = 0; FollowObj = null; ShakeDuration = 0; ManualMovingFlag = false; ZoomCMD = ZOOM_CMD.NONE;
            Cam = Camera.main;
            PanObject = new GameObject("PanObject");

            // Layout grown by 5 units on each side and shifted by half its size, which treats
            // Layout.x and Layout.y as its centre. Example: width 20 gives x-15 with width 30.
            ScreenOverlayWithOffset = new Rect(Instance.Layout.x - (Instance.Layout.width / 2) - 5, Instance.Layout.y - (Instance.Layout.height / 2)-5, Instance.Layout.width + 10, Instance.Layout.height + 10);

            if (FollowObj == null)
            {
                // By default the camera follows itself, so its target is its own position and it
                // moves only when clamping pulls it into Layout.
                FollowObj = this.gameObject;
            }
        }

        void FixedUpdate()
        {   
            if(App.Game.GameCircle.Instance.ShowTutorialFlag) { return; }

            // Visible world size: the height is twice the orthographic size, and the width scales
            // that by the screen aspect.
            CameraVerticalSize = Cam.orthographicSize * 2;
            CameraHorizontalSize = CameraVerticalSize * Screen.width / Screen.height;

            if (FollowObj == null)
            {
                _target = _last_target_position;
            }
            else
            {
                _target = FollowObj.transform.position;
            }

            if (ShakeDuration > 0)
            {
                _target = _target + UnityEngine.Random.insideUnitSphere * ShakeAmount;
                ShakeDuration -= Time.deltaTime;
            }

            // Keeps the edges of the view inside Layout. Example: Layout x 0 and width 40, with
            // orthographic size 5 on a 16:9 screen, gives a view 10 high and about 17.8 wide, so x
            // is clamped to about -11.1..11.1.
            _target.x = Mathf.Clamp(_target.x, Layout.x - (Layout.width / 2) + (CameraHorizontalSize / 2), Layout.x + (Layout.width / 2) - (CameraHorizontalSize / 2));
            _target.y = Mathf.Clamp(_target.y, Layout.y - (Layout.height / 2) + (CameraVerticalSize / 2), Layout.y + (Layout.height / 2) - (CameraVerticalSize / 2));
            _target.z = transform.position.z;

            // Moves Speed × deltaTime of the remaining gap each step. Speed 10 with a 0.02 s step
            // covers 20% per step, so the camera eases in rather than jumping.
            transform.position = Vector3.Lerp(transform.position, _target, Speed * Time.deltaTime);

            if (ZoomCMD != ZOOM_CMD.NONE)
            {
                if (ZoomCMD.Equals(ZOOM_CMD.ZOOM_OUT))
                {
                    // ZOOM_OUT lerps toward MinZoom (the wider view) and ZOOM_IN toward MaxZoom.
                    // The command clears on an exact match with that limit; until then it holds
                    // the view there, and the next command replaces it.
                    Cam.orthographicSize = Mathf.Lerp(Cam.orthographicSize, MinZoom, ZoomSpeed * Time.deltaTime);

                    if (Cam.orthographicSize == MinZoom)
                    {
                        ZoomCMD = ZOOM_CMD.NONE;
                    }
                }
                else
                {
                    Cam.orthographicSize = Mathf.Lerp(Cam.orthographicSize, MaxZoom, ZoomSpeed * Time.deltaTime);

                    if (Cam.orthographicSize == MaxZoom)
                    {
                        ZoomCMD = ZOOM_CMD.NONE;
                    }
                }
            }
        }

        private void Update()
        {   
            // Manual dragging is skipped while aiming, when disabled, during air support, with a
            // main menu open, or when the pointer is over UI.
            if(VirtualAimController.Instance.IsActive) { return; }
            if (!EnableManualDrag) { return; }
            if(App.Game.AirSupport.Instance.Flying) { return; }

            if (Game.MainMenu.GetActive() != null) { return; }

            if (Input.GetMouseButton(0) && EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
            {
                if(EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId))
                {
                    return;
                }
            }
            
            if (Input.GetMouseButtonDown(0) && !ManualMovingFlag)
            { 
                ManualMovingFlag = true;
                ManualDrag = true;
                oldPosOrigin = transform.position;
                // GetMouseButton is also true on the press frame, so the next block moves
                // PanObject to oldPosOrigin in this same Update.
                PanObject.transform.position = Camera.main.ScreenToViewportPoint(Input.mousePosition);

                Game.MainMenu.DeselectAll();
                Game.Instance.HideAllIcon();

                // Remembers what was being followed so it can be restored after the drag; the
                // queue is not overwritten while the camera is already on PanObject. FollowObj may
                // be null after Unfollow.
                if(!PanObject.Equals(FollowObj))
                {
                    FollowObjectOnQueue = FollowObj;
                }

                Camera2D.Follow(PanObject);

                panOrigin = Camera.main.ScreenToViewportPoint(Input.mousePosition);
            }

            if (Input.GetMouseButton(0) && ManualMovingFlag)
            {
                Vector3 dragDelta = Camera.main.ScreenToViewportPoint(Input.mousePosition) - panOrigin;
                // The offset runs opposite to pointer travel in viewport units, scaled by
                // PanSpeed. Dragging half the screen right with PanSpeed 20 puts PanObject 10
                // units left of where the camera stood at the press.
                PanObject.transform.position = oldPosOrigin + (-dragDelta * PanSpeed);
            }

            if (Input.GetMouseButtonUp(0) && ManualMovingFlag)
            {
                ManualDrag = false;
                ManualMovingFlag = false;
                ManualDragCounter = ManualDragEndAfter;
            }

            // ManualDragCounter starts at 2, so the countdown also runs once at startup; with
            // nothing queued it ends without effect.
            if(ManualDragCounter >= 0 && !ManualDrag)
            {
                ManualDragCounter -= Time.deltaTime;

                if(ManualDragCounter < 0)
                { 
                    // Skipped when Follow was called with another target during the drag, since
                    // that cleared the queue and the new target is kept.
                    if(FollowObjectOnQueue != null)
                    {
                        if(PanOverEvent != null)
                        {
                            PanOverEvent();
                        }
                        Game.Instance.ShowMainIcons();

                        Camera2D.Follow(FollowObjectOnQueue);

                        FollowObjectOnQueue = null;
                    }
                }
            }
        }
        
        /// <summary>
        /// Draws Layout in the editor as a box centred on its x and y.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Vector3 layout_pos = Vector3.zero;
            layout_pos.x = Layout.x;
            layout_pos.y = Layout.y;
            Gizmos.DrawWireCube(layout_pos, new Vector3(Layout.width, Layout.height, 0.1f));
        }

        /// <summary>
        /// The command is applied gradually in FixedUpdate, where _speed scales the per-step lerp
        /// fraction.
        /// </summary>
        public static void ZoomIn(float _speed)
        {
            ZoomCMD = ZOOM_CMD.ZOOM_IN;
            ZoomSpeed = _speed;
        }

        public static void ZoomOut(float _speed)
        {
            ZoomCMD = ZOOM_CMD.ZOOM_OUT;
            ZoomSpeed = _speed;
        }

        /// <summary>
        /// The target is offset randomly by up to _amount for _duration seconds of FixedUpdate
        /// time. The device also vibrates when the current slot allows it.
        /// </summary>
        public static void Shake(float _duration, float _amount)
        {
            ShakeDuration = _duration;
            ShakeAmount = _amount;

            if(DataSlot.Current().Vibration)
            {
                Handheld.Vibrate();
            }
        }

        /// <summary>
        /// Any target other than PanObject also drops the queued restore, so an explicit Follow
        /// made during or after a drag wins over the automatic return.
        /// </summary>
        public static void Follow(GameObject _obj)
        {
            FollowObj = _obj;

            if (FollowObj.Equals(Instance.PanObject)) { return; }

            //---Reset Instance.FollowObjectOnQueue's--//
            Instance.FollowObjectOnQueue = null;
        }

        /// <summary>
        /// Stops following only when _obj is the current target. Its last position is kept, so the
        /// camera keeps aiming there.
        /// </summary>
        public static void Unfollow(GameObject _obj)
        {
            if (FollowObj == null) { return; }

            if (FollowObj.Equals(_obj))
            {
                Instance._last_target_position = _obj.transform.position;
                FollowObj = null;
            }
        }

        public static Vector3 Focus(GameObject _obj)
        {
            return Instance.UnScaleTimeFocus(_obj);
        }

        /// <summary>
        /// Snaps the camera straight to the object, clamped as in FixedUpdate, without lerp or
        /// deltaTime, so it takes effect even while the time scale is zero. Returns the new
        /// position.
        /// </summary>
        public Vector3 UnScaleTimeFocus(GameObject _obj)
        {
            CameraVerticalSize = Cam.orthographicSize * 2;
            CameraHorizontalSize = CameraVerticalSize * Screen.width / Screen.height;

            Vector3 target_pos = _obj.transform.position;

            target_pos.x = Mathf.Clamp(target_pos.x, Layout.x - (Layout.width / 2) + (CameraHorizontalSize / 2), Layout.x + (Layout.width / 2) - (CameraHorizontalSize / 2));
            target_pos.y = Mathf.Clamp(target_pos.y, Layout.y - (Layout.height / 2) + (CameraVerticalSize / 2), Layout.y + (Layout.height / 2) - (CameraVerticalSize / 2));

            target_pos.z = transform.position.z;

            transform.position = target_pos;

            return transform.position;
        }
    }
}
