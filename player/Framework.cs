// The framework's prefab DRAVALIX_Framework_Root, as its prefab file would hold it: GameManager
// instantiates it once and Framework_Main keeps it across scenes.
using UnityEngine;
using static Player.Build;

namespace Player
{
    public static class Framework
    {
        public static GameObject Root;

        public static void Register()
        {
            // Root stays null until this runs; Game.Setup calls it before registering any scene,
            // so when scene Main runs, Game.MainScene finds the built root here.
            Root = Engine.BuildAsset(BuildRoot);
        }

        static GameObject BuildRoot()
        {
            GameObject root = Obj("DRAVALIX_Framework_Root");

            GameObject fps = Obj("Framework_FPS", root, -6.5f, 4.5f);
            var counter = fps.AddComponent<Framework_FramesPerSecond>();
            // The counter is given the TextMesh on its own object to write into.
            counter.text = fps.AddComponent<TextMesh>();
            // Left inactive in the prefab, like the JNI object below; Framework_Main only receives
            // references to both, in entFPS and entAndroidJNI.
            fps.SetActive(false);

            Camera menuCamera = Camera("Framework_MenuCamera", root, "Untagged");

            GameObject jni = Obj("Framework_AndroidJNI", root);
            jni.AddComponent<Framework_Call_JNI>();
            jni.SetActive(false);

            Framework_Main main = root.AddComponent<Framework_Main>();
            main.entFPS = fps;
            main.mCamera = menuCamera;
            main.entAndroidJNI = jni;

            Obj("MessageManager", root).AddComponent<MessageManager>();
            Obj("Framework_UART_Manager", root).AddComponent<Framework_UART_Manager>();
            Obj("Framework_COM_Manager", root).AddComponent<Framework_COM_Manager>();
            var keys = Obj("Framework_Keyboard_Test", root).AddComponent<Framework_Keyboard_Test>();
            // Five keys are listed for manual testing; the other two lists get empty arrays rather
            // than null.
            keys.ManualTestKeys = new[] { KeyCode.M, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };
            keys.ManualTestGetKeys = new KeyCode[0];
            keys.AutoTestMessage = new Framework_Keyboard_Test.AutoTestMessage_Struct[0];
            Obj("DRAVALIX_DailyRecord", root).AddComponent<DRAVALIX_DailyRecord>();
            Obj("Framework_GameInformation", root).AddComponent<Framework_GameInformation>();
            Obj("ConsoleHelper", root).AddComponent<ConsoleHelper>();
            // Only Item gets a PrefabSetting, with Count 4, naming the prefab that
            // Games.RegisterPrefabs puts under AllPrefab/Item.
            Obj("ObjectPool", root).AddComponent<ObjectPool>().PrefabSetting = new[]
            {
                new PrefabSetting { PrefabeName = "Item", Count = 4 },
            };
            Obj("CallBackState", root).AddComponent<CallBackState>();
            Obj("DRAVALIX_CoinsSave", root).AddComponent<DRAVALIX_CoinsSave>();
            Obj("DRAVALIX_ZLB", root).AddComponent<DRAVALIX_ZLB>();

            // The menu's scripts run after MessageManager's, as the framework's script order has
            // it, so a key message reaches the menu, its pages and their coroutines in one frame.
            GameObject menu = Obj("Framework_Menu", root);
            // Deactivated before Menu.Build adds its parts, so Unity holds back their Awake and
            // OnEnable until the menu object is activated.
            menu.SetActive(false);
            Menu.Build(menu, menuCamera);
            // Menu.Build received the same menu camera that Framework_Main holds in mCamera.
            main.entMenu = menu;
            return root;
        }
    }
}
