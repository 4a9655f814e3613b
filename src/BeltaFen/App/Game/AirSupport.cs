/*
 * Flies a plane child from StartPoint to EndPoint and drops a pooled "Parachute" at a random x
 * inside the players' area. CallOrNot rolls whether support comes, and CallAirSupport starts a
 * flight: it resets the plane, picks the target, points the camera at the "Drop" child and raises
 * OnBeginEvent. Update then moves the plane each frame, opens the door and calls DropSupport once
 * the drop point passes the target. DropSupport waits two seconds before clearing StopTime,
 * raising OnEndEvent and starting the next turn. Flying blocks a second call while a flight is
 * under way.
 */
using DigitalRuby.Tween;
using System;
using UnityEngine;

namespace BeltaFen.App.Game
{
    public class AirSupport : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the constructor, so it holds the most recently constructed AirSupport.
        /// </summary>
        public static AirSupport Instance = null;

        [Range(0, 100)]
        public int Chance;
        public float Speed = 2f;

        public Vector2 StartPoint;
        public Vector2 EndPoint;

        public Vector3 DropOffset = Vector3.zero;
        protected Vector3 DropTarget = Vector3.zero;
        public float OpenDoorBefore;

        public bool Flying;
        public bool StopTime;

        public Action OnBeginEvent;
        public Action OnEndEvent;

        protected GameObject Plane;
        protected GameObject DropPoint;
        protected bool DropFlag;
        protected bool OpenDoorFlag;
        protected Animator Animator;

        protected GameObject Drop;
        protected AudioSource Engine;

        public AirSupport()
        {
            Instance = this;
        }

        public bool CallOrNot()
        {
            // The int Range excludes 101, so _rand is 1..100 and the odds are Chance/100.
            // Chance 30 gives 30/100, Chance 100 always succeeds, and Chance 0 never does.
            var _rand = UnityEngine.Random.Range(1, 101);
            if (_rand <= Chance)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false and changes nothing while Flying is set. ResetPosition clears Flying and
        /// StopTime, so they are set to true only after it runs.
        /// </summary>
        public bool CallAirSupport()
        {
            if (Flying)
            {
                return false;
            }

            Engine.enabled = true;

            ResetPosition();

            Flying = true;
            StopTime = true;

            // PlayersArea.x is used as the centre of the area: x 0 and width 10 give a range of -5
            // to 5.
            float _xleft = GameCircle.Instance.LevelSettings.PlayersArea.x - GameCircle.Instance.LevelSettings.PlayersArea.width / 2f;
            float _xright = GameCircle.Instance.LevelSettings.PlayersArea.x + GameCircle.Instance.LevelSettings.PlayersArea.width / 2f;

            // The y is read from the drop point right after the plane was moved to StartPoint;
            // only the x takes part in the drop checks in Update.
            DropTarget = new Vector3(UnityEngine.Random.RandomRange(_xleft, _xright), DropPoint.transform.position.y, 0);

            // for camera follow
            Drop.transform.position = DropTarget;

            Camera2D.Follow(Drop);
            Camera2D.ZoomIn(1f);

            if (OnBeginEvent != null)
                OnBeginEvent();

            return true;
        }


        /// <summary>
        /// Each named child must exist, or .gameObject is read from a null Transform and Awake
        /// throws.
        /// </summary>
        protected void Awake()
        {
            Plane = gameObject.transform.Find("Plane").gameObject;
            Drop = gameObject.transform.Find("Drop").gameObject;

            DropPoint = Plane.transform.Find("Skeleton").Find("root").Find("Drop Point").gameObject;

            Animator = Plane.GetComponent<Animator>();

            Engine = Plane.GetComponent<AudioSource>();
        }

        // Start is called before the first frame update
        protected void Start()
        {
        }

        // Update is called once per frame
        protected void Update()
        {
            if (!Flying)
                return;

            // Moves at most Speed units per second toward EndPoint, which becomes a Vector3 with z
            // 0.
            Plane.transform.position = Vector3.MoveTowards(Plane.transform.position, EndPoint, Speed * Time.deltaTime);

            // Within 0.1 units the flight ends, but the door and drop checks below still run in
            // this same frame.
            if (Vector2.Distance(Plane.transform.position, EndPoint) <= 0.1f)
            {
                Flying = false;
                Engine.enabled = false;
            }

            if (!DropFlag)
            {
                // The plane flies toward lower x: the door opens OpenDoorBefore units before the
                // drop point reaches the target. OpenDoorFlag limits it to once per flight.
                if ((DropTarget.x + OpenDoorBefore) > DropPoint.transform.position.x && !OpenDoorFlag)
                {
                    Animator.SetTrigger("Open Door");
                    OpenDoorFlag = true;
                }

                // DropSupport sets DropFlag, so the drop happens once per flight.
                if (DropTarget.x > DropPoint.transform.position.x)
                {
                    DropSupport();
                }
            }
        }

        /// <summary>
        /// Clears the per-flight flags so the next flight can open the door and drop again.
        /// </summary>
        protected void ResetPosition()
        {
            Plane.transform.position = StartPoint;
            Flying = false;
            StopTime = false;
            DropFlag = false;
            OpenDoorFlag = false;
        }

        /// <summary>
        /// The tween runs from 0 to 1 over 2 seconds with an empty update step, and only its
        /// completion callback does work.
        /// </summary>
        protected void DropSupport()
        {
            DropFlag = true;
            ObjectPoolManager.Instance.Acquire("Parachute", DropTarget + DropOffset, Quaternion.identity);

            // pause for before start
            TweenFactory.Tween("Pause_Between_Turns", 0f, 1f, 2f, TweenScaleFunctions.Linear, (t) =>
            {
            },
            (t) =>
            {
                StopTime = false;

                if (OnEndEvent != null)
                    OnEndEvent();

                GameCircle.Instance.TurnBasedEngine.TurnBegin();
            });
        }

        /// <summary>
        /// Shows the flight path in blue and the last drop target in red in the editor.
        /// </summary>
        protected void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(StartPoint, EndPoint);
            Gizmos.DrawSphere(StartPoint, 0.7f);
            Gizmos.DrawSphere(EndPoint, 0.7f);

            Gizmos.color = Color.red;
            Gizmos.DrawSphere(DropTarget, 0.4f);
        }
    }
}
