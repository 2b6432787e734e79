// J23: the test scenes TestKey, TestMove and TestMove2, each booted as the first scene, and
// BufButton's press and release timing.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TestSceneTests
{
    [Fact]
    public void TestKeyLogsButtonsAndTurntableRunsTheColourTestAndQuitsOnEscape()
    {
        using (var h = new Harness())
        {
            h.Boot("TestKey");
            h.Seconds(0.5f);
            Assert.Contains("[sound] Music_DEMO", h.Output);
            // Output before the first "key:" line is skipped, so the list compares from Return's
            // KeyDown on: its down and up, then one coloured line for each of the turntable
            // letters g, l, j and i.
            h.Console("key LeftArrow");
            h.Console("key Return", 2);
            foreach (string c in new[] { "g", "l", "j", "i" }) h.Console("turn " + c, 2);
            Assert.Equal(new[] { "key:Return    玩家1发射按钮      KeyDown", "key:Return    玩家1发射按钮      KeyUp",
                "<color=red>    玩家1向左      </color>", "<color=cyan>  玩家1向右      </color>",
                "<color=blue>   玩家2向左     </color>", "<color=yellow> 玩家2向右      </color>" },
                h.Output.SkipWhile(l => !l.StartsWith("key:")));

            // The tip must be absent after four Menu presses, with a 2.1 s pause after the second,
            // and must appear on the fifth.
            h.Console("key Menu", 2);
            h.Console("key Menu", 2);
            h.Seconds(2.1f);
            h.Console("key Menu", 2);
            h.Console("key Menu", 2);
            Assert.DoesNotContain("[text] TestTipWord = 屏幕颜色测试", h.Output);
            h.Console("key Menu", 2);
            Assert.Contains("[text] TestTipWord = 屏幕颜色测试", h.Output);
            // The colour test turns BG red at once and hides the console; 8.1 s later BG is black,
            // the console is visible again and TestTipWord is gone.
            Material bg = GameObject.Find("BG").GetComponent<MeshRenderer>().material;
            Assert.Equal(Color.red, bg.color);
            Assert.False(ConsoleHelper.instance.visible);
            h.Seconds(8.1f);
            Assert.Equal(Color.black, bg.color);
            Assert.True(ConsoleHelper.instance.visible);
            Assert.Null(GameObject.Find("TestTipWord"));

            // Escape held for 2.9 s leaves the engine running, while 3.2 s stops it, so the quit
            // hold lies between the two.
            h.Console("key Escape 2.9", 180);
            Assert.True(Engine.Running);
            h.Console("key Escape 3.2", 200);
            Assert.False(Engine.Running);
        }
    }

    [Fact]
    public void TestKeyInMode0NamesTheArrowsAndLeavesTheTurntableAlone()
    {
        using (var h = new Harness())
        {
            // Config.ini is replaced by a single TurnTableMode = 0 line before boot.
            File.WriteAllText(h.SettingFolder + "Config.ini", "[GAMEMODE]\nTurnTableMode = 0\n");
            h.Boot("TestKey");
            h.Step(2);
            h.Console("key UpArrow", 2);
            h.Console("turn g", 2);
            h.Console("key Space", 2);
            // In mode 0, UpArrow is logged in blue as player 1 left, "turn g" adds no line and
            // Space is logged without a player label.
            Assert.Equal(new[] { "turnTableMode:0", "<color=blue>key:UpArrow   玩家1向左     KeyDown</color>",
                "<color=blue>key:UpArrow   玩家1向左     KeyUp</color>", "key:Space      KeyDown", "key:Space      KeyUp" },
                h.Output.Where(l => l.Contains("key:") || l.StartsWith("turnTableMode") || l.Contains("玩家")));
        }
    }

    [Fact]
    public void TestMoveButtonsMoveWithinFourAndBufButtonTiming()
    {
        using (var h = new Harness())
        {
            h.Boot("TestMove");
            h.Step(2);
            Transform mover = GameObject.Find("TestMove").transform;
            var left = GameObject.Find("TestMove/Left").GetComponent<BufButton>();
            var right = GameObject.Find("TestMove/Right").GetComponent<BufButton>();
            // After a 0.1 s hold of LeftArrow, BKeyDown must stay true through 7 more steps and be
            // false on the 8th, with the mover at y = 1.6.
            h.Console("key LeftArrow 0.1");
            Assert.True(left.BKeyDown);
            h.Step(7);
            Assert.True(left.BKeyDown);
            h.Step();
            Assert.False(left.BKeyDown);
            Assert.Equal(1.6f, mover.position.y, 4);

            // Held 1 s over 60 steps the mover stops at 4 rather than going past it; pressing
            // RightArrow clears left's BKeyDown and 70 steps take the mover to -4.
            h.Console("key LeftArrow 1", 60);
            Assert.Equal(4f, mover.position.y);
            h.Console("key RightArrow 1");
            Assert.True(right.BKeyDown);
            Assert.False(left.BKeyDown);
            h.Step(70);
            Assert.Equal(-4f, mover.position.y);
        }
    }

    [Fact]
    public void TestMove2TurnsEachPlayerWithItsBytesAndTakesSpeedAndDelay()
    {
        using (var h = new Harness())
        {
            h.Boot("TestMove2");
            h.Step(2);
            var p1 = GameObject.Find("Player1").GetComponent<TestMove2>();
            var p2 = GameObject.Find("Player2").GetComponent<TestMove2>();
            // "turn g" held 1 s moves only Player1, to between 3.5 and 3.75, and turns it red;
            // "turn i" moves Player2 down and turns it green.
            h.Console("turn g 1", 60);
            Assert.InRange(p1.transform.position.y, 3.5f, 3.75f);
            Assert.Equal(Color.red, p1.myRender.material.color);
            Assert.Equal(0f, p2.transform.position.y);
            h.Console("turn i 0.5", 30);
            Assert.Equal(Color.green, p2.myRender.material.color);
            Assert.InRange(p2.transform.position.y, -3.75f, -3.5f);

            // 20 sets both players' speed; "fast" does not parse, the FormatException is logged
            // and the speed stays 20.
            h.Console("type MoveSpeedInput 20");
            h.Console("type MoveSpeedInput fast");
            Assert.Equal(20f, p1.moveSpeed);
            Assert.Equal(20f, p2.moveSpeed);
            Assert.Contains("Exception: FormatException: Input string was not in a correct format.", h.Output);
            float y = p1.transform.position.y;
            // At speed 20, 0.1 s of "turn l" moves Player1 down by 20 × 0.1 = 2, compared to 3
            // decimals.
            h.Console("turn l 0.1", 10);
            Assert.Equal(y - 2f, p1.transform.position.y, 3);

            // DelayInput sets readDelay only on Player1, while Player2 keeps 1.
            h.Console("type DelayInput 25");
            Assert.Contains("delay:25", h.Output);
            Assert.Equal(25, p1.readDelay);
            Assert.Equal(1, p2.readDelay);
        }
    }
}
