/*
 * A pooled donkey hazard that kicks off a layer-11 wall and leaves the game when it reaches layer
 * 18. OnEnable re-arms Trigger, hides DamageArea and plays the call sound. Hitting the wall turns
 * Trigger off, makes the body kinematic and starts the "Hit Wall" animation. The Spine "kick on
 * wall" event then restores a dynamic body and enables DamageArea, and "on ground" plays the jump
 * sound. Reaching layer 18 releases the donkey to the pool and ends the turn.
 */
using DigitalRuby.Tween;
using Spine.Unity;
using UnityEngine;

public class MadDonkey : MonoBehaviour
{
    public AudioClip Call;
    public AudioClip Run;
    public AudioClip Hit;
    public AudioClip Jump;

    private Rigidbody2D Rigidbody2D;
    private Animator Animator;
    private AudioSource AudioSource;

    private SkeletonAnimation SkeletonAnimation;

    private GameObject DamageArea;
    private GameObject Trigger;



    private void Awake()
    {
        SkeletonAnimation = GetComponent<SkeletonAnimation>();

        Rigidbody2D = GetComponent<Rigidbody2D>();
        Animator = GetComponent<Animator>();
        AudioSource = GetComponent<AudioSource>();

        DamageArea = gameObject.transform.Find("Damage Area").gameObject;
        Trigger = gameObject.transform.Find("Trigger").gameObject;
    }

    private void OnEnable()
    {
        Trigger.active = true;
        DamageArea.active = false;

        AudioSource.clip = Call;
        AudioSource.Play();

        // After the 1 s call sound, switches to the looping run sound, unless the wall was hit
        // first (its sound plays then).
        TweenFactory.Tween("Donkey call", 0, 1f, 1.0f, TweenScaleFunctions.Linear, null, (t) =>
        {
            if (!Trigger.active)
                return;
            AudioSource.clip = Run;
            AudioSource.loop = true;
            AudioSource.Play();
        });
    }


    void Start()
    {
        // Start runs once per instance, so re-enabling a pooled donkey does not subscribe
        // HandleEvent twice.
        SkeletonAnimation.AnimationState.Event += HandleEvent;
    }

    private void Update()
    {

    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Trigger.active also works as a one-shot flag: the first wall contact turns it off, so
        // later wall contacts in the same life are ignored.
        if (collision.gameObject.layer == 11 && Trigger.active == true)
        {
            Trigger.active = false;
            Rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
            Animator.SetTrigger("Hit Wall");

            AudioSource.clip = Hit;
            AudioSource.loop = false;
            AudioSource.Play();

            // The puff spawns at DamageArea's position, and that area stays inactive until the
            // Spine kick event turns it on.
            ObjectPoolManager.Instance.Acquire( "MadDonkeyPuff", DamageArea.transform.position, Quaternion.identity);
        }

        if (collision.gameObject.layer == 18)
        {
            BeltaFen.Camera2D.Unfollow(gameObject);
            ObjectPoolManager.Instance.Release(gameObject);
            BeltaFen.App.Game.GameCircle.Instance.TurnBasedEngine.TurnEnd();
        }

    }

    void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        switch (e.Data.Name)
        {
            case "kick on wall":
                Rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
                DamageArea.active = true;

                break;
            case "on ground":
                AudioSource.clip = Jump;
                AudioSource.loop = false;
                AudioSource.Play();

                break;

        }
    }

}
