// The hall of scene "Main", as the scene file would hold it: the carousel of the three games
// (ChoseAll with two ChoseGame views) and the settings screen (SettingAll with two GameSetting
// views), with the version text and the Android volume.
using UnityEngine;
using static Player.Build;

namespace Player
{
    public static class Hall
    {
        /// <summary>
        /// Takes the games' objects from Games.Build and returns the hall with its carousel active
        /// and its settings screen inactive; each game learns of the hall only later, through
        /// Games.JoinHall.
        /// </summary>
        public static HallUIAll Build(GameObject[] games)
        {
            GameObject hallObj = Obj("HallUIAll");
            HallUIAll hall = hallObj.AddComponent<HallUIAll>();
            // One AndroidVolume serves the hall, SettingAll and both GameSetting views.
            hall.androidVolumecs = hallObj.AddComponent<AndroidVolume>();
            hall.games = games;
            hall.verText = Text("VerText", hallObj, "", 5.5f, -4.6f);
            // The text is placed at x = 5.5, while PointsUIResetPos is given x = 5.
            hall.verText.gameObject.AddComponent<PointsUIResetPos>().pos = new Vector3(5, -4.6f, 0);

            MeshRenderer title = Quad("Title", hallObj, 0, 4.3f, 4, 1, "Title");
            title.gameObject.AddComponent<DRAVALIX_LanguageTexture>();
            // UIPosXOffSet gets a position 0.2 to the right of where the title is placed.
            title.gameObject.AddComponent<UIPosXOffSet>().pos = new Vector3(0.2f, 4.3f, 0);
            GameObject logo = Obj("Logo", hallObj, -6.5f, 4.3f);
            SpriteRenderer logoSprite = logo.AddComponent<SpriteRenderer>();
            // As on the splash, the sprite takes the 4 × 4 pixel square at the texture's origin.
            logoSprite.sprite = Sprite.Create(Tex("Logo"), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            logoSprite.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
            YuSprite yu = logo.AddComponent<YuSprite>();
            // spritesEN and spritesCN are set to empty arrays, not left null.
            yu.spritesEN = new Sprite[0];
            yu.spritesCN = new Sprite[0];
            UISpriteAphaShow glow = logo.AddComponent<UISpriteAphaShow>();
            glow.myReder = logoSprite;
            glow.timer = 1;
            glow.alphaStartValue = 1;
            glow.alphaEndValue = 0.5f;
            Obj("Rotator", hallObj, 6.5f, 4.3f).AddComponent<AutoRota>().dir = new Vector3(0, 0, 2);
            GameObject zlbText = Obj("ZLB_Text", hallObj, -6.5f, -4.6f);
            // DRAVALIX_ZLB_State sits on the hall object, not on ZLB_Text; its three references
            // are passed through Set by field name, and Net sits 0.3 below Connect.
            DRAVALIX_ZLB_State zlbState = hallObj.AddComponent<DRAVALIX_ZLB_State>();
            Set(zlbState, "objZLB_Text", zlbText);
            Set(zlbState, "labelZLBState_Connect", Obj("Connect", zlbText).AddComponent<UILabel>());
            Set(zlbState, "labelZLBState_Net", Obj("Net", zlbText, 0, -0.3f).AddComponent<UILabel>());

            GameObject voice = Obj("HallVoice", hallObj);
            voice.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/Voice_Welcome");
            voice.AddComponent<DRAVALIX_LanguageSound>();
            GameObject effects = Obj("RealtimeSound", hallObj);
            effects.AddComponent<AudioSource>().playOnAwake = false;
            // Two separate AudioSources share RealtimeSound, and neither plays on awake.
            effects.AddComponent<AudioSource>().playOnAwake = false;
            effects.AddComponent<RealtimeSoundManager>();

            GameObject choseObj = Obj("ChoseAll", hallObj);
            ChoseAll chose = choseObj.AddComponent<ChoseAll>();
            chose.hallUiAllcs = hall;
            chose.gameTex = Texs("GamePic", 3);
            // Player 0's view is at y = -2 and player 1's at 2.
            chose.choseGamecs = new[] { View(chose, 0, -2), View(chose, 1, 2) };
            GameObject press = Text("PressStart", choseObj, "PRESS START", 0, 0).gameObject;
            press.AddComponent<UISmallBigChange>().change = true;
            UIUpDown bob = press.AddComponent<UIUpDown>();
            bob.timer = 0.5f;
            bob.yOff = 0.1f;
            press.AddComponent<EnglishUIRestPos>().pos = new Vector3(-0.3f, 0, 0);
            hall.choseAllcs = chose;

            GameObject settingObj = Obj("SettingAll", hallObj);
            SettingAll setting = settingObj.AddComponent<SettingAll>();
            setting.hallUiAllcs = hall;
            // 3 matches the number of rows each GameSetting builds.
            setting.needToSetCount = 3;
            // Must be set before Rows runs, because Rows copies setting.androidVolumecs into each
            // GameSetting.
            setting.androidVolumecs = hall.androidVolumecs;
            setting.gameSettingcs = new[] { Rows(setting, 0, -2.5f), Rows(setting, 1, 2.5f) };
            hall.settingAllcs = setting;
            settingObj.SetActive(false);
            return hall;
        }

        /// <summary>One player's view of the carousel: three pictures (game 2, 0, 1 from the left) and the game's name.</summary>
        static ChoseGame View(ChoseAll chose, int pcIndex, float y)
        {
            GameObject viewObj = Obj("ChoseGame" + pcIndex, chose.gameObject);
            ChoseGame view = viewObj.AddComponent<ChoseGame>();
            view.pcIndex = pcIndex;
            view.choseAllcs = chose;
            // The centre picture is larger, 3.5 against 2.5; the textures GamePic2, GamePic0,
            // GamePic1 put game 0 in the middle, with game 2 on its left and game 1 on its right.
            view.gameTipPic = new[]
            {
                Quad("GamePic0", viewObj, -4.5f, y, 2.5f, 2.5f, "GamePic2"),
                Quad("GamePic1", viewObj, 0, y, 3.5f, 3.5f, "GamePic0"),
                Quad("GamePic2", viewObj, 4.5f, y, 2.5f, 2.5f, "GamePic1"),
            };
            view.gameNameTex = Texs("GameName", 3);
            // The name goes 2.2 further from the centre line: y = -2 gives -4.2 and y = 2 gives
            // 4.2.
            view.gameNameRender = Quad("GameName", viewObj, 0, y + (y < 0 ? -2.2f : 2.2f), 3, 0.8f, "GameName0");
            return view;
        }

        /// <summary>One player's settings: the rows match count, volume and AI level, their values and the frame.</summary>
        static GameSetting Rows(SettingAll setting, int pcIndex, float y)
        {
            GameObject rowsObj = Obj("GameSetting" + pcIndex, setting.gameObject);
            GameSetting rows = rowsObj.AddComponent<GameSetting>();
            rows.pcIndex = pcIndex;
            rows.settingAllcs = setting;
            rows.androidVolumecs = setting.androidVolumecs;
            // Rows sit at x = -3, 0 and 3 in the order times, volume, AI level; each value text is
            // built 0.6 below, within its row's object.
            rows.settings = new[]
            {
                Obj("RowTimes", rowsObj, -3, y).transform,
                Obj("RowVolume", rowsObj, 0, y).transform,
                Obj("RowAILevel", rowsObj, 3, y).transform,
            };
            rows.timesText = Text("TimesText", rows.settings[0].gameObject, "", 0, -0.6f);
            rows.soundValueText = Text("SoundValueText", rows.settings[1].gameObject, "", 0, -0.6f);
            rows.aiLevelText = Text("AILevelText", rows.settings[2].gameObject, "", 0, -0.6f);
            // The frame starts on the first row, at x = -3, sized 2.6 × 1.8.
            rows.selectFram = Quad("SelectFram", rowsObj, -3, y, 2.6f, 1.8f, "SelectFram");
            return rows;
        }
    }
}
