// Scene names → code-built scenes (the Unity scene files are not among the sources).
using BeltaFen.App;

namespace Player
{
    public static class Scenes
    {
        public static bool Build(string name)
        {
            if (name == "Main Menu") { MainMenuScene.Build(); return true; }
            // TODO(H7): replace with `{ TutorialScene.Build(); return true; }` once player/TutorialScene.cs exists.
            if (name == "Tutorial") return false;
            for (int i = 1; i <= 18; i++)
            {
                var level = LevelDB.GetLevel(i);
                if (level != null && level.SceneName == name) { LevelScene.Build(level); return true; }
            }
            return false;
        }
    }
}
