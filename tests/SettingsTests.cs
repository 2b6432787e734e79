// J2: IniConfig reading and writing, and GlobalSetting's paths, language and player count from the
// shipped setting files.
using System.IO;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Each test gets its own temp file, so writes in one never reach another.
    /// </summary>
    static string Ini(string text)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// TotalPlayers sits in two sections with different values, the first one carries a tab and a
    /// ";two seats" remark after it, and a line starting with ";" comes before any section header.
    /// </summary>
    const string Sample = "; players = 9\n[GAMEMODE]\nTotalPlayers = 2\t;two seats\nName = Paddle\n[MENU]\nTotalPlayers = 4\nRate = 1.5\n";

    [Fact]
    public void ReadsKeysOfTheirSectionOnly()
    {
        string path = Ini(Sample);
        // The same key reads 2 or 4 by section, and the remark after 2 is not taken as part of the
        // value.
        Assert.Equal(2, IniConfig.ReadInt("GAMEMODE", "TotalPlayers", 1, path));
        Assert.Equal(4, IniConfig.ReadInt("MENU", "TotalPlayers", 1, path));
        Assert.Equal("Paddle", IniConfig.ReadString("GAMEMODE", "Name", "x", path));
        Assert.Equal(1.5f, IniConfig.ReadFloat("MENU", "Rate", 0, path));
    }

    [Fact]
    public void MissingKeySectionOrFileGivesTheDefault()
    {
        string path = Ini(Sample);
        Assert.Equal(7, IniConfig.ReadInt("GAMEMODE", "Missing", 7, path));
        Assert.Equal("d", IniConfig.ReadString("NOSECTION", "Name", "d", path));
        // "Paddle" does not parse as a float, so the default is returned just as for a missing
        // key.
        Assert.Equal(-1f, IniConfig.ReadFloat("GAMEMODE", "Name", -1, path));
        Assert.Equal(3, IniConfig.ReadInt("GAMEMODE", "TotalPlayers", 3, path + ".none"));
        // The line starting with ";" is not read as a key, even with an empty section name.
        Assert.Equal(3, IniConfig.ReadInt("", "; players", 3, path));
    }

    [Fact]
    public void WriteReplacesAValueAndKeepsItsRemarkAndTheRest()
    {
        string path = Ini(Sample);
        // Write changes an existing key, adds a key to an existing section and adds a new section;
        // the asserts after it check the remark and the untouched MENU and Name values are still
        // there.
        IniConfig.Write("GAMEMODE", "TotalPlayers", 3, path);
        IniConfig.Write("GAMEMODE", "Added", "yes", path);
        IniConfig.Write("NEW", "Key", 5, path);
        Assert.Equal(3, IniConfig.ReadInt("GAMEMODE", "TotalPlayers", 1, path));
        Assert.Contains(";two seats", File.ReadAllText(path));
        Assert.Equal("yes", IniConfig.ReadString("GAMEMODE", "Added", "", path));
        Assert.Equal(5, IniConfig.ReadInt("NEW", "Key", 0, path));
        Assert.Equal(4, IniConfig.ReadInt("MENU", "TotalPlayers", 1, path));
        Assert.Equal("Paddle", IniConfig.ReadString("GAMEMODE", "Name", "x", path));
    }

    [Fact]
    public void GlobalSettingReadsTheShippedFiles()
    {
        using (var h = new Harness())
        {
            Assert.Equal(h.SettingFolder, GlobalSetting.GetSettingPath());
            Assert.Equal(h.SettingFolder + "Menu0/", GlobalSetting.GetMenuPath());
            Assert.Equal(h.SettingFolder + "Config.ini", GlobalSetting.GetConfigPath());
            Assert.True(File.Exists(GlobalSetting.GetConfigReadOnlyPath()));
            // The shipped files give two players, language 0, and Sounds_EN/ as the folder for
            // Sounds.
            Assert.Equal(2, GlobalSetting.GetTotalPlayers());
            Assert.Equal(0, GlobalSetting.GetLanguage());
            Assert.Equal("Sounds_EN/", GlobalSetting.GetLangPath("Sounds"));
        }
    }
}
