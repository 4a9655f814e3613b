// Scene names → code-built scenes (the Unity scene files are not among the sources).
using BeltaFen.App;

namespace Player
{
    public static class Scenes
    {
        public static bool Build(string name)
        {
            if (name == "Main Menu") { MainMenuScene.Build(); return true; }
            if (name == "Tutorial") { TutorialScene.Build(); return true; }
            var level = Level(name);
            if (level == null) return false;
            LevelScene.Build(level);
            return true;
        }

        // Whether Build knows the name (the `scene` command checks first, so an unknown name keeps the scene).
        public static bool Has(string name) => name == "Main Menu" || name == "Tutorial" || Level(name) != null;

        static LevelDBStruct Level(string name)
        {
            for (int i = 1; i <= 18; i++)
                if (LevelDB.GetLevel(i)?.SceneName == name) return LevelDB.GetLevel(i);
            return null;
        }
    }
}
