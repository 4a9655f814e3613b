/*
 * Base for both player kinds: it holds health with its animated energy bar, the named voice lines,
 * and a per-turn countdown. Update counts down only while this object is the controller's current
 * player, and ends the turn when time runs out and the virtual aim is not in use. SetHealth drives
 * the bar and, at 0, hands death to the Human component of this player's item, which Start looks
 * up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DigitalRuby.Tween;

namespace BeltaFen.App
{

    /// <summary>
    /// Pairs a voice-line name with its clip; Say finds lines by Name.
    /// </summary>
    [Serializable]
    public class CharacterTalk
    {
        public string Name;
        public AudioClip AudioClip;
    }


    public class Players : MonoBehaviour
    {
        public string Name = string.Empty;
        public float Health= 100;
        /// <summary>
        /// When true, Awake does not look up the energy bar.
        /// </summary>
        public bool Indestructible;
        public List<CharacterTalk> CharacterTalk = new List<CharacterTalk>();

        private AudioSource AudioSourceTalk;
        private SpriteRenderer EnergySpriteRenderer;
        /// <summary>
        /// Width of the energy bar at 100 health, read once in Awake.
        /// </summary>
        protected float EnergySpriteRendererHealthSize;
        protected Game.PlayerItemStruct PlayerItem;
        /// <summary>
        /// Seconds allowed per turn.
        /// </summary>
        protected float TurnTime = 40f;

        // Counter that is decreased every frame by Time.deltatime.
        protected float TurnTimeCounter = 0f;

        protected void Awake()
        {
            AudioSourceTalk = this.gameObject.GetComponent<AudioSource>();

            // Cache handles for the object that we need to modify after that every frame.
            if (Indestructible == false)
            {
                EnergySpriteRenderer = this.gameObject.transform.Find("GUI").Find("Enegry").GetComponent<SpriteRenderer>();
                EnergySpriteRendererHealthSize = EnergySpriteRenderer.size.x;
            }
        }

        protected void Start()
        {
            // Looks up this object's entry in the turn controller; SetHealth needs it for the
            // death call.
            this.PlayerItem = Game.PlayersTurnBasedController.Find(gameObject);
        }

        protected void Update()
        {
            if (Game.PlayersTurnBasedController.CurrentPlayer == null) return;

            if (Game.PlayersTurnBasedController.CurrentPlayer.Player.Equals(this.gameObject))
            {
                TurnTimeCounter -= Time.deltaTime;

                if (TurnTimeCounter < 0f && !Game.Players.Components.VirtualAimController.Instance.IsActive)
                {
                    // In tutorial mode the counter is not reset, so this check repeats every frame
                    // and the turn never times out.
                    if (Game.GameCircle.Instance.Tutorial) return;
                    TurnTimeCounter = TurnTime;
                    Camera2D.EnableManualDrag = false;
                    Game.GameCircle.Instance.TurnBasedEngine.TurnEnd();
                }
            }
        }

        public void OnTurnBegin()
        {
            // Unless this has run, the counter starts at 0, and the first frame as current player
            // already counts as out of time.
            TurnTimeCounter = TurnTime;
        }

        public void OnTurnEnd()
        {

        }

        public void SetHealth(float new_health)
        {
            float old_health = this.Health;
            Health = new_health;

            // Only negative values are clamped; a value above 100 is kept.
            if (Health < 0) Health = 0;

            TweenFactory.Tween(this.name + "_health_change", old_health, Health, .5f, TweenScaleFunctions.Linear,
                (t) =>
                {
                    // Width scales with health. Example: a full width of 2 at 50 health gives 50 ×
                    // (2 / 100) = 1.
                    EnergySpriteRenderer.size = new Vector2(t.CurrentValue * (EnergySpriteRendererHealthSize / 100), EnergySpriteRenderer.size.y);
                },
                null);

            if (Health == 0)
            {
                // Death goes through the Human component of the player item, for either player
                // kind.
                PlayerItem.Components.Human.Die();
            }
        }

        public void DecreaseHealth(float _amount)
        {
            SetHealth(this.GetHealth() - _amount);
        }

        /// <summary>
        /// Talk
        /// 
        /// call gameObject.Say("Welcome");
        /// </summary>
        /// <param name="_name"></param>
        public void Say(string _name)
        {
            // FindLast means the last entry with a matching name wins; an unknown name plays
            // nothing.
            var Talk = this.CharacterTalk.FindLast(t => t.Name == _name);
            if (Talk != null)
            {
                // Play restarts the shared source with the new clip, cutting off any line still
                // playing.
                AudioSourceTalk.clip = Talk.AudioClip;
                AudioSourceTalk.Play();
            }
        }

        /// <summary>
        /// Talk with delay
        /// 
        /// call gameObject.Say("Welcome", 1f);
        /// </summary>
        /// <param name="_name"></param>
        /// <param name="_delay"></param>
        public void Say(string _name, float _delay)
        {
            var Talk = this.CharacterTalk.FindLast(t => t.Name == _name);
            if (Talk != null)
            {
                AudioSourceTalk.clip = Talk.AudioClip;
                AudioSourceTalk.PlayDelayed(_delay);
            }
        }

        protected float GetHealth()
        {
            return this.Health;
        }
    }
}
