// J16 game 1's power meters, J17 game 2's items and blood, J22 the battery tip, in scene "Main".
using System.Linq;
using UnityEngine;
using Xunit;

public class GameVariantTests
{
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>Starts the game that many turns to the left of game 0, player 0 joined and serving.</summary>
    static SceneAll0 Play(Harness h, int turns)
    {
        // 40 frames let the hall come up before any turn. Each "turn g 0.1" moves the carousel one
        // game, and the two S presses, 3.5 seconds apart, start the game and then serve.
        h.Boot("Main");
        h.Step(40);
        for (int i = 0; i < turns; i++) h.Console("turn g 0.1", 30);
        h.Console("key S", 25);
        h.Seconds(3.5f);
        h.Console("key S", 10);
        return Find<SceneAll0>();
    }

    /// <summary>Moves the ball onto a paddle, so the two start to overlap at the next frame.</summary>
    static void HitPaddle(SceneAll0 scene, int index)
    {
        Transform paddle = scene.playerBlockcs[index].transform;
        // The ball is first moved to the origin for one frame, which ends any contact left over
        // from the last hit, so every call counts as a new hit.
        scene.boxMovecs.transform.position = new Vector3(0, 0, 0);
        Engine.Step();
        // The ball is placed 0.3 from the paddle toward the middle: to the right of paddle 0, to
        // the left of paddle 1.
        scene.boxMovecs.transform.position = paddle.position + new Vector3(index == 0 ? 0.3f : -0.3f, 0, 0);
        Engine.Step();
    }

    [Fact]
    public void PaddleHitsFillThatSidesMeterAndAMissEmptiesBy2()
    {
        using (var h = new Harness())
        {
            SceneAll0 scene = Play(h, 1);
            Assert.Equal(1, scene.whichGame);
            UIAll0 ui = scene.gameAllcs.uiAllcs;
            // Ten hits on the right paddle and three on the left give meters of 3 and 10. The
            // right meter's _CutVal reads 1 at 10, and only the right paddle's texture has
            // changed.
            for (int i = 0; i < 10; i++) HitPaddle(scene, 1);
            for (int i = 0; i < 3; i++) HitPaddle(scene, 0);
            Assert.Equal(new[] { 3f, 10f }, ui.powerCount);
            Assert.Equal(1f, ui.biaoRender[1].material.GetFloat("_CutVal"));
            Assert.Contains("[texture] GameAll1/SceneAll/PlayerBlock1 = Paddle1_1", h.Output);
            Assert.DoesNotContain(h.Output, l => l.Contains("PlayerBlock0 = Paddle0_1"));
            // The ball is put at x = -7.5 moving left, so the left side misses and its meter falls
            // by 2, from 3 to 1.
            scene.boxMovecs.transform.position = new Vector3(-7.5f, 0, 0);
            scene.boxMovecs.toLeft = true;
            h.Step(3);
            Assert.Equal(1f, ui.powerCount[0]);
            DRAVALIX_Sprite sprite = Find<DRAVALIX_Sprite>();
            Assert.True(sprite.isPlaying());
            // After 2.5 seconds the left side serves, and the miss has not taken from the meter a
            // second time.
            h.Seconds(2.5f);
            Assert.Equal(GameState.leftServe, GameManager.gameState);
            Assert.Equal(1f, ui.powerCount[0]);
            Assert.DoesNotContain(h.Output, l => l.StartsWith("Exception"));
        }
    }

    [Fact]
    public void SpriteAnimationsLoopPlayOnceOrPingPongAndFlip()
    {
        using (var h = new Harness())
        {
            Play(h, 1);
            DRAVALIX_Sprite sprite = Find<DRAVALIX_Sprite>();
            // Starting "biao" right after "biao1" makes the index start from 0. After 0.6 it still
            // reads 0.
            sprite.Play("biao1", 1f, sprite.LOOP);
            h.Step();
            sprite.Play("biao", 1f, sprite.LOOP);
            h.Seconds(0.6f);
            Assert.Equal(0, sprite.GetCurIndex());
            sprite.Stop();
            int[] Run(int mode, int frames)
            {
                var seen = new int[frames];
                // Each Play call for frames 2 to 4 at 0.01 seconds is expected to move the index
                // one frame per call, which gives the sequences below.
                for (int i = 0; i < frames; i++) { sprite.Play(2, 4, 0.01f, mode); seen[i] = sprite.GetCurIndex(); }
                return seen;
            }
            // LOOP wraps from 4 back to 2. ONCE stays at 4 and stops playing. PINGPONG goes 3, 4,
            // back to 3, 2, then up again.
            Assert.Equal(new[] { 3, 4, 2, 3 }, Run(sprite.LOOP, 4));
            sprite.Stop();
            Assert.Equal(new[] { 3, 4, 4 }, Run(sprite.ONCE, 3));
            Assert.False(sprite.isPlaying());
            Assert.Equal(new[] { 3, 4, 3, 2, 3 }, Run(sprite.PINGPONG, 5));
            Vector2[] uv = sprite.GetComponent<MeshFilter>().mesh.uv;
            // After the horizontal flip, UV pairs 0 and 1 have swapped places with pairs 2 and 3.
            sprite.bHFlip = true;
            sprite.SetTexture(sprite.GetCurIndex());
            Assert.Equal(new[] { uv[2], uv[3], uv[0], uv[1] }, sprite.GetComponent<MeshFilter>().mesh.uv);
        }
    }

