// J13 the hall's carousel, J14 the settings screen, J18 the turntable and J19 sound, in scene
// "Main" as player/ builds it.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HallTests
{
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    [Fact]
    public void TheCarouselTurnsWithTheTurntableAndStartsTheGameInFront()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Seconds(3);
            // Three seconds with no press must leave the carousel in place, with the version text
            // shown and the demo music playing.
            Assert.NotNull(Find<ChoseAll>());   // no game starts without a press
            Assert.Contains("[text] HallUIAll/VerText = Paddle Game V1.0.0", h.Output);
            Assert.Contains("[sound] Music_DEMO", h.Output);
            ChoseAll chose = Find<ChoseAll>();
            // One g turn moves from game 0 to game 1 and shows that game's name in front.
            h.Console("turn g 0.3", 30);
            Assert.Equal(1, chose.gameIndex);
            Assert.Contains("[texture] HallUIAll/ChoseAll/ChoseGame0/GameName = GameName1", h.Output);
            // Two l turns from game 1 are expected to reach game 2, with showIndex at 0.
            h.Console("turn l 0.3", 30);
            h.Console("turn l 0.3", 30);
            Assert.Equal(2, chose.gameIndex);
            Assert.Equal(0, chose.showIndex);
            // S starts the game in front: the hall is destroyed, game 2 starts and its BG2 music
            // plays.
            h.Console("key S", 25);
            Assert.True(Find<HallUIAll>() == null);
            Assert.Equal(2, Find<GameAll0>().whichGame);
            Assert.Contains("[sound] BG2", h.Output);
        }
    }

    [Fact]
    public void TheSettingsScreenEditsWithinBoundsAndSavesOnLeaving()
    {
        using (var h = new Harness())
        {
            // FightTimes is stored as 99 and AILevel as 2 before boot, so the edits below begin at
            // those values.
            IniConfig.Write("Setting", "FightTimes", 99, h.SettingFolder + "PlayerSetting.ini");
            IniConfig.Write("Setting", "AILevel", 2, h.SettingFolder + "PlayerSetting.ini");
            h.Boot("Main");
            h.Step(40);
            h.Console("key W", 40);
            SettingAll setting = Find<SettingAll>();
            Assert.NotNull(setting);
            h.Console("key S", 25);
            Assert.True(setting.canSetNow);
            // An l turn at 99 leaves FightTimes at 99, and one g turn lowers it to 98.
            h.Console("turn l 0.1", 25);
            Assert.Equal(99, GameManager.fightTimes);
            h.Console("turn g 0.1", 25);
            Assert.Equal(98, GameManager.fightTimes);
            h.Console("key S", 25);
            h.Console("turn l 0.1", 40);
            Assert.Equal(2, setting.setIndex);
            h.Console("key S", 25);
            // Two g turns from AILevel 2 stop at 1, so the second turn is held at the bound.
            h.Console("turn g 0.1", 25);
            h.Console("turn g 0.1", 25);
            Assert.Equal(1, GameManager.aiLevel);
            h.Console("key S", 25);
            h.Console("turn l 0.1", 40);
            Assert.Equal(1, setting.setIndex);
            h.Console("key S", 25);
            // One l turn on the volume row sets the Android music volume to 11 and shows 11.
            h.Console("turn l 0.1", 25);
            Assert.Contains("[android] music volume 11", h.Output);
            Assert.Contains("[text] HallUIAll/SettingAll/GameSetting0/RowVolume/SoundValueText = 11", h.Output);
            h.Console("key S", 25);
            // Leaving with W brings back the carousel, and only then do the edited 98 and 1 appear
            // in PlayerSetting.ini.
            h.Console("key W", 25);
            Assert.NotNull(Find<ChoseAll>());
            Assert.Equal(98, IniConfig.ReadInt("Setting", "FightTimes", 0, h.SettingFolder + "PlayerSetting.ini"));
            Assert.Equal(1, IniConfig.ReadInt("Setting", "AILevel", 0, h.SettingFolder + "PlayerSetting.ini"));
        }
    }

    [Fact]
    public void TurntablePacketsRaiseSpeedCountersThatDecayEachFrame()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(2);
            // The l packet is queued and the j packet given next, so both are read together.
            ConsoleInput.Enqueue("turn l 0.2");
            h.Console("turn j 0.2");
            Assert.Equal(3f, GameManager.playerTurnLeftSpeed[1]);
            Assert.True(GameManager.GetPlayerTurnLeft(1));
            Assert.True(GameManager.GetPlayerTurnRight(0));
            // The counter holds at 3 for 11 frames, drops to 2 on the 12th and reaches 0 two
            // frames later, falling by 1 each frame.
            h.Step(11);
            Assert.Equal(3f, GameManager.playerTurnLeftSpeed[1]);
            h.Step(1);
            Assert.Equal(2f, GameManager.playerTurnLeftSpeed[1]);
            h.Step(2);
            Assert.Equal(0f, GameManager.playerTurnLeftSpeed[1]);
            Assert.False(GameManager.GetPlayerTurnLeft(1));
            Assert.False(Find<BufButton>() != null && Find<BufButton>().gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void InModeZeroTheButtonsGiveTheTurns()
    {
        using (var h = new Harness())
        {
            // TurnTableMode 0 is written before boot, so holding A moves the carousel one game.
            IniConfig.Write("GAMEMODE", "TurnTableMode", 0, h.SettingFolder + "Config.ini");
            h.Boot("Main");
            h.Step(40);
            h.Console("key A 0.3", 30);
            Assert.Equal(1, Find<ChoseAll>().gameIndex);
        }
    }

    [Fact]
    public void SoundsPlayPerChannelMusicLoopsPerObjectAndTheMenuMutesThem()
    {
        using (var h = new Harness())
        {
            GlobalSetting.GetSettingPath();
            h.Boot("Main");
            h.Step(2);
            GameObject hall = Find<HallUIAll>().gameObject;
            AudioSource music = Find<DRAVALIX_SoundManage>().GetComponents<AudioSource>().Single(a => a.clip.name == "Music_DEMO");
            Assert.True(music.loop && music.isPlaying);
            // Playing the same looping music on the same object again does not log a second start.
            DRAVALIX_SoundManage.WavePlayer(hall, "Music_DEMO", 0, true, 1, true);
            Assert.Single(h.Lines("[sound] Music_DEMO"));
            // Global mute mutes the playing music. The test clip started afterwards on channel
            // "01" comes out as two sources, panned -1 and 1, and is not muted.
            DRAVALIX_SoundManage.SetAllMute(true);
            Assert.True(music.mute);
            DRAVALIX_SoundManage.PlaySoundInstance("DRAVALIX_SoundTest", "01", 1);
            AudioSource[] test = Find<DRAVALIX_SoundManage>().GetComponents<AudioSource>().Where(a => a.clip.name == "DRAVALIX_SoundTest").ToArray();
            Assert.Equal(new[] { -1f, 1f }, test.Select(a => a.panStereo));
            Assert.False(test[0].mute);
            DRAVALIX_SoundManage.Stop(hall);
            Assert.False(music.isPlaying);
            // Stopping the hall's sounds stops the music, and within 0.3 seconds every AudioSource
            // is removed from the manager.
            h.Seconds(0.3f);
            Assert.Empty(Find<DRAVALIX_SoundManage>().GetComponents<AudioSource>());

            DRAVALIX_SoundManage.PlaySoundInstance("Voice_Win0", 0, 1, true);
            Assert.Contains("[sound] Voice_Win0", h.Output);
            h.Output.Clear();
            Find<RealtimeSoundManager>().PlaySound(new Sound("Sound_MBQR", SoundType.SoundEffect));
            Assert.Equal(new[] { "[sound] Sound_MBQR" }, h.Output);
            h.Output.Clear();
            // Three exclusive sounds are played in a row with levels 3, 1 and 2, and only the
            // first one, GameOver at Level3, is logged.
            foreach (var (clip, level) in new[] { ("Sound_GameOver", PriorityLevel.Level3), ("Sound_HitItem", PriorityLevel.Level1), ("Sound_GetScore", PriorityLevel.Level2) })
                Find<RealtimeSoundManager>().PlaySound(new Sound(clip, SoundType.Exclusive, 1, level));
            Assert.Equal(new[] { "[sound] Sound_GameOver" }, h.Output);
        }
    }
}
