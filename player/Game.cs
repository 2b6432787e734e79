// The game as the Unity project holds it: the scenes in build order and the prefabs that the code
// loads, built in code. No game logic lives here.
using UnityEngine;
using static Player.Build;

namespace Player
{
    public static class Game
    {
        /// <summary>
        /// Set before any install runs, so a second call returns at once, even one made from inside
        /// those installs; if a step throws, later calls still return without retrying.
        /// </summary>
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
            // Must run before scene Main loads, because MainScene copies Framework.Root into
            // GameManager.backState.
            Framework.Register();
            Games.RegisterPrefabs();
            // The scene numbers in the summaries follow this order: InitSetting 0, Start 1, Main
            // 2; BackState and the three test scenes come after.
            Engine.RegisterScene("InitSetting", InitSetting);
            Engine.RegisterScene("Start", Start);
            Engine.RegisterScene("Main", MainScene);
            Engine.RegisterScene("BackState", BackState);
            Engine.RegisterScene("TestKey", TestScenes.TestKey);
            Engine.RegisterScene("TestMove", TestScenes.TestMove);
            Engine.RegisterScene("TestMove2", TestScenes.TestMove2);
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
            MeshRenderer warning = Quad("warning", splash, 0, -3, 8, 1, "Warning");
            start.warning = warning.gameObject;
            // The warning's fade is given stayTime 1 and alphaEndValue 0, while the logo's fade
            // below is given alphaEndValue 1 and timer 1.
            UIAlphaReduce fade = start.warning.AddComponent<UIAlphaReduce>();
            fade.myRender = warning;
            fade.stayTime = 1;
            fade.alphaEndValue = 0;
            start.DRAVALIX = Obj("DRAVALIX", splash, 0, 1);
            SpriteRenderer logo = start.DRAVALIX.AddComponent<SpriteRenderer>();
            // Sprite.Create cuts only the 4 × 4 pixel square at the texture's origin, with the
            // pivot at its centre.
            logo.sprite = Sprite.Create(Tex("DRAVALIX"), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            logo.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
            UISpriteAphaReduce logoFade = start.DRAVALIX.AddComponent<UISpriteAphaReduce>();
            logoFade.myRender = logo;
            logoFade.alphaEndValue = 1;
            logoFade.timer = 1;
            start.verText = Text("verText", splash, "V1.0", 6, -4.5f);
        }

        /// <summary>Scene 2: the framework and the game.</summary>
        static void MainScene()
        {
            GameObject manager = Obj("GameManager");
            GameManager game = manager.AddComponent<GameManager>();
            // backState gets the framework prefab itself, not an instance of it.
            game.backState = Framework.Root;
            // Only Camera0 gets CameraShake; Camera1 is passed the tag Untagged.
            game.myCamera = new[] { Camera("Camera0").gameObject, Camera("Camera1", null, "Untagged").gameObject };
            game.myCamera[0].AddComponent<CameraShake>();
            // Player 0 steers with A and D, player 1 with keypad 4 and 6; each button's
            // otherButton is the opposite button of the same player, so left0 and right0 point at
            // each other.
            BufButton left0 = Button("Left0", manager, KeyCode.A), right0 = Button("Right0", manager, KeyCode.D);
            BufButton left1 = Button("Left1", manager, KeyCode.Keypad4), right1 = Button("Right1", manager, KeyCode.Keypad6);
            left0.otherButton = right0;
            right0.otherButton = left0;
            left1.otherButton = right1;
            right1.otherButton = left1;
            // The buttons are handed over through Set by field name, unlike the public fields
            // assigned directly around them.
            Set(game, "left0", left0);
            Set(game, "right0", right0);
            Set(game, "left1", left1);
            Set(game, "right1", right1);
            game.stringText = Text("StringText", manager, "", -6, 4);
            game.boolText = Text("BoolText", manager, "", -6, 3.5f);
            // Order matters here: the games come first so that Hall.Build gets their GameObjects,
            // and JoinHall can give each game's SceneAll0 the hall only after Hall.Build has
            // returned it.
            GameAll0[] games = Games.Build();
            HallUIAll hall = Hall.Build(System.Array.ConvertAll(games, g => g.gameObject));
            Games.JoinHall(games, hall);
            game.tipChargeAll = Battery(hall.gameObject);
        }

        /// <summary>The battery tip: level text, the low-battery word, the charging sign and the level bar.</summary>
        static GameObject Battery(GameObject hall)
        {
            // The tip object has no parent; only its hallUIAll field ties it to the hall.
            GameObject tipObj = Obj("TipChargeAll", null, 6.5f, -3.8f);
            TipChargeAll tip = tipObj.AddComponent<TipChargeAll>();
            tip.hallUIAll = hall;
            tip.tipChargeP = Obj("TipChargeP", tipObj);
            // Every part below sits under TipChargeP, so all of them stay hidden while it is
            // inactive, whatever their own state.
            tip.tipChargeP.SetActive(false);
            tip.text = Text("BatteryText", tip.tipChargeP, "", 0, 0.5f);
            tip.batteryLowWord = Text("BatteryLowWord", tip.tipChargeP, "LOW BATTERY, PLEASE CHARGE", -6.5f, 0.3f).gameObject;
            tip.batteryLowWord.SetActive(false);
            tip.batteryCharging = Quad("BatteryCharging", tip.tipChargeP, -0.8f, 0, 0.3f, 0.5f, "Charging").gameObject;
            tip.batteryCharging.SetActive(false);
            tip.chargingPlugUI = Quad("ChargingPlug", tip.tipChargeP, 0, 0, 0.6f, 0.4f, "Plug").gameObject;
            tip.chargingPlugUI.SetActive(false);
            tip.batteryBG = Quad("BatteryBG", tip.tipChargeP, 0, 0, 1, 0.5f, "BatteryBG").gameObject;
            // The level quad shares the background's centre and is 0.1 smaller each way (0.9 × 0.4
            // against 1 × 0.5); it starts on Battery1, and chargeTex holds the three Battery
            // textures.
            tip.batteryRender = Quad("BatteryLevel", tip.tipChargeP, 0, 0, 0.9f, 0.4f, "Battery1");
            tip.chargeTex = Texs("Battery", 3);
            return tipObj;
        }

        /// <summary>While the menu is open: the menu camera's picture on a quad.</summary>
        static void BackState()
        {
            Camera("Main Camera");
            GameObject quad = Obj("BackState");
            // 16 × 10, the same size as each game's background quad.
            quad.transform.localScale = new Vector3(16, 10, 1);
            quad.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
            quad.AddComponent<ShowBackState>();
        }
    }
}
