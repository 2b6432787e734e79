// The three games of scene "Main" (GameAll0 with whichGame 0, 1, 2) and the prefabs under
// Resources/AllPrefab that a match pulls from the ObjectPool, as the scene and prefab files would
// hold them: paddles near x = ±7, the ball turning at the walls y = ±4.4 and missing past ±7.8.
using UnityEngine;
using static Player.Build;

namespace Player
{
    public static class Games
    {
        /// <summary>The pooled prefabs, registered once per process; they are saved inactive, so a pool
        /// fills without waking them and a pull activates them.</summary>
        public static void RegisterPrefabs()
        {
            // The four hit and score effects are given 0.5 s, the two win effects 3 s and the bomb
            // below 1 s.
            foreach (string name in new[] { "BlockHitBox", "BoxHitUpDown2", "GetScoreEff0", "GetScoreEff1" }) Effect(name, 0.5f);
            Effect("WinEff0", 3f);
            Effect("WinEff1", 3f);
            // Item is built here instead of through Effect: it needs the Item component, six
            // textures and a collider, and it gets no recycle timer.
            Resources.Register("AllPrefab/Item", Engine.BuildAsset(() =>
            {
                MeshRenderer r = Quad("Item", null, 0, 0, 0.8f, 0.8f, "Item0");
                Item item = r.gameObject.AddComponent<Item>();
                item.myRender = r;
                item.texs = Texs("Item", 6);
                Box(r.gameObject, 1, 1, "Item");
                r.gameObject.SetActive(false);
                return r.gameObject;
            }));
            // BombEff is added to the prefab that Effect returns, after Effect has already handed
            // it to Resources.Register.
            GameObject bomb = Effect("BombEff", 1f);
            bomb.AddComponent<BombEff>();
        }

        /// <summary>
        /// Builds one recycling effect prefab named and textured after name, registers it at
        /// AllPrefab/ plus name and returns it; for example, WinEff0 with 3 seconds gives a 1 × 1
        /// quad at AllPrefab/WinEff0 whose EffDelayFalseOrRecycle has delayTime 3.
        /// </summary>
        static GameObject Effect(string name, float seconds)
        {
            GameObject prefab = Engine.BuildAsset(() =>
            {
                GameObject go = Quad(name, null, 0, 0, 1, 1, name).gameObject;
                // Among the names passed in, only GetScoreEff0 and GetScoreEff1 match, so only
                // these two also get UIToSmall.
                if (name.StartsWith("GetScoreEff")) go.AddComponent<UIToSmall>();
                var recycle = go.AddComponent<EffDelayFalseOrRecycle>();
                recycle.delayTime = seconds;
                recycle.recycle = true;
                go.SetActive(false);
                return go;
            });
            Resources.Register("AllPrefab/" + name, prefab);
            return prefab;
        }

        /// <summary>The three games, inactive until the hall starts one; each is told of the hall later.</summary>
        public static GameAll0[] Build()
        {
            // Array index and whichGame agree: games[i] is built by Game(i).
            var games = new GameAll0[3];
            for (int i = 0; i < 3; i++) games[i] = Game(i);
            return games;
        }

        public static void JoinHall(GameAll0[] games, HallUIAll hall)
        {
            // Needs both Build and Hall.Build to have run first; until this runs, each game's
            // SceneAll0 has no hall.
            foreach (GameAll0 game in games) game.sceneAllcs.hallUIAllcs = hall;
        }

