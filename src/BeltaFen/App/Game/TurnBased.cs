/*
 * Turn sequencer owned by GameCircle. It forwards the Start, Update and FixedUpdate calls to the
 * movement component. TurnEnd raises OnTurnEndEvent, waits Pause_Between_Turns plus any extra
 * pause that was requested, then either calls air support or starts the next turn. TurnBegin sets
 * the wind, advances the player, points the camera at that player and then raises
 * OnTurnBeginEvent. End subscribers therefore see the outgoing player and begin subscribers see
 * the new one.
 */
using UnityEngine;
using System;

namespace BeltaFen.App.Game
{
    public class TurnBased
    {
        private GameCircle Parent;
		// --------------------------------------------------------------------
        public  Action      OnTurnBeginEvent;
        public  Action      OnTurnEndEvent;
        /// <summary>
        /// An extra delay added to the next pause only. For example, a setting of 2 s plus
        /// SetPauseBeforeTurnEnd(1.5) gives 3.5 s; the value is reset to 0 when the pause ends.
        /// </summary>
        protected float     PauseBeforeTurnEndOnDemand;
	    // --------------------------------------------------------------------
        public void Awake(GameCircle _parent)
        {
            this.Parent     =   _parent;
            PlayersTurnBasedController.GrabAllPlayers();
        }
	    // --------------------------------------------------------------------
        public void Start()
        {
            Players.Components.Movement.Start();
        }
	    // --------------------------------------------------------------------
        public void Update()
        {
            Players.Components.Movement.Update();
        }
	    // --------------------------------------------------------------------
        public void FixedUpdate()
        {
            Players.Components.Movement.FixedUpdate();
        }
	    // --------------------------------------------------------------------
        public void TurnBegin()
        {
            this.Parent.LevelSettings.SetWindDirection();
            PlayersTurnBasedController.NextPlayer();
            Camera2D.Follow(PlayersTurnBasedController.CurrentPlayer.Player);
            // A delegate with no subscribers is null, so it is checked before it is invoked.
            if (this.OnTurnBeginEvent != null)
            {
                this.OnTurnBeginEvent();
            }
        }
	    // --------------------------------------------------------------------
        public void TurnEnd()
        {
            if (this.OnTurnEndEvent != null)
            {
                this.OnTurnEndEvent();
            }
            
            DigitalRuby.Tween.TweenFactory.Tween("Pause_Between_Turns", 0f, 1f, GameCircle.Instance.Settings.Pause_Between_Turns + PauseBeforeTurnEndOnDemand, DigitalRuby.Tween.TweenScaleFunctions.Linear, 
                empty => { },
                (t)=>
                {
                    this.PauseBeforeTurnEndOnDemand    =   0f;
                    // TurnBegin is called only in the else branch; when air support is called,
                    // this method does not start the next turn.
                    if (AirSupport.Instance.CallOrNot())
                    {
                        AirSupport.Instance.CallAirSupport();
                    }

                    else
                    {
                        this.TurnBegin();
                    }
                   
                });
        }
	    // --------------------------------------------------------------------
        public void SetPauseBeforeTurnEnd(float _sec)
        {
            // The pause length is read when TurnEnd starts its tween, so this must be called
            // before TurnEnd to take effect.
            this.PauseBeforeTurnEndOnDemand =   _sec;
        }
	    // --------------------------------------------------------------------
    }
}
