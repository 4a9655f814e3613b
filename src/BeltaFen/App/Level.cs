/*
 * Per-level settings, serialized so they can be edited in the Unity inspector: wind range and
 * power, how many mexicans appear and must cross, their pacing, starting weapons, play areas and
 * wave timing. SetWindDirection picks a random WindDirection in the range, and WindDirectionVector
 * turns it into a horizontal force.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BeltaFen.App.Game.Players;

namespace BeltaFen.App
{
    [Serializable]
    public class Level
    {
        [Header("Wind Settings")]
        public float WindDirectionMin = -.5f;
        public float WindDirectionMax = 5;
        public float WindPower = 1;

        [Header("Mexicans Settings")]
        public int NumberOfMexican = 20;
        public int TotalNumberOfMexicanWhoPassBorder = 5;
        public float PauseBetweenMexicans = 10f;

        [Header("Arsenal")]
        public List<Weapon> StartWeapons = new List<Weapon>();

        public string Name = String.Empty;
        public Rect LevelArea = new Rect(0, 0, 0, 0);
        public Rect PlayersArea = new Rect(0, 0, 0, 0);

        public int ID = 1;
        public float WindDirection;
        public float StartDelay;
        public float WavePause;
        public int MexicanInWave;

        public Vector2 WindDirectionVector
        {
            // The sign is flipped and scaled by WindPower, with no vertical part; e.g.
            // WindDirection 2 and WindPower 1.5 give (-3, 0).
            get { return new Vector2(WindDirection * -1 * WindPower, 0); }
        }

        public float SetWindDirection()
        {
            // Stores the drawn value so WindDirectionVector reads the same wind until this is
            // called again.
            WindDirection = UnityEngine.Random.RandomRange(WindDirectionMin, WindDirectionMax);
            return WindDirection;
        }
    }
}
