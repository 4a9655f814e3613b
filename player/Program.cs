// The start: stands in for the Unity player. Loads "Main Menu" and reads commands (one a line) from standard input.
using System;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static void Main()
        {
            Engine.SceneBuilder = Scenes.Build;
            Engine.LoadScene("Main Menu");
            Engine.Frame(1f / 60f);   // the first frame (Start) runs before any input, as in Unity
            Commands.Run(Console.In, Console.Out);
        }
    }
}