        /// <summary>
        /// Builds one game in this order: background, UI, the scene with ball and paddles, then
        /// game 1's meters or game 2's blood bars; it leaves the game inactive.
        /// </summary>
        static GameAll0 Game(int which)
        {
            GameObject gameObj = Obj("GameAll" + which);
            GameAll0 game = gameObj.AddComponent<GameAll0>();
            game.whichGame = which;
            MeshRenderer background = Quad("BackgroundMesh", gameObj, 0, 0, 16, 10, "Background" + which);
            // Moves the background to z = 5 after Quad placed it at the origin.
            background.transform.localPosition = new Vector3(0, 0, 5);
            background.gameObject.AddComponent<OffSetMove>().xOffSet = true;

            GameObject uiObj = Obj("UIAll", gameObj);
            UIAll0 ui = uiObj.AddComponent<UIAll0>();
            ui.gameAllcs = game;
            // Index 0 is player 1 on the left and index 1 is player 2 on the right: the win words
            // sit at x = -3.5 and 3.5, the scores at -2 and 2.
            ui.winWord = new[] { Word("WinWord0", uiObj, "PLAYER 1 WINS", -3.5f), Word("WinWord1", uiObj, "PLAYER 2 WINS", 3.5f) };
            ui.scoreText = new[] { Score(uiObj, 0, -2), Score(uiObj, 1, 2) };
            uiObj.AddComponent<FalseOthers>().others = ui.winWord;
            // For which = 0 the title reads GAME 1; it is placed at x = -12, and UIMove is given a
            // pause point at x = 0 and an out point at x = 12, all at y = 1, with pauseTime 2.
            GameObject title = Text("GameTitle", uiObj, "GAME " + (which + 1), -12, 1).gameObject;
            UIMove titleMove = title.AddComponent<UIMove>();
            titleMove.pausePos = new Vector3(0, 1, 0);
            titleMove.outPos = new Vector3(12, 1, 0);
            titleMove.pauseTime = 2;
            // Game, UI and scene refer to each other: ui.gameAllcs and game.uiAllcs here,
            // scene.gameAllcs and game.sceneAllcs below.
            game.uiAllcs = ui;

            GameObject sceneObj = Obj("SceneAll", gameObj);
            SceneAll0 scene = sceneObj.AddComponent<SceneAll0>();
            scene.gameAllcs = game;
            game.sceneAllcs = scene;

            GameObject ballObj = Obj("Box", sceneObj);
            BoxMove ball = ballObj.AddComponent<BoxMove>();
            ball.sceneAllcs = scene;
            ball.myCollider = Box(ballObj, 0.4f, 0.4f, "Box");
            ball.myRender = ballObj.AddComponent<MeshRenderer>();
            // Each game builds its own material on Ball0; game 1 also gets three Ball textures in
            // Meters.
            ball.myRender.sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { mainTexture = Tex("Ball0") };
            // Five empty child objects, Trail0 to Trail4, make up the trail array.
            ball.trails = new GameObject[5];
            for (int t = 0; t < 5; t++) ball.trails[t] = Obj("Trail" + t, ballObj);
            GameObject fire = Obj("FireTrail", ballObj);
            FireTrailArrow arrow = fire.AddComponent<FireTrailArrow>();
            arrow.myPS = fire.AddComponent<ParticleSystem>();
            arrow.boxMovecs = ball;
            scene.boxMovecs = ball;

            // Player 0's paddle is at x = -7 and player 1's at 7; the paddles must exist before
            // Blood runs, because Blood reads scene.playerBlockcs.
            scene.playerBlockcs = new[] { Paddle(scene, ball, 0, -7), Paddle(scene, ball, 1, 7) };
            // Always two slots, but only game 2 fills them; games 0 and 1 keep two null entries.
            scene.bloodAllcs = new PlayerBloodAll[2];
            if (which == 1) Meters(ui, ball);
            if (which == 2) for (int i = 0; i < 2; i++) scene.bloodAllcs[i] = Blood(scene, i);
            gameObj.SetActive(false);
            return game;
        }

        /// <summary>Game 1: each side's power meter with its sprite-sheet animation, and the ball's textures.</summary>
        static void Meters(UIAll0 ui, BoxMove ball)
        {
            ball.boxTex = Texs("Ball", 3);
            ui.biaoTex = Texs("Biao", 2);
            ui.biaoRender = new MeshRenderer[2];
            for (int i = 0; i < 2; i++)
            {
                // Player 0's meter is at x = -4 and player 1's at 4, both at y = -4.6; the sprite
                // sheets sit further out, at -6 and 6.
                MeshRenderer meter = Quad("Power" + i, ui.gameObject, i == 0 ? -4 : 4, -4.6f, 2.5f, 0.4f, "Biao" + i);
                ui.biaoRender[i] = meter;
                PowerAll power = meter.gameObject.AddComponent<PowerAll>();
                power.pcIndex = i;
                power.uiAllcs = ui;
                power.powerRender = meter;
                GameObject sheet = Obj("PowerSprite" + i, ui.gameObject, i == 0 ? -6 : 6, -4.6f);
                // The texture and the sprite data come from one Resources path; Resources.Load
                // returns the Texture2D or the TextAsset according to the type asked for.
                sheet.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { mainTexture = Resources.Load<Texture2D>("Textures_EN/PowerMeter") };
                power.mySprite = sheet.AddComponent<DRAVALIX_Sprite>();
                power.mySprite.spriteData = Resources.Load<TextAsset>("Textures_EN/PowerMeter");
                sheet.AddComponent<UIPScaleBigSmall>().changeMulti = 1.2f;
            }
        }

