using UnityEngine;

namespace BeltaFen.App.Game.Props
{
    /// <summary>
    /// One cloud moved by Clounds: its object and its sprite, whose width decides when it wraps.
    /// </summary>
    public struct CloudStruct
    {
        public GameObject GameObject;
        public SpriteRenderer SpriteRenderer;
    }
}
