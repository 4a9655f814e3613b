using UnityEngine;

namespace BeltaFen.App.Game
{
    /// <summary>
    /// Shared by reference between the team lists and the order list, so Remove and SkipTurn
    /// changes affect both.
    /// </summary>
    public class PlayerItemStruct
    {
        /// <summary>
        /// Player Game Object
        /// </summary>
        public GameObject Player;
        /// <summary>
        /// Player Components
        /// </summary>
        public PlayerComponents Components;
        /// <summary>
        /// When count reaches to 0, that's the turn to play again
        /// </summary>
        public int SkipTurn;
        /// <summary>
        /// Team name, two options: Human or CPU
        /// </summary>
        public string TeamName;
        /// <summary>
        /// Is the player initialized
        /// </summary> 
        public bool IsReady;
    }
}
