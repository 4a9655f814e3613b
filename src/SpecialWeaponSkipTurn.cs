/*
 * A pooled special weapon that flies along a parabola from where it was enabled to the first
 * player of "Team2". Each enable rolls whether it hits, and a miss shifts the aim point by (5,
 * 15). FixedUpdate advances a 0–1 progress value and samples the arc. Near the end, a hit plays an
 * effect, moves the camera to the target, feeds the CPU a hot pepper or tortilla and releases the
 * weapon after one second. A miss ends the turn and releases it at once.
 */
using BeltaFen;
using BeltaFen.App.Game;
using UnityEngine;
using DigitalRuby.Tween;
using BeltaFen.App;

public class SpecialWeaponSkipTurn : MonoBehaviour
{
	//---------------------------------------------------------------------
	// Public
	//---------------------------------------------------------------------
	// --------------------------------------------------------------------
    public  WeaponDefine Type;
    /// <summary>
    /// Added to the target's position to set the aim point.
    /// </summary>
    public  Vector3     TargetOffset    =   Vector3.zero;
    /// <summary>
    /// Flight time in seconds: progress grows by deltaTime / Speed, so Speed 2 reaches 0.99 after
    /// about 1.98 s.
    /// </summary>
    public  float       Speed           =   2f;
    /// <summary>
    /// Spin in degrees per second about −Z.
    /// </summary>
    public  float		Torque			=	0.25f;
    /// <summary>
    /// Peak lift of the arc above the straight line, reached at progress 0.5.
    /// </summary>
    public  float       Height          =   10f;
    /// <summary>
    /// Random percent
    /// </summary>
    [Range(0, 100)]
    public  int         Probability     =   50;
	//---------------------------------------------------------------------
	// Protected
	//---------------------------------------------------------------------
	// --------------------------------------------------------------------
    protected GameObject    Target;
    protected Vector3       StartPosition;
    protected float         TimeTravelCounter;
    protected bool			ExplodeFlag;
    protected GameObject    Effect;
    protected SpriteRenderer    SpriteRenderer;
    protected bool          WillHit;
	//---------------------------------------------------------------------
	// Protected
	// --------------------------------------------------------------------
	protected  Vector3     MissOffset    =   Vector3.zero;
	// --------------------------------------------------------------------
	protected void Awake()
	{
	    // The target is resolved once in Awake, so a pooled reuse keeps aiming at the same player
	    // object.
	    this.Target         =   PlayersTurnBasedController.GetFirstPlayerFromTeam("Team2").Player;
	    this.Effect         =   this.gameObject.transform.Find("Effect").gameObject;
	    this.SpriteRenderer =   this.GetComponent<SpriteRenderer>();
	}
    // --------------------------------------------------------------------
    private void OnEnable()
    {
        this.StartPosition  =   this.transform.position;
        this.MissOffset         =   Vector3.zero;
        this.ExplodeFlag        =   false;
        this.Effect.active      =   false;
        this.SpriteRenderer.enabled  =   true;
        this.TimeTravelCounter  =   0;
        // Random.Range with ints excludes 100, so values run 0 to 99. The < test makes
        // Probability 50 hit 50 times out of 100; 100 always hits and 0 never does.
        int roll                =   Random.Range(0, 100);
        if (roll < this.Probability)
        {
            this.WillHit    =   true;
        }
        else
        {
            this.WillHit    =   false;
        }

        if (!this.WillHit)
        {
            // A fixed shift up and to the right, so a miss lands away from the target.
            this.MissOffset     +=  new Vector3(5f, 15f);
        }
        
    }
    // --------------------------------------------------------------------
    private void FixedUpdate()
    {
        // Once it has exploded or missed, the weapon stops moving.
        if (this.ExplodeFlag)
            return;
        
        this.TimeTravelCounter += Time.deltaTime / this.Speed;
	    
		if (this.TimeTravelCounter >= 0.99f)
		{
		    if (this.WillHit)
		    {
                this.Explode();
		    }
		    else
		    {
		        this.Miss();
		    }
		}


	     // The target is re-read every step, so the arc follows a moving target; this line still
	     // runs on the final step after Explode or Miss.
	     this.transform.position = this.SampleParabola(this.StartPosition, this.Target.transform.position + this.TargetOffset +this.MissOffset, this.Height, this.TimeTravelCounter);
	     this.transform.Rotate(new Vector3(0, 0, -1) * this.Torque * Time.deltaTime);
    }
	// --------------------------------------------------------------------
	protected void Explode()
	{
		this.ExplodeFlag                =   true;
		this.SpriteRenderer.enabled     =   false;
        this.Effect.active              =   true;

        Camera2D.Unfollow(this.gameObject);
	    Camera2D.Follow(PlayersTurnBasedController.GetFirstPlayerFromTeam("Team2").Player);
        if (this.Type == WeaponDefine.HOTPEPPER)
        {
            // Only these two types apply an effect to the CPU; any other type only shows the
            // explosion.
            PlayersTurnBasedController.GetFirstPlayerFromTeam("Team2").Components.CPU.EatHotPepper();
        }
        else if (this.Type == WeaponDefine.TORTILLA)
        {
            PlayersTurnBasedController.GetFirstPlayerFromTeam("Team2").Components.CPU.EatTortilla();
        }

        // A one-second timer keeps the weapon alive so its explosion effect can play before
        // release.
        TweenFactory.Tween("SpecialWeaponSkipTurn", 0f, 1, 1f, TweenScaleFunctions.Linear, empty => { },
		    (t) =>
		    {
		        ObjectPoolManager.Instance.Release(this.gameObject);
            });
	    
	}
    // --------------------------------------------------------------------
    protected void Miss()
    {
        this.ExplodeFlag                =   true;
        this.SpriteRenderer.enabled     =   false;

        Camera2D.Unfollow(this.gameObject);
        // Only the miss path ends the turn here; Explode does not call TurnEnd.
        GameCircle.Instance.TurnBasedEngine.TurnEnd();

        ObjectPoolManager.Instance.Release(this.gameObject);
    }
    // --------------------------------------------------------------------
	private Vector3 SampleParabola(Vector3 start, Vector3 end, float height, float t)
	{
		if(Mathf.Abs(start.y - end.y) < 0.1f)
		{
			//start and end are roughly level, pretend they are - simpler solution with less steps
			Vector3 travelDirection = end - start;
			Vector3 result = start + t * travelDirection;
			// Sine peaks at the midpoint. With start (0,0), end (10,0), height 10 and t 0.5, the
			// result is (5,10).
			result.y += Mathf.Sin(t * Mathf.PI) * height;
            return result;
		}
		else
		{
			//start and end are not level, gets more complicated
			Vector3 travelDirection = end - start;
			Vector3 levelDirection = end - new Vector3(start.x, end.y, start.z);
			// The axis perpendicular to the vertical plane that holds the path.
			Vector3 right = Vector3.Cross(travelDirection, levelDirection);
			// Lies in that plane, perpendicular to the path. If start and end share x and z, it is
			// zero and the weapon flies in a straight line.
			Vector3 up = Vector3.Cross(right, travelDirection);
			if(end.y > start.y)
			{
				// For example, with start (0,0) and end (10,5), up comes out as (250,−500); the
				// flip makes it point upward, so the arc always bulges up.
				up = -up;
			}
			Vector3 result = start + t * travelDirection;
			result += ((Mathf.Sin(t * Mathf.PI) * height) * up.normalized);
            return result;
		}
	}
}
