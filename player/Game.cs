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
            AndroidSide.IOBoard.Install();
            AndroidSide.SerialBoard.Install();
            AndroidSide.DevNodeManager.Install();
            ZLB.ZLBCOM.Install();
            Framework.Register();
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
            GameObject manager = Obj("GameManager");
            GameManager game = manager.AddComponent<GameManager>();
            game.backState = Framework.Root;
            game.myCamera = new[] { Camera("Camera0").gameObject, Camera("Camera1", null, "Untagged").gameObject };
            BufButton left0 = Button("Left0", manager, KeyCode.A), right0 = Button("Right0", manager, KeyCode.D);
            BufButton left1 = Button("Left1", manager, KeyCode.Keypad4), right1 = Button("Right1", manager, KeyCode.Keypad6);
            left0.otherButton = right0;
            right0.otherButton = left0;
            left1.otherButton = right1;
            right1.otherButton = left1;
            Set(game, "left0", left0);
            Set(game, "right0", right0);
            Set(game, "left1", left1);
            Set(game, "right1", right1);
            game.stringText = Text("StringText", manager, "", -6, 4);
            game.boolText = Text("BoolText", manager, "", -6, 3.5f);
            game.tipChargeAll = Obj("TipChargeAll", manager);
            game.tipChargeAll.SetActive(false);
        }

        static BufButton Button(string name, GameObject parent, KeyCode key)
        {
            BufButton b = Obj(name, parent).AddComponent<BufButton>();
            Set(b, "eKey0", key);
            return b;
        }
    }
}
