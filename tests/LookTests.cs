// J20 language art and layout, J21 the effect components, as the scenes hold them.
using System.IO;
using UnityEngine;
using Xunit;

public class LookTests
{
    /// <summary>
    /// Find returns the first loaded object of type T, so each test assumes the booted scene holds
    /// one such component and reads that one.
    /// </summary>
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    /// <summary>
    /// Lookups go by hierarchy path, so these strings fix the expected scene layout; a renamed
    /// object gives null and the assertion that follows throws.
    /// </summary>
    static GameObject Obj(string path) => GameObject.Find(path);

    [Fact]
    public void ChineseTakesTheCnArtAndLayout()
    {
        using (var h = new Harness())
        {
            // Language 1 is written into the settings file before booting, so the hall reads it at
            // start and takes the CN resources checked below.
            IniConfig.Write("MenuSetting", "Root.Language", 1, h.SettingFolder + "DRAVALIX_htGameSetting.ini");
            string readOnly = h.SettingFolder + "Menu0/ConfigReadOnly.ini";
            // Prefixing the ProjectName key with ";" comments it out, so the version text is built
            // without that key; the expected line below is what the hall then prints.
            File.WriteAllText(readOnly, File.ReadAllText(readOnly).Replace("ProjectName =", "; ProjectName ="));
            h.Boot("Main");
            h.Step(2);
            Assert.Contains("[text] HallUIAll/VerText = ProjectNameCnV1.0.0", h.Output);
            // Assert.Same compares references, so this relies on Resources.Load handing back the
            // same loaded asset the scene put on the renderer's material.
            Assert.Same(Resources.Load("Textures_CN/Title", typeof(Texture2D)), Obj("HallUIAll/Title").GetComponent<Renderer>().sharedMaterial.mainTexture);
            Assert.Same(Resources.Load<Sprite>("Sprites_CN/Logo"), Obj("HallUIAll/Logo").GetComponent<SpriteRenderer>().sprite);
            Assert.Same(Resources.Load("Sounds_CN/Voice_Welcome", typeof(AudioClip)), Obj("HallUIAll/HallVoice").GetComponent<AudioSource>().clip);
            // Game 1's object starts inactive; it is switched on so its sprite component exists
            // for Find and its sprite data can be compared.
            Find<HallUIAll>().games[1].SetActive(true);
            Assert.Same(Resources.Load<TextAsset>("Textures_CN/PowerMeter"), Find<DRAVALIX_Sprite>().spriteData);
        }
    }

    [Fact]
    public void EnglishTakesTheEnArtAndMovesItsWords()
    {
        using (var h = new Harness())
        {
            // No language is written here, so the test expects the default boot to choose the EN
            // art and the EN word positions.
            h.Boot("Main");
            h.Step(2);
            Assert.Same(Resources.Load("Textures_EN/Title", typeof(Texture2D)), Obj("HallUIAll/Title").GetComponent<Renderer>().sharedMaterial.mainTexture);
            Assert.Same(Resources.Load<Sprite>("Sprites_EN/Logo"), Obj("HallUIAll/Logo").GetComponent<SpriteRenderer>().sprite);
            // The last argument is the decimal precision, so -0.3 only has to match to three
            // places.
            Assert.Equal(-0.3f, Obj("HallUIAll/ChoseAll/PressStart").transform.localPosition.x, 3);
            Assert.Equal(new Vector3(5.5f, -4.6f, 0), Obj("HallUIAll/VerText").transform.localPosition);
            // The title starts at x 0 and is expected at 0.2 after 0.15 s, so it is moved over
            // time rather than placed once at boot.
            Assert.Equal(0f, Obj("HallUIAll/Title").transform.localPosition.x);
            h.Seconds(0.15f);
            Assert.Equal(0.2f, Obj("HallUIAll/Title").transform.localPosition.x, 3);
        }
    }

