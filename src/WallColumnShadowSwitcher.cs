using UnityEngine;

/// <summary>
/// Each frame casts an upward ray against layer 11 only, starting RayCastOffset below the object
/// and running RayCastDistance long. It sets the animator bool named by AnimatorKey to true on a
/// hit and false otherwise, so the animation tracks the result frame by frame.
/// </summary>
public class WallColumnShadowSwitcher : MonoBehaviour
{
	//---------------------------------------------------------------------
	// Public
	//---------------------------------------------------------------------
	// --------------------------------------------------------------------
    public Animator Animator;
    public Vector3  RayCastOffset;
    public float    RayCastDistance;
    public bool     ShowDebug;
    public string   AnimatorKey =   "LeftWallOnGround";
    // --------------------------------------------------------------------
    private void Start()
    {
        
    }
    // --------------------------------------------------------------------
    private void Update()
    {
        RaycastHit2D    ray = Physics2D.Raycast(this.transform.position - this.RayCastOffset, Vector2.up, this.RayCastDistance, 1 << 11);
        if (ray.collider != null)
        {
            this.Animator.SetBool(this.AnimatorKey, true);
        }
        else
        {
            this.Animator.SetBool(this.AnimatorKey, false);
        }
    }
}
