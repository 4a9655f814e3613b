/*
 * A breakable hazard. When an object on layer 14 or 15 whose tag does not contain "Tramp" enters
 * its trigger, it shows its Effect child and calls SetScore(500). It then hides its sprite partway
 * through a two-second tween and deactivates itself. OnEnable restores the sprite and hides the
 * effect so the wire can be reused.
 */
using DigitalRuby.Tween;
using UnityEngine;

public class BarbedWire : MonoBehaviour
{
    protected GameObject Effect;
    protected SpriteRenderer SpriteRenderer;
 
    private void Awake()
    {
        Effect = gameObject.transform.Find("Effect").gameObject;
        SpriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        Effect.active = false;
        SpriteRenderer.enabled = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (
            collision.gameObject.layer == 14 || 
            collision.gameObject.layer == 15
        ) {
            if (collision.tag.Contains("Tramp")) {
                return;
            }
            Effect.active = true;
            BeltaFen.GUI.Game.Instance.SetScore(500);
            // when the animation finishes remove this element (keyed by this wire, so breaking
            // another one does not stop it)
            TweenFactory.Tween(gameObject, 0f, 2f, 2f, TweenScaleFunctions.Linear,
                (t) => {
                    // The tween runs linearly from 0 to 2 over 2 seconds, so the sprite hides
                    // about 0.5 s in.
                    if (t.CurrentValue > 0.5f) {
                        SpriteRenderer.enabled = false;
                    }
                },
                (t) => {
                    Effect.active = false;
                    gameObject.active = false;
                }
            );
        }
    }
}
