/*
 * A radar-guided anti-air prop that only acts during turns of the team named "CPU". On those turns
 * it casts a fan of upward rays every frame until one reaches an object on layer 14 whose tag
 * contains "Tramp's Weapon". It then raises its rocket with a short tween and steers it toward
 * that object in FixedUpdate. The rocket detonates through Explosion when the target vanishes or
 * is deactivated, when the turn ends mid-flight, or when S400Rocket reports a trigger contact.
 * Each detonation uses up one charge, and the last one fires the animator's "Destroy" trigger;
 * OnEnable restores the charges and the hidden parts.
 */
using UnityEngine;
using System.Collections.Generic;
using DigitalRuby.Tween;

namespace BeltaFen.App.Game.Props
{
	public class S400 : MonoBehaviour 
	{
		//---------------------------------------------------------------------
		// Public
		//---------------------------------------------------------------------
		// --------------------------------------------------------------------
        public int 			MaxUse						=	5;
        /// <summary>
        /// Number of rays in the radar fan; zero gives no rays, so nothing is ever detected.
        /// </summary>
        public int			DetectionSensitivity		=	5;
        /// <summary>
        /// Horizontal spread of the ray endpoints, centred on the prop and measured 50 units above
        /// it.
        /// </summary>
        public float		RootWidth					=	2;
        /// <summary>
        /// Rocket travel in units per second, applied through MoveTowards in FixedUpdate.
        /// </summary>
        public float		RocketSpeed					=	5;
        //---------------------------------------------------------------------
		// Protected
		//---------------------------------------------------------------------
		// --------------------------------------------------------------------
        protected bool						RadarIsOn		=	false;
        /// <summary>
        /// The object being chased; while it is set, the radar scan in Update is skipped.
        /// </summary>
        protected GameObject				Follow;
        /// <summary>
        /// Becomes true only when the launch tween finishes, so steering waits for the rocket to
        /// reach its raised position.
        /// </summary>
        protected bool						FollowFlag		=	false;
        /// <summary>
        /// Ray directions stored as offsets from the prop's position at the time they were
        /// computed.
        /// </summary>
        protected List<Vector3>				Area			=	new List<Vector3>();
        protected RaycastHit2D 				OnRadar			=	new RaycastHit2D();
        protected Animator					Animator;
        protected GameObject				Rocket;
        /// <summary>
        /// Local start of the launch tween; Explosion and Destroy also write this value back to the
        /// rocket as its rest position.
        /// </summary>
        protected Vector3					RocketDeactivatePosition	= new Vector3(-0.14f, 1.308f, 0f);
        /// <summary>
        /// Local end of the launch tween, where homing begins.
        /// </summary>
        protected Vector3					RocketActivatePosition		= new Vector3(-0.14f, 5f, 0f);
        /// <summary>
        /// Remaining detonations before the prop destroys itself; reset to MaxUse on every enable.
        /// </summary>
        protected int 						UsedCounter;
        protected AudioSource				RadarSound;
        /// <summary>
        /// Children "0" and "1", hidden by Destroy and shown again in OnEnable.
        /// </summary>
        protected GameObject				S400_Part1;
        protected GameObject				S400_Part2;
		//---------------------------------------------------------------------
		// Methods
		//---------------------------------------------------------------------
		// --------------------------------------------------------------------
		private void Awake() 
		{
            this.Animator       =   this.GetComponent<Animator>();
            this.RadarSound        =   this.GetComponent<AudioSource>();
            this.Rocket         =   this.transform.Find("Rocket").gameObject;
            this.UpdateRadarField();
            S400_Part1          =   this.gameObject.transform.Find("0").gameObject;
            S400_Part2          =   this.gameObject.transform.Find("1").gameObject;
        }
		// --------------------------------------------------------------------
		private void Start() 
		{
			// Subscribed in Start, so GameCircle.Instance and its TurnBasedEngine must already
			// exist by then.
			GameCircle.Instance.TurnBasedEngine.OnTurnBeginEvent	+=	this.TurnBegin;
			GameCircle.Instance.TurnBasedEngine.OnTurnEndEvent		+=	this.TurnEnd;
		}
        // --------------------------------------------------------------------
		private void OnEnable()
		{
            // Shows the parts again that Destroy hid, so a re-enabled prop looks whole.
            this.S400_Part1.active      =   true;
            this.S400_Part2.active      =   true;
            this.RadarIsOn              =   false;
            this.Follow                 =   null;
            this.UpdateRadarField();
            // Restores every charge on each enable.
            this.UsedCounter =          this.MaxUse;
		}
		// --------------------------------------------------------------------
		private void Update() 
		{
		    // The scan runs only while no target is held, so at most one rocket is in play at a
		    // time.
		    if (this.RadarIsOn && this.Follow == null)
		    {
		        for (int i = 0; i < this.Area.Count; i++)
		        {
                    // The mask covers layers 11 and 14, so each ray reports whichever collider on
                    // those layers it reaches first.
                    this.OnRadar    =   Physics2D.Raycast(this.transform.position, this.Area[i], float.PositiveInfinity, (1 << 11) | (1 << 14));
		            if (this.OnRadar.collider == null) 
		                continue;

                    // A layer 11 collider that is nearer than any layer 14 object blocks this ray,
                    // and the scan moves on to the next ray.
                    if (this.OnRadar.collider.gameObject.layer == 11) 
		                continue;

		            // A layer 14 hit without this tag is not a target, so the next ray is tried.
		            if (!this.OnRadar.transform.tag.Contains("Tramp's Weapon")) 
		                continue;

		            // The first target found is chased, and the scan stops there.
		            this.PrepairForShoot(this.OnRadar.collider.gameObject);
		            break;
		        }
		    }

            // Follow is checked for null before it is dereferenced, so a destroyed target reaches
            // the null branch.
            if (this.FollowFlag && this.Follow == null)
            {
                // The target was destroyed while the rocket was homing.
                this.Explosion();
            }
            else if (this.FollowFlag && !this.Follow.active)
            {
                // The target still exists but has been deactivated, so the rocket detonates
                // instead of chasing it.
                this.Explosion();
            }
            else if (this.Follow == null && this.Rocket.active) 
             {
                 // Reached when the rocket is out but no target is held, such as after TurnEnd
                 // clears Follow mid-flight; this case also spawns the pooled "AirExplode 1"
                 // effect.
                 ObjectPoolManager.Instance.Acquire("AirExplode 1", this.Rocket.transform.position, Quaternion.identity);
                 this.Explosion();
             }
			
		}
        // --------------------------------------------------------------------
        private void FixedUpdate()
        {
            if (this.FollowFlag && this.Follow != null && this.Follow.active)
            {

                Vector3 direction = this.Follow.transform.position - this.Rocket.gameObject.transform.position;
                // Atan2 gives the signed angle (-180 to 180), so a target below the rocket is faced
                // too.
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                Quaternion target = Quaternion.AngleAxis(angle, Vector3.forward);
                // Inside FixedUpdate, Time.deltaTime is the fixed step, so a 0.02 s step gives 2,
                // which Slerp clamps to 1; the rocket snaps to face the target each step.
                this.Rocket.transform.rotation = Quaternion.Slerp(this.Rocket.transform.rotation, target, Time.deltaTime * 100);

                // MoveTowards never overshoots. With RocketSpeed 5 and a 0.02 s step, the rocket
                // closes 0.1 units per step.
                this.Rocket.transform.position = Vector3.MoveTowards(this.Rocket.gameObject.transform.position, this.Follow.transform.position, this.RocketSpeed * Time.deltaTime);
            }
        }
        // --------------------------------------------------------------------
		protected void OnDrawGizmosSelected()
		{
            // Draws the same fan that UpdateRadarField computes, from the current position, for
            // the editor view.
            float   _x              =   this.transform.position.x - (this.RootWidth / 2);
            Vector3 TargetPoint     =   new Vector3();
            for (int radarIteration = 0; radarIteration < this.DetectionSensitivity; radarIteration++)
            {
                TargetPoint.x       =   _x;
                TargetPoint.y       =   this.transform.position.y + 50f;
                _x                  +=  this.RootWidth / this.DetectionSensitivity;
                Debug.DrawRay(this.transform.position, TargetPoint-this.transform.position, Color.red);
            }
        }
        // --------------------------------------------------------------------
        protected void UpdateRadarField()
        {
            // Worked example with RootWidth 2 and DetectionSensitivity 5: the endpoint x values
            // are pos.x −1, −0.6, −0.2, 0.2 and 0.6. The step is 0.4, so the last ray stops short
            // of pos.x + 1.
            float   _x              =   this.transform.position.x - (this.RootWidth / 2);
            Vector3 TargetPoint     =   new Vector3();
            for (int radarIteration = 0; radarIteration < this.DetectionSensitivity; radarIteration++)
            {
                TargetPoint.x       =   _x;
                TargetPoint.y       =   this.transform.position.y + 50f;
                _x                  +=  this.RootWidth / this.DetectionSensitivity;
                this.Area.Add(TargetPoint - this.transform.position);
            }
            
        }
        // --------------------------------------------------------------------
        protected void TurnBegin()
        {
            // Only a CPU turn turns the radar on; other turns leave its state as it was.
            if (PlayersTurnBasedController.CurrentPlayer.TeamName == "CPU")
            {
                this.RadarIsOn  =   true;
                this.RadarSound.Play();
                this.Animator.SetBool("Radar Active", this.RadarIsOn);
            }
        }
        // --------------------------------------------------------------------
        protected void TurnEnd()
        {
            // TurnBased raises the end event before it advances the player, so CurrentPlayer here
            // is still the player whose turn is ending. Clearing Follow while the rocket is active
            // makes Update detonate it on the next frame.
            if (PlayersTurnBasedController.CurrentPlayer.TeamName == "CPU")
            {
                this.RadarIsOn  =   false;
                this.FollowFlag =   false;
                this.Follow     =   null;
                this.RadarSound.Stop();
                this.Animator.SetBool("Radar Active", this.RadarIsOn);
            }
        }
        // --------------------------------------------------------------------
        public	void	OnTriggerEnter2DExternal(Collider2D collision)
        {
            // Any trigger contact detonates an active rocket, whatever collider it was.
            if (this.Rocket.active)
            {
                this.Explosion();
            }
                
        }
        // --------------------------------------------------------------------
        public void PrepairForShoot(GameObject _follow)
        {
            this.Rocket.active = true;
            // Points the rocket straight up, 90° about Z, before it rises.
            this.Rocket.transform.rotation = Quaternion.Euler(0, 0, 90);
            TweenFactory.Tween("S400_start", RocketDeactivatePosition, RocketActivatePosition, 0.2f, TweenScaleFunctions.Linear, (t) =>
            {
                this.Rocket.transform.localPosition = t.CurrentValue;
            },
            (t) =>
            {
                // Runs when the 0.2 s linear rise ends; only then does steering begin.
                this.Shoot();
            });
            // Set in the same call that activates the rocket, so Update never sees an active
            // rocket without a target during the rise.
            this.Follow = _follow;
        }
        public void Shoot()
        {
            this.FollowFlag = true;
        }
        private void Explosion()
        {
            // Follow is left set. The scan therefore stays paused until the target object is
            // destroyed or TurnEnd clears it.
            this.FollowFlag = false;
            this.Rocket.active = false;
            this.Rocket.transform.position = this.RocketDeactivatePosition;
            this.UsedCounter--;
            // With MaxUse 5, the fifth detonation brings the counter to 0 and triggers "Destroy".
            if (this.UsedCounter <= 0)
            {
                this.Animator.SetTrigger("Destroy");
            }
        }
        public void OnDisable()
        {
            
        }
        public void Destroy()
        {
            this.S400_Part1.active = false;
            this.S400_Part2.active = false;
            // A one-second tween from 0 to 1 with an empty progress callback, used only as a timer
            // before the cleanup below.
            TweenFactory.Tween("S400_Destroy", 0f, 1, 1f, TweenScaleFunctions.Linear, empty => { },
                (t) =>
                {
                    this.gameObject.transform.Find("Destroy").Find("2D_Firework_01").gameObject.active = false;
                    this.gameObject.transform.Find("Destroy").Find("2D_Fire_02_Loop").gameObject.active = false;

                    this.FollowFlag = false;
                    this.Rocket.active = false;
                    this.Rocket.transform.position = this.RocketDeactivatePosition;

                    // Deactivating the object runs OnEnable again when it is next enabled, which
                    // restores the parts and charges.
                    this.gameObject.active = false;
                });
        }
	}
}