    [Fact]
    public void ItemsGiveTheirEffectsButNeverTwoBallEffectsAtOnce()
    {
        using (var h = new Harness())
        {
            SceneAll0 scene = Play(h, 2);
            Assert.Equal(2, scene.whichGame);
            BoxMove ball = scene.boxMovecs;
            Item[] items = Object.FindObjectsOfType<Item>();
            Assert.Equal(4, items.Length);
            void Hit(Item.ItemStyle style)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    // Every item is stopped and lifted to y = 20 and above, so in each Hit the
                    // ball can touch only item 0.
                    items[i].StopAllCoroutines();
                    items[i].transform.position = new Vector3(0, 20 + i, 0);
                }
                Item item = items[0];
                item.gameObject.SetActive(false);
                item.gameObject.SetActive(true);   // its move 5.2 to 6.5 s away is pending again
                item.transform.position = new Vector3(3, 2, 0);
                item.myStyle = style;
                // The ball spends one frame at (0,-5), away from the item, then lands on it, so
                // the contact begins during the three frames stepped after.
                ball.transform.position = new Vector3(0, -5, 0);
                Engine.Step();
                ball.transform.position = item.transform.position;
                h.Step(3);
            }
            scene.playerBlood[items[0].pcIndex] = 50;
            Hit(Item.ItemStyle.AddBlood);
            // AddBlood raises blood from 50 to 60.
            Assert.Equal(60f, scene.playerBlood[items[0].pcIndex]);
            float x = ball.xSpeed;
            // Speed-up doubles xSpeed, checked to 3 decimal places, and turns on trail 2.
            Hit(Item.ItemStyle.BoxSpeedUp);
            Assert.True(ball.isSpeedUp && ball.trails[2].activeSelf);
            Assert.Equal(x * 2, ball.xSpeed, 3);
            // Frozen and power-ball do not take effect while another ball effect is active:
            // speed-up here, palsy later. ResetTrail(true) ends speed-up first, so palsy can
            // apply.
            Hit(Item.ItemStyle.PlayerFrozen);
            Assert.False(ball.isFrozen);
            ball.ResetTrail(true);
            Hit(Item.ItemStyle.PlayerPalsy);
            Assert.True(ball.isPalsy && ball.trails[3].activeSelf);
            Hit(Item.ItemStyle.PowerBall);
            Assert.False(ball.isPowerBall);
            // After 7 seconds, item 0's pending move, due 5.2 to 6.5 seconds after it was
            // re-enabled, has carried it away from (3,2).
            h.Seconds(7);
            Assert.NotEqual(new Vector3(3, 2, 0), items[0].transform.position);
        }
    }

    [Fact]
    public void BloodFallsByBombsAndMissesUnlessShieldedAndAtZeroTheOtherSideWins()
    {
        using (var h = new Harness())
        {
            SceneAll0 scene = Play(h, 2);
            PlayerBloodAll right = scene.bloodAllcs[1];
            // The shield absorbs the first bomb, leaving blood at 100. The second bomb takes 5,
            // from 100 to 95.
            MessageManager.instance.SendMessage("Protect1");
            h.Step(2);
            Assert.True(scene.playerBlockcs[1].hadProtect);
            scene.boxMovecs.transform.position = scene.playerBlockcs[1].transform.position - new Vector3(1, 0, 0);
            MessageManager.instance.SendMessage("Bomb", 0);
            h.Step(2);
            Assert.Equal(100f, scene.playerBlood[1]);
            MessageManager.instance.SendMessage("Bomb", 0);
            h.Step(2);
            Assert.Equal(95f, scene.playerBlood[1]);
            // Adding 50 to 95 is held at 100.
            right.AddBlood(50);
            Assert.Equal(100f, scene.playerBlood[1]);
            // The right side misses with 10 blood, and blood ends at 0 rather than below it. The
            // game goes over and player 1's win text follows 1.1 seconds later.
            scene.playerBlood[1] = 10;
            scene.boxMovecs.transform.position = new Vector3(7.7f, 0, 0);
            scene.boxMovecs.toRight = true;
            h.Step(2);
            Assert.Equal(0f, scene.playerBlood[1]);
            Assert.Equal(GameState.over, GameManager.gameState);
            h.Seconds(1.1f);
            Assert.Contains("[text] GameAll2/UIAll/WinWord0 = PLAYER 1 WINS", h.Output);
            Assert.Empty(Object.FindObjectsOfType<Item>());
            // After 7 more seconds the hall is back.
            h.Seconds(7);
            Assert.NotNull(Find<HallUIAll>());
        }
    }

    [Fact]
    public void TheBatteryTipShowsTheLevelWarnsWhenLowAndShowsCharging()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(2);
            // Each battery command is held for 90 frames so the tip updates. At 0.2 and
            // discharging it shows 20% and the low warning, which is hidden again after 5.1
            // seconds.
            h.Console("battery 0.2 Discharging", 90);
            Assert.Contains("[text] TipChargeAll/TipChargeP/BatteryText = 20%", h.Output);
            Assert.True(Find<TipChargeAll>().batteryLowWord.activeSelf);
            h.Seconds(5.1f);
            Assert.False(Find<TipChargeAll>().batteryLowWord.activeSelf);
            h.Console("battery 0.9 Charging", 90);
            Assert.True(Find<TipChargeAll>().batteryCharging.activeSelf);
            Assert.Contains("[text] TipChargeAll/TipChargeP/BatteryText = 90%", h.Output);
            GameObject tip = Find<TipChargeAll>().gameObject;
            // The tip is disabled and enabled again, and it must still follow the next battery
            // reading, 50%.
            tip.SetActive(false);
            tip.SetActive(true);
            h.Console("battery 0.5 Discharging", 90);
            Assert.Contains("[text] TipChargeAll/TipChargeP/BatteryText = 50%", h.Output);
        }
    }
}
