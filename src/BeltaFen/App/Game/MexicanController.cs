/*
 * Counts come in through Mexican calling PassBorder and incrementing TotalMexicansDie. Disabling
 * its own object is how Update hands off to OnDisable. OnDisable compares crossings plus the
 * player's GreenCard with the level's goal and calls GameCircle.OnGameOver.
 */
using System;
using UnityEngine;

namespace BeltaFen.App.Game
{
    /// <summary>
    /// Spawns runners in waves and decides the result when all have been spawned and every one has
    /// died or crossed.
    /// </summary>
    public class MexicanController : MonoBehaviour
    {
        public static MexicanController Instance;

        public enum MexicanEventEnum
        {
            DIE,
            CROSS_BORDER,
        };

        public System.Action<MexicanEventEnum> MexicanEvent;

        public int TotalMexicans;

        public int TotalMexicansPassBorder;
        public int TotalMexicansDie;

        protected float NextMexicanTime;
        [HideInInspector]
        public int TotalCreatedMexicans;
        protected float Pause;

        protected GameObject StartPosition;

        protected int SpawnedInWave;
        protected float WavePauseCounter;

        public GameObject LastMexican;

        public MexicanController()
        {
            Instance = this;
        }

        /// <summary>
        /// GameCircle's constructor sets the Instance read here, so LevelSettings is reachable
        /// during Awake.
        /// </summary>
        void Awake()
        {
            NextMexicanTime = GameCircle.Instance.LevelSettings.StartDelay;
            TotalMexicans = GameCircle.Instance.LevelSettings.NumberOfMexican;

            StartPosition = gameObject.transform.Find("Start Point").gameObject;

            SpawnedInWave = 0;
        }

        private void OnDisable()
        {
            try
            {
                // A win needs crossings plus saved GreenCard to reach the goal: with a goal of 10,
                // 7 crossings and 3 green cards win, 6 and 3 lose.
                if (TotalMexicansPassBorder + GameCircle.Instance.PlayerData.GreenCard >= GameCircle.Instance.LevelSettings.TotalNumberOfMexicanWhoPassBorder)
                    GameCircle.Instance.OnGameOver("Human");
                else
                    GameCircle.Instance.OnGameOver("CPU");
            }
            catch (Exception)
            {
                
            }
        }
        
        void Update()
        {
            try
            {

                // While StopTime is set nothing spawns and the round cannot end.
                if (AirSupport.Instance.StopTime)
                    return;
                // Spawning is finished; the round ends only once every spawned runner has left
                // play, whether it died or crossed.
                if (TotalCreatedMexicans >= TotalMexicans)
                {
                    if (TotalMexicansPassBorder + TotalMexicansDie >= TotalCreatedMexicans)
                    {
                        gameObject.active = false;
                    }
                    return;
                }

                if (SpawnedInWave < GameCircle.Instance.LevelSettings.MexicanInWave)
                {
                    // Spawns when the timer goes below zero; each spawn also refills
                    // WavePauseCounter, so the wave pause counts from the last Mexican of the
                    // wave.
                    if (NextMexicanTime < 0)
                    {
                        LastMexican = ObjectPoolManager.Instance.Acquire("Mexican", StartPosition.transform.position, Quaternion.identity);
                        TotalCreatedMexicans++;
                        NextMexicanTime = GameCircle.Instance.LevelSettings.PauseBetweenMexicans;

                        SpawnedInWave++;

                        WavePauseCounter = GameCircle.Instance.LevelSettings.WavePause;
                    }

                    NextMexicanTime -= Time.deltaTime;
                }
                else
                {
                    // NextMexicanTime is not counted down here, so the gap between waves is
                    // WavePause plus PauseBetweenMexicans: with 3 per wave, 0.5 s and 2 s, spawns
                    // come 0.5 s apart, then about 2.5 s pass before the next wave.
                    WavePauseCounter -= Time.deltaTime;
                    if (WavePauseCounter < 0)
                        SpawnedInWave = 0;
                }
            }
            catch (Exception e)
            {
                // Errors are appended to the debug text instead of stopping the controller.
                DebugMode.Instance.error += e.Message;
            }
        }
        
        public void ReleaseTheDonkey()
        {
            var donkey = ObjectPoolManager.Instance.Acquire("Mad Donkey", StartPosition.transform.position, Quaternion.identity);
            Camera2D.Follow(donkey);
        }

        public void PassBorder(GameObject _mexican)
        {
            TotalMexicansPassBorder++;
            // The object goes back to the pool before CROSS_BORDER fires and 100 is passed to
            // SetScore.
            ObjectPoolManager.Instance.Release(_mexican);
            if (MexicanEvent != null)
                MexicanEvent(MexicanEventEnum.CROSS_BORDER);
            BeltaFen.GUI.Game.Instance.SetScore(100);
        }
    }
}
