// The game as the Unity project holds it: the scenes in build order and the prefabs that the code
// loads, built in code. No game logic lives here.
using UnityEngine;
using static Player.Build;

namespace Player
{
    public static class Game
    {
        static bool s_Done;

        /// <summary>Registers the scenes and prefabs once per process.</summary>
        public static void Setup()
        {
            if (s_Done) return;
            s_Done = true;
            Engine.RegisterScene("InitSetting", InitSetting);
            Engine.RegisterScene("Start", Start);
            Engine.RegisterScene("Main", MainScene);
        }

        /// <summary>Scene 0: the first start copies the setting files and restarts; later starts go to scene 1.</summary>
        static void InitSetting()
        {
            Camera("Main Camera");
            Obj("Framework_InitSetting").AddComponent<Framework_InitSetting>();
        }

        /// <summary>Scene 1: the splash, on to "Main" after 2 s.</summary>
        static void Start()
        {
            Camera("Main Camera");
            GameObject splash = Obj("Start");
            StartAll start = splash.AddComponent<StartAll>();
            start.warning = Obj("warning", splash, 0, -3);
            start.warning.AddComponent<MeshRenderer>();
            start.DRAVALIX = Obj("DRAVALIX", splash, 0, 1);
            start.DRAVALIX.AddComponent<MeshRenderer>();
            start.verText = Text("verText", splash, "V1.0", 6, -4.5f);
        }

        /// <summary>Scene 2: the framework and the game.</summary>
        static void MainScene()
        {
            Camera("Main Camera");
        }
    }
}
