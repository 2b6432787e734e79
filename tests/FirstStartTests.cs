// J1: the first start copies the listed setting files and restarts; a later start goes to the
// splash and on to "Main".
using System.IO;
using UnityEngine;
using Xunit;

public class FirstStartTests
{
    [Fact]
    public void FirstStartCopiesAndRestartsThenTheSplashLeadsToMain()
    {
        // The setting files are not copied in beforehand, so this boot is a first start.
        using (var h = new Harness(copySettings: false))
        {
            h.Boot();
            h.Step(30);
            // The first start stops the engine and records exactly one relaunch, with the value
            // 2000.
            Assert.False(Engine.Running);
            Assert.Equal(new[] { 2000 }, h.Relaunches.ToArray());
            string[] listed = File.ReadAllText(Harness.Shipped + "DRAVALIX_SettingFileList.ini").Split(';');
            Assert.Contains("Menu0/Framework_Menu_Main.ini", listed);
            // Every name in the ';'-separated list must arrive in the setting folder
            // byte-for-byte.
            foreach (string name in listed)
                Assert.Equal(File.ReadAllBytes(Harness.Shipped + name), File.ReadAllBytes(h.SettingFolder + name));

            // A marker section is added before the second start. It still reads 1 afterwards, so
            // the second start does not copy the setting files again.
            File.AppendAllText(h.SettingFolder + "Config.ini", "\n[MARK]\nkept = 1\n");
            h.Restart();
            h.Step(2);
            Assert.Equal("Start", h.Scene);
            Assert.Equal(1, IniConfig.ReadInt("MARK", "kept", 0, h.SettingFolder + "Config.ini"));
            // The splash is still showing after 1.9 seconds and has moved on to "Main" 0.2 seconds
            // later. No second relaunch happens.
            h.Seconds(1.9f);
            Assert.Equal("Start", h.Scene);
            h.Seconds(0.2f);
            Assert.Equal("Main", h.Scene);
            Assert.Single(h.Relaunches);
        }
    }
}
