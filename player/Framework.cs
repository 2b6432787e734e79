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
            Root = Engine.BuildAsset(BuildRoot);
        }

        static GameObject BuildRoot()
        {
            GameObject root = Obj("DRAVALIX_Framework_Root");

            GameObject menu = Obj("Framework_Menu", root);
            menu.AddComponent<Framework_Menu_Manager>();
            menu.SetActive(false);

            GameObject fps = Obj("Framework_FPS", root, -6.5f, 4.5f);
            var counter = fps.AddComponent<Framework_FramesPerSecond>();
            counter.text = fps.AddComponent<TextMesh>();
            fps.SetActive(false);

            Camera menuCamera = Camera("Framework_MenuCamera", root, "Untagged");

            GameObject jni = Obj("Framework_AndroidJNI", root);
            jni.AddComponent<Framework_Call_JNI>();
            jni.SetActive(false);

            Framework_Main main = root.AddComponent<Framework_Main>();
            main.entMenu = menu;
            main.entFPS = fps;
            main.mCamera = menuCamera;
            main.entAndroidJNI = jni;

            Obj("MessageManager", root).AddComponent<MessageManager>();
            Obj("Framework_UART_Manager", root).AddComponent<Framework_UART_Manager>();
            Obj("Framework_COM_Manager", root).AddComponent<Framework_COM_Manager>();
            var keys = Obj("Framework_Keyboard_Test", root).AddComponent<Framework_Keyboard_Test>();
            keys.ManualTestKeys = new[] { KeyCode.M, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };
            keys.ManualTestGetKeys = new KeyCode[0];
            keys.AutoTestMessage = new Framework_Keyboard_Test.AutoTestMessage_Struct[0];
            Obj("DRAVALIX_DailyRecord", root).AddComponent<DRAVALIX_DailyRecord>();
            Obj("Framework_GameInformation", root).AddComponent<Framework_GameInformation>();
            Obj("ConsoleHelper", root).AddComponent<ConsoleHelper>();
            Obj("ObjectPool", root).AddComponent<ObjectPool>().PrefabSetting = new PrefabSetting[0];
            Obj("CallBackState", root).AddComponent<CallBackState>();
            Obj("DRAVALIX_CoinsSave", root).AddComponent<DRAVALIX_CoinsSave>();
            return root;
        }
    }
}
