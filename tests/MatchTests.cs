// J15: a match of game 0 in scene "Main": join, serve, the AI's returns, scoring, the win sequence
// and the way back to the hall, and the rules they rest on.
using UnityEngine;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// Returns the first loaded object of type T; each test assumes one game scene and one hall at
    /// a time.
    /// </summary>
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// FightTimes is written before Boot so the match length is read at start; 40 frames settle the
    /// hall and S held for 25 frames joins and starts game 0.
    /// </summary>
    static SceneAll0 StartGame(Harness h, int fightTimes = 3)
    {
        IniConfig.Write("Setting", "FightTimes", fightTimes, h.SettingFolder + "PlayerSetting.ini");
        h.Boot("Main");
        h.Step(40);
        h.Console("key S", 25);
        return Find<SceneAll0>();
    }

    [Fact]
    public void AMatchIsJoinedServedPlayedAndWonThenTheHallComesBack()
    {
        using (var h = new Harness())
        {
            // With FightTimes 1 a single point ends the match, which keeps this test short.
            SceneAll0 scene = StartGame(h, 1);
            Assert.False(scene.playerBlockcs[0].isAi);
            h.Seconds(3.5f);
            Assert.Equal(GameState.leftServe, GameManager.gameState);
            float y = scene.playerBlockcs[0].transform.position.y;
            // Turning the wheel for 15 frames is expected to lift player 0's paddle by more than
            // 0.5 before the serve.
            h.Console("turn g 0.2", 15);
            Assert.True(scene.playerBlockcs[0].transform.position.y > y + 0.5f);
            h.Console("key S", 2);
            Assert.Equal(GameState.playing, GameManager.gameState);
            // The match must reach the over state within a limit of 20, and the paddle rebound
            // sound must have played on the way.
            Assert.True(Wait.Until(() => GameManager.gameState == GameState.over, 20));
            Assert.Contains("[sound] Sound_PaddleRebound01", h.Output);
            h.Seconds(1.1f);
            Assert.Contains("[text] GameAll0/UIAll/ScoreP1/ScoreText = 1", h.Output);
            Assert.Contains("[text] GameAll0/UIAll/WinWord1 = PLAYER 2 WINS", h.Output);
            Assert.Contains("[sound] Voice_Win1", h.Output);
            // The win sequence is expected to end within 6.5 s, bringing the hall back and
            // removing the game scene.
            h.Seconds(6.5f);
            Assert.NotNull(Find<HallUIAll>());
            Assert.Null(Find<SceneAll0>());
        }
    }

    [Fact]
    public void TheMenuButtonLeavesAMatchAndEscapeWithMenuHeldQuits()
    {
        using (var h = new Harness())
        {
            StartGame(h);
            h.Seconds(1);
            // W during play ends the match at once and returns to the hall.
            h.Console("key W", 2);
            Assert.Equal(GameState.over, GameManager.gameState);
            Assert.NotNull(Find<HallUIAll>());
            // Escape and Menu are pressed together twice; after the first pair the program still
            // runs, and it is expected to stop only within 0.5 s of the second.
            h.Console("key Escape 6");
            h.Console("key Menu 6", 400);
            h.Console("key Escape 10.5");
            h.Console("key Menu 10.5", 590);
            Assert.True(UnityEngine.Engine.Running);
            h.Seconds(0.5f);
            Assert.False(UnityEngine.Engine.Running);
        }
    }

    [Fact]
    public void TheJoinedSideServesFirstThenTheSideTheBallStoppedOn()
    {
        using (var h = new Harness())
        {
            SceneAll0 scene = StartGame(h);
            // Making side 1 the only human side means that side joined, so the first serve goes to
            // 1.
            scene.playerBlockcs[0].isAi = true;
            scene.playerBlockcs[1].isAi = false;
            scene.ReturnWhoServe();
            Assert.Equal(1, scene.whichServe);
            GameManager.scoreCount[1] = 1;
            // After a point, the ball stopped at x -7.8 on the left gives the serve to side 0.
            scene.boxMovecs.transform.position = new Vector3(-7.8f, 0, 0);
            scene.ReturnWhoServe();
            Assert.Equal(0, scene.whichServe);
        }
    }

    [Fact]
    public void PaddleHitsSetTheBallsAngleAndSpeedAndSlowALeadingAi()
    {
        using (var h = new Harness())
        {
            SceneAll0 scene = StartGame(h);
            PlayerBlock ai = scene.playerBlockcs[1];
            BoxMove ball = scene.boxMovecs;
            // The ball sits 0.5 above the paddle's centre, so the return goes left and upward,
            // with y speed yFullSpeed * 0.5 * 1.15 and x speed reduced by 0.15 of that.
            ai.transform.position = new Vector3(7, 0, 0);
            ball.transform.position = new Vector3(6.7f, 0.5f, 0);
            GameManager.aiLevel = 5;
            GameManager.scoreCount[1] = 2;
            float speed = ai.moveSpeed;
            ai.TriggerFun();
            Assert.True(ball.toLeft && ball.toUp);
            Assert.Equal(ball.yFullSpeed * 0.5f * 1.15f, ball.ySpeed, 3);
            Assert.Equal(ball.xFullSpeed - ball.ySpeed * 0.15f, ball.xSpeed, 3);
            // With aiLevel 5 and the AI two points up, its speed drops by (2 + 0.72) * 1.2 =
            // 3.264.
            Assert.Equal(speed - (2 + 0.12f * 6) * 0.2f * 6, ai.moveSpeed, 3);

            // moveTimes 9 with a centred hit gives a flat return and adds 4 * 0.25 = 1 to the full
            // x speed.
            ball.moveTimes = 9;
            ai.transform.position = new Vector3(7, 1, 0);
            ball.transform.position = new Vector3(6.7f, 1, 0);
            ai.TriggerFun();
            Assert.False(ball.toUp || ball.toDown);
            Assert.Equal(ball.xFullSpeed + 4 * 0.25f, ball.xSpeed, 3);
            // Five more hits while leading are expected to leave moveSpeed at exactly 5, so the
            // slowing stops at that value.
            for (int i = 0; i < 5; i++) ai.TriggerFun();
            Assert.Equal(5f, ai.moveSpeed);
        }
    }
}
