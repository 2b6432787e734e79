// The test scenes of the Unity project, started as the first scene by name in a test build:
// TestKey (keys and turntable logged), TestMove (BufButtons move an object), TestMove2 (one
// turntable tester per player). No game logic lives here.
using UnityEngine;
using UnityEngine.UI;
using static Player.Build;

namespace Player
{
    public static class TestScenes
    {
        /// <summary>Logs each key and turntable event; three Menu presses run the colour test; Escape held 3 s quits.</summary>
        public static void TestKey()
        {
            Camera("Main Camera");
            TestKey test = Obj("TestKey").AddComponent<TestKey>();
            test.consoleHelpercs = Obj("ConsoleHelper").AddComponent<ConsoleHelper>();
            test.consoleHelpercs.visible = true;
            test.bgRender = Obj("BG", null, 0, 0, 1).AddComponent<MeshRenderer>();
            test.bgRender.sharedMaterial = new Material(Shader.Find("Unlit/Color")) { color = Color.black };
            test.testTipWord = Text("TestTipWord", null, "屏幕颜色测试", 0, 4).gameObject;
            test.testTipWord.SetActive(false);
        }

        /// <summary>An object moved up and down by two BufButtons on the left and right arrows.</summary>
        public static void TestMove()
        {
            Camera("Main Camera");
            GameObject mover = Obj("TestMove");
            mover.AddComponent<MeshRenderer>();
            TestMove move = mover.AddComponent<TestMove>();
            move.left = Button("Left", mover, KeyCode.LeftArrow);
            move.right = Button("Right", mover, KeyCode.RightArrow);
            move.left.otherButton = move.right;
            move.right.otherButton = move.left;
        }

        /// <summary>One turntable tester per player (bytes g/l for player 1, j/i for player 2) and the speed and delay fields they share.</summary>
        public static void TestMove2()
        {
            Camera("Main Camera");
            GameObject canvas = Obj("Canvas");
            InputField speed = Obj("MoveSpeedInput", canvas).AddComponent<InputField>();
            InputField delay = Obj("DelayInput", canvas).AddComponent<InputField>();
            Player2(0, "Player1", -3, 'g', 'l', speed, delay);
            Player2(1, "Player2", 3, 'j', 'i', speed, delay);
        }

        static void Player2(int player, string name, float x, char left, char right, InputField speed, InputField delay)
        {
            GameObject go = Obj(name, null, x);
            TestMove2 test = go.AddComponent<TestMove2>();
            test.whichPlayer = player;
            test.leftValue = left;
            test.rightValue = right;
            test.myRender = go.AddComponent<MeshRenderer>();
            test.myRender.sharedMaterial = new Material(Shader.Find("Unlit/Color")) { color = Color.white };
            test.moveSpeedInput = speed;
            test.delayInput = delay;
        }
    }
}