    [Fact]
    public void TheSplashFadesItsWarningAndTheHallAnimates()
    {
        using (var h = new Harness())
        {
            // Booting "Start" runs the splash scene, which is expected to hand over to "Main" by
            // itself.
            h.Boot("Start");
            h.Step(1);
            Material warning = Obj("Start/warning").GetComponent<Renderer>().sharedMaterial;
            Assert.Equal(1f, warning.color.a);
            // The warning goes from alpha 1 to 0 within 1.6 s, and 0.5 s later the scene has
            // become "Main".
            h.Seconds(1.6f);
            Assert.Equal(0f, warning.color.a, 3);
            h.Seconds(0.5f);
            Assert.Equal("Main", h.Scene);
            h.Step(1);
            Transform press = Obj("HallUIAll/ChoseAll/PressStart").transform, rotator = Obj("HallUIAll/Rotator").transform;
            h.Seconds(0.5f);
            // Ranges are used because these are running animations: after 0.5 s the pulse, the
            // rotation and the fade are only known to lie inside a band.
            Assert.InRange(press.localScale.x, 1.1f, 1.2f);
            Assert.InRange(rotator.localEulerAngles.z, 60f, 80f);
            Assert.InRange(press.localPosition.y, -0.1f, 0.1f);
            Assert.InRange(Obj("HallUIAll/Logo").GetComponent<SpriteRenderer>().sharedMaterial.color.a, 0.5f, 0.9f);
            CameraShake shake = Find<CameraShake>();
            Vector3 pose = shake.transform.localEulerAngles;
            // shakeOK is set before SmallShake; the shake must move the camera within two frames
            // and, 0.5 s later, leave shakeOK true and the angles exactly at the starting pose.
            shake.shakeOK = true;
            shake.SmallShake();
            h.Step(2);
            Assert.NotEqual(pose, shake.transform.localEulerAngles);
            h.Seconds(0.5f);
            Assert.True(shake.shakeOK);
            Assert.Equal(pose, shake.transform.localEulerAngles);
            h.Console("key W", 40);   // the settings screen hides the carousel, then back
            h.Console("key W", 2);
            h.Seconds(0.5f);
            // The scale is sampled once the carousel is back and again 0.5 s later; a difference
            // shows the pulse runs again after being hidden.
            float big = press.localScale.x;
            h.Seconds(0.5f);
            Assert.NotEqual(big, press.localScale.x);
        }
    }

    [Fact]
    public void TheGameAnimatesItsWordsScoresTrailAndEffects()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            // Forty frames let the hall settle, then S is held for 25 frames to join and start
            // game 0.
            h.Step(40);
            h.Console("key S", 25);
            Transform title = Obj("GameAll0/UIAll/GameTitle").transform;
            h.Seconds(1.1f);
            // One second in, the title sits at (0, 1, 0); after another 2.1 s it is hidden and has
            // been moved to x 12.
            Assert.Equal(new Vector3(0, 1, 0), title.position);
            Material tip = Obj("GameAll0/SceneAll/TipWord1").GetComponent<Renderer>().sharedMaterial;
            Assert.InRange(tip.color.a, 0.2f, 1f);
            Material background = Obj("GameAll0/BackgroundMesh").GetComponent<Renderer>().sharedMaterial;
            // A positive x offset on the background texture shows it scrolls rather than staying
            // still.
            Assert.True(background.mainTextureOffset.x > 0);
            h.Seconds(2.1f);
            Assert.False(title.gameObject.activeSelf);
            Assert.Equal(new Vector3(12, 1, 0), title.position);

            // The effect is taken from the pool by name; it shows at scale 2, switches itself off
            // within 0.55 s and ends under the "GetScoreEff0_2" parent.
            GameObject eff = ObjectPool.PullObjectFromPool("GetScoreEff0");
            eff.SetActive(true);
            Assert.Equal(2f, eff.transform.localScale.x);
            h.Seconds(0.55f);
            Assert.False(eff.activeSelf);
            Assert.Equal("GetScoreEff0_2", eff.transform.parent.name);

            SceneAll0 scene = Find<SceneAll0>();
            h.Console("key S", 10);
            BoxMove ball = scene.boxMovecs;
            // Setting y speed equal to x speed makes the ball travel at 45 degrees, so the trail's
            // z rotation is expected at PI/4.
            ball.ySpeed = ball.xSpeed;
            h.Step(1);
            Assert.Equal(Mathf.PI / 4, Find<FireTrailArrow>().myPS.startRotation3D.z, 3);
            // Writing a score for player 0 is expected to switch on the pulsing UIBigSmall on that
            // player's score within two frames.
            GameManager.scoreCount[0] = 1;
            h.Step(2);
            Transform score = Obj("GameAll0/UIAll/ScoreP0").transform;
            Assert.True(score.GetComponent<UIBigSmall>().enabled);
            Transform word = scene.gameAllcs.uiAllcs.winWord[0].transform;
            word.gameObject.SetActive(true);
            h.Seconds(0.6f);
            Assert.Equal(1f, word.localScale.x, 3);
            // Turning the UI root off is expected to hide the win word and put the score back at
            // scale 1, so the pulse is reset on disable.
            scene.gameAllcs.uiAllcs.gameObject.SetActive(false);
            Assert.False(word.gameObject.activeSelf);
            Assert.Equal(1f, score.localScale.x);
        }
    }
}