        /// <summary>Game 2: one side's blood bar, its effects (heal, shield, frozen, palsy) and textures.</summary>
        static PlayerBloodAll Blood(SceneAll0 scene, int pcIndex)
        {
            // The bars sit at the top, y = 4.6, at x = -4 for player 0 and 4 for player 1, sized 3
            // × 0.3 and starting on the green texture.
            MeshRenderer bar = Quad("Blood" + pcIndex, scene.gameObject, pcIndex == 0 ? -4 : 4, 4.6f, 3, 0.3f, "BloodGreen");
            PlayerBloodAll blood = bar.gameObject.AddComponent<PlayerBloodAll>();
            blood.sceneAllcs = scene;
            blood.pcIndex = pcIndex;
            blood.bloodUI = bar;
            blood.playerBlockcs = scene.playerBlockcs[pcIndex];
            blood.bloodTex = new[] { Tex("BloodGreen"), Tex("BloodYellow"), Tex("BloodRed") };
            blood.effs = new GameObject[4];
            string[] names = { "HealEff", "ShieldEff", "FrozenEff", "PalsyEff" };
            for (int i = 0; i < 4; i++)
            {
                // Each effect is a child of that player's paddle and starts hidden; effs follows
                // the order of names, so effs[1] is ShieldEff.
                blood.effs[i] = Quad(names[i], scene.playerBlockcs[pcIndex].gameObject, 0, 0, 1, 1, names[i]).gameObject;
                blood.effs[i].SetActive(false);
            }
            return blood;
        }

        static GameObject Word(string name, GameObject parent, string text, float x)
        {
            GameObject word = Text(name, parent, text, x, 1).gameObject;
            UIScaleChange grow = word.AddComponent<UIScaleChange>();
            grow.scaleBefore = new Vector3(0.5f, 0.5f, 1);
            grow.scaleAfter = Vector3.one;
            word.SetActive(false);
            return word;
        }

        static TextMesh Score(GameObject parent, int pcIndex, float x)
        {
            GameObject pulse = Obj("ScoreP" + pcIndex, parent, x, 4.6f);
            // UIBigSmall is added disabled on the pulse object, which ScoreAll holds as
            // scoreTextP; the text itself is a child object starting as 0.
            pulse.AddComponent<UIBigSmall>().enabled = false;
            ScoreAll score = pulse.AddComponent<ScoreAll>();
            score.pcIndex = pcIndex;
            score.scoreTextP = pulse.transform;
            score.scoreText = Text("ScoreText", pulse, "0");
            return score.scoreText;
        }

        static PlayerBlock Paddle(SceneAll0 scene, BoxMove ball, int index, float x)
        {
            MeshRenderer r = Quad("PlayerBlock" + index, scene.gameObject, x, 0, 0.4f, 2f, "Paddle" + index + "_0");
            PlayerBlock paddle = r.gameObject.AddComponent<PlayerBlock>();
            Box(r.gameObject, 1, 1, "PlayerBlock");
            paddle.sceneAllcs = scene;
            paddle.playerIndex = index;
            // 1 - index maps 0 to 1 and 1 to 0.
            paddle.otherPlayerIndex = 1 - index;
            paddle.box = ball.transform;
            paddle.boxMovecs = ball;
            paddle.myRender = r;
            // Texture _0 both starts the paddle and is blockTex[0]; for index 1 the pair is
            // Paddle1_0 and Paddle1_1.
            paddle.blockTex = new[] { Tex("Paddle" + index + "_0"), Tex("Paddle" + index + "_1") };
            // x * 0.6 puts the tip at -4.2 or 4.2, inward of its paddle.
            TextMesh tip = Text("TipWord" + index, scene.gameObject, "PRESS START", x * 0.6f, -3.5f);
            UIAlphaShow blink = tip.gameObject.AddComponent<UIAlphaShow>();
            blink.myReder = tip.GetComponent<MeshRenderer>();
            // Each tip gets a new Unlit/Transparent material, and UIAlphaShow is given alpha 1 and
            // 0.2 with timer 0.5.
            blink.myReder.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
            blink.timer = 0.5f;
            blink.alphaStartValue = 1;
            blink.alphaEndValue = 0.2f;
            paddle.tipWord = tip.gameObject;
            return paddle;
        }
    }
}
