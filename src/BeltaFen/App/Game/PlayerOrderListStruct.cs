/*
 * The turn sequence plus the current position in it, which is -1 before any turn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeltaFen.App.Game
{
    public class PlayerOrderListStruct
    {
        public List<PlayerItemStruct> Players = new List<PlayerItemStruct>();
        public int OrderIndex = -1;
    }
}
