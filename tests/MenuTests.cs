// J9 the operator menu as player/ builds it: key M in "Main", keys U/D/L/R (arrows) and M, the
// board's keys, touch clicks; its pages, the yes/no prompt, saving and the restart.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Prefix of the output lines printed for the menu's labels; Shown and the assertions append a
    /// label name to it.
    /// </summary>
    const string UI = "[text] DRAVALIX_Framework_Root/Framework_Menu/Framework_Menu_UI/";

    /// <summary>
    /// The optional function gets the text of Config.ini and returns its replacement before boot;
    /// the caller owns the returned harness and disposes it.
    /// </summary>
    static Harness Open(Func<string, string> config = null)
    {
        var h = new Harness();
        if (config != null) File.WriteAllText(h.SettingFolder + "Config.ini", config(File.ReadAllText(h.SettingFolder + "Config.ini")));
        h.Boot("Main");
        h.Step(5);
        return h;
    }

    /// <summary>
    /// M is held 5 frames, U, D and L map to arrow keys held 3 frames, and any other letter falls
    /// through to RightArrow, so R means right.
    /// </summary>
    static void Keys(Harness h, string keys)
    {
        foreach (char k in keys)
            h.Console("key " + (k == 'M' ? "M" : k == 'U' ? "UpArrow" : k == 'D' ? "DownArrow" : k == 'L' ? "LeftArrow" : "RightArrow"), k == 'M' ? 5 : 3);
    }

    /// <summary>The rows of the last shown text of that label, highlight tags left in.</summary>
    static string[] Shown(Harness h, string label, string path = UI) =>
        h.Lines(path + label + " = ").Last().Substring((path + label + " = ").Length).Split(new[] { "\\n" }, StringSplitOptions.None);

    /// <summary>
    /// The highlight tags are removed so a selected row compares equal to an unselected one.
    /// </summary>
    static string Value(Harness h, int row) => Shown(h, "Values")[row].Replace("[FF9933]", "").Replace("[-]", "");

    /// <summary>
    /// Reads the live row value by id from the menu manager; First throws when no row carries that
    /// id.
    /// </summary>
    static float Setting(string id) =>
        UnityEngine.Object.FindObjectOfType<Framework_Menu_Manager>().Menu_Main_Array.First(r => r.strValueID == id).Value;

    /// <summary>
    /// After the keys, the engine must have stopped within 1.2 s and a relaunch with the activity's
    /// restart delay must have been requested.
    /// </summary>
    static void BackToGame(Harness h, string keys)
    {
        Keys(h, keys);
        h.Seconds(1.2f);
        Assert.False(Engine.Running);
        Assert.Contains(AndroidSide.DRAVALIXActivity.RestartDelayMs, h.Relaunches);
    }

    [Fact]
    public void KeyMOpensTheMenuAndBackToGameSavesTheSettingsTheRestartUses()
    {
        using (var h = Open())
        {
            // A looped background sound is started so exactly one AudioSource exists; Single then
            // checks that opening the menu muted it.
            DRAVALIX_SoundManage.WavePlayer(GameObject.Find("DRAVALIX_Framework_Root"), "BG0", 0, true, 1, true);
            Keys(h, "M");
            Assert.Equal("BackState", h.Scene);
            Assert.Equal("[FF9933]Game Setting[-]", Shown(h, "Items")[0]);
            Assert.True(UnityEngine.Object.FindObjectsOfType<AudioSource>().Single().mute);
            // Up from the first row wraps to the last one, row 11.
            Keys(h, "U");
            Assert.Equal("[FF9933]Back to Game[-]", Shown(h, "Items")[11]);
            Keys(h, "DRRDLDL");
            Assert.Equal(new[] { "On", "1", "[FF9933]7[-]" }, Shown(h, "Values").Take(3));
            BackToGame(h, "DDDRUR");
            // Leaving through Back to Game writes the changed volume to the settings file before
            // the restart.
            Assert.Contains("Root.GameMode.Volume=7", File.ReadAllLines(h.SettingFolder + "DRAVALIX_htGameSetting.ini"));

            h.Restart("Main");
            h.Step(5);
            // After the restart the saved values are read back, and volume 7 gives a listener
            // volume of 0.7.
            Assert.Equal(new[] { 1, 1, 7 }, new[] { GlobalSetting.IsFreePlay(), GlobalSetting.GetCoinsPerRound(), GlobalSetting.GetSysVolume() });
            Assert.Equal(0.7f, AudioListener.volume, 3);
        }
    }

    [Fact]
    public void LanguageSwitchesEveryTextAndTheRestartKeepsIt()
    {
        using (var h = Open())
        {
            Keys(h, "MDDR");
            // Switching the language changes the row texts and the title at once, before any save.
            Assert.Equal("[FF9933]语言: 中文[-]", Shown(h, "Items")[2]);
            Assert.Equal("主菜单", Shown(h, "Title")[0]);
            BackToGame(h, "UUUR");
            Assert.Equal(1, IniConfig.ReadInt("MenuSetting", "Root.Language", 0, h.SettingFolder + "DRAVALIX_htGameSetting.ini"));
            h.Restart("Main");
            h.Step(5);
            Keys(h, "M");
            Assert.Equal("[FF9933]游戏设置[-]", Shown(h, "Items")[0]);
        }
    }

    [Fact]
    public void ValuesWrapInTheirBoundsAndStepThroughDigitAndPercentLists()
    {
        using (var h = Open())
        {
            Keys(h, "MR");
            // Each tuple is keys, row and expected text: row 1 wraps 1 to 10 on left and 10 to 1
            // on right, row 2 wraps 10 to 0, and the percent list steps from 100% left to 500%,
            // then right twice to 200%.
            foreach (var step in new[] { ("R", 0, "On"), ("R", 0, "Off"), ("DL", 1, "1"), ("L", 1, "10"), ("R", 1, "1"),
                                         ("DRR", 2, "10"), ("R", 2, "0"), ("L", 2, "10"), ("DDDRDRD", 1, "100%"), ("L", 1, "500%"), ("RR", 1, "200%") })
            {
                Keys(h, step.Item1);
                Assert.Equal(step.Item3, Value(h, step.Item2));
            }
            // The row shown as 200% stores 2, so percent entries are kept as fractions.
            Assert.Equal(2f, Setting("PayOutValue"));
            // The board's repair key steps the value up to 300% and the service coin key steps it
            // back down to 200%.
            h.Console("io KeyRepair 1", 8);
            Assert.Equal("300%", Value(h, 1));
            h.Console("io KeyServerCoin 1", 8);
            Assert.Equal("200%", Value(h, 1));
        }
    }

    [Fact]
    public void OutputTestSkipsHiddenRowsSendsOnThenOffAndPlaysTheSpeaker()
    {
        // With one player configured, the 2P rows are hidden, so Lamp 1P is followed directly by
        // All Lamps.
        using (var h = Open(c => c.Replace("TotalPlayers = 2", "TotalPlayers = 1")))
        {
            Keys(h, "MDDDDR");
            Assert.Equal(new[] { "[FF9933]Lamp 1P[-]", "All Lamps", "Left Speaker" }, Shown(h, "Items").Take(3));
            Keys(h, "DR");
            h.Seconds(1);
            // Testing all lamps sends both on, then both off, in that order.
            Assert.Equal(new[] { "[board] Lamp0=1", "[board] Lamp1=1", "[board] Lamp0=0", "[board] Lamp1=0" }, h.Lines("[board] Lamp"));
            Keys(h, "DR");
            Assert.Contains("[sound] DRAVALIX_SoundTest", h.Output);
        }
    }

    [Fact]
    public void InputTestShowsTheBoardsInputsUntilMenuKey()
    {
        using (var h = Open())
        {
            // The input test page is entered and left running; the coin inputs below must show up
            // in its Values text.
            Keys(h, "MDDDR");
            h.Seconds(0.6f);
            h.Console("io Coin0 1", 6);
            h.Seconds(0.6f);
            h.Console("io Coin1 3", 6);
            Assert.Contains(h.Lines(UI + "Values"), l => l.Contains(" = 1\\n0\\n"));
            Assert.Contains(h.Lines(UI + "Values"), l => l.Contains(" = 0\\n3\\n"));
            // Menu on the keyboard and KeyM on the board both leave the input test and return to
            // its row.
            Keys(h, "M");
            Assert.Equal("[FF9933]Input Test[-]", Shown(h, "Items")[3]);
            Keys(h, "R");
            h.Console("io KeyM 1", 6);
            Assert.Equal("[FF9933]Input Test[-]", Shown(h, "Items")[3]);
        }
    }

    [Fact]
    public void TimePageSetsTheClockByCommandAndPcInformationReadsThisMachine()
    {
        using (var h = Open())
        {
            int year = DateTime.Now.Year;
            Keys(h, "MDDDDDR");
            Assert.Equal(year.ToString(), Value(h, 0));
            Keys(h, "RUR");
            // Changing the year is applied through a shell date command, which starts with the
            // raised year.
            Assert.StartsWith("[android] date -s \"" + (year + 1), h.Lines("[android] date").Single());
            Keys(h, "DR");
            string[] info = Shown(h, "Values");
            Assert.EndsWith(" GB", info[3]);
            // Rows 4 to 6 are expected to show the monitor name, the screen size and the game
            // version; row 3 ends in GB.
            Assert.Equal(new[] { "LCD monitor", Screen.width + "X" + Screen.height, "Paddle Game V1.0.0" }, info.Skip(4).Take(3));
            h.Seconds(0.6f);
            Keys(h, "M");
            Assert.Equal("[FF9933]PC Information[-]", Shown(h, "Items")[6]);
        }
    }

    [Fact]
    public void BookkeepingShowsEachPlayerAndTheSumAndOffersOnlyBack()
    {
        using (var h = Open())
        {
            h.Console("io Coin0 2", 4);
            h.Console("io Coin1 1", 4);
            // Player 1 gets two coins and four tickets, player 2 one coin, so the ratios are 4/2 =
            // 2.00, 0/1 = 0.00 and 4/3 = 1.33.
            GlobalSetting.PayTicketsOut(0, 4);
            Keys(h, "MDDDDDDDR");
            var page = UnityEngine.Object.FindObjectOfType<Framework_Menu_Bookkeeping>();
            string[,] cells = page.g_strCellText;
            Assert.Equal(new[] { "Player", "Coins", "Tickets", "Ratio", "1", "2", "4", "2.00", "2", "1", "0", "0.00", "Total", "3", "4", "1.33" },
                cells.Cast<string>());
            // Choosing Back only hides the page and leaves the coin counts untouched.
            Keys(h, "DDUR");
            Assert.False(page.gameObject.activeSelf);
            Assert.Equal(2, GlobalSetting.GetCoinIn(0));
            string columns = h.SettingFolder + "Menu0/ConfigReadOnly.ini";
            // Removing the Ratio column from the read-only config and opening the page again drops
            // that column, so the layout is read on each entry.
            File.WriteAllText(columns, File.ReadAllText(columns).Replace("ColumnName3 = Ratio,比率\n", ""));
            Keys(h, "R");
            Assert.Equal(new[] { "Player", "Coins", "Tickets", "1", "2", "4", "2", "1", "0", "Total", "3", "4" },
                page.g_strCellText.Cast<string>());
            // No Logs folder means nothing was reset while viewing.
            Assert.False(Directory.Exists(h.AppFolder + "Logs"));
        }
    }

    [Fact]
    public void RecordPagesPageThroughTheirRowsAndResetAfterAYes()
    {
        using (var h = Open())
        {
            string stat = h.SettingFolder + "DRAVALIX_Statistic.txt";
            // Eleven rows give two pages and ten give one, so a page holds ten rows.
            File.WriteAllLines(stat, Enumerable.Range(0, 11).Select(i => i + "\tGame" + i + "\t" + i));
            File.WriteAllLines(h.SettingFolder + "DRAVALIX_Counter_EachDay_Coins_2020-01.txt",
                Enumerable.Range(1, 12).Select(d => "2020-01-" + d.ToString("00") + "\tWed\t01:00\t2\t1\t0.50\t0"));
            Keys(h, "MUUUR");
            var page = UnityEngine.Object.FindObjectOfType<Framework_Menu_Bookkeeping>();
            Assert.Equal("P1/2", page.Menu_entPageNo2.text);
            Keys(h, "R");
            Assert.Equal("P2/2", page.Menu_entPageNo2.text);
            Assert.EndsWith("= Game10", h.Lines("[text] Cell(Clone) = Game").Last());
            // This path answers yes to the reset: the file is removed, the row count drops to 0
            // and a copy is kept under Logs.
            Keys(h, "DDRRRURDR");
            Assert.False(File.Exists(stat));
            Assert.Equal(0, Framework_GameInformation.DRAVALIX_Infor.iRowCount);
            Assert.Single(Directory.GetFiles(h.AppFolder + "Logs", "DRAVALIX_Statistic.txt", SearchOption.AllDirectories));
            // Both an empty file and exactly ten rows must show a single page.
            foreach (int rows in new[] { 0, 10 })
            {
                File.WriteAllLines(stat, Enumerable.Range(0, rows).Select(i => i + "\tGame" + i + "\t" + i));
                Keys(h, "R");
                Assert.Equal("P1/1", page.Menu_entPageNo2.text);
                Keys(h, "DR");
            }

            Keys(h, "UR");
            Assert.Equal("P1/2", page.Menu_entPageNo2.text);
            Keys(h, "DDRDRDR");
            // Resetting the daily record deletes every month file and moves them to a DailyRecord
            // folder under Logs.
            Assert.Empty(Directory.GetFiles(h.SettingFolder, "DRAVALIX_Counter_EachDay_Coins_*"));
            Assert.Single(Directory.GetDirectories(h.AppFolder + "Logs", "*DailyRecord"));
        }
    }

    [Fact]
    public void ResettingTheGameSettingsRestoresAFractionalDefault()
    {
        using (var h = new Harness())
        {
            string rows = h.SettingFolder + "Menu0/Framework_Menu_Main.ini";
            // The Volume row's default 8 is replaced by 7.5 in the tab-separated rows file before
            // boot.
            File.WriteAllText(rows, File.ReadAllText(rows).Replace("\t0,0\t8\tshowvalue\t0,10\t", "\t0,0\t7.5\tshowvalue\t0,10\t"));
            h.Boot("Main");
            h.Step(5);
            Keys(h, "MUURDRUR");
            // Resetting the game settings must restore 7.5, so defaults are not rounded to whole
            // numbers.
            Assert.Equal(7.5f, Setting("Volume"));
        }
    }

    [Fact]
    public void GameResetRowsClearWhatTheirPlaceSaysAfterAYesOnly()
    {
        using (var h = Open())
        {
            Array2DFloat_Manager coins = GlobalSetting.DRAVALIX_Coins;
            // Every coin cell is set to 5, then the test waits until the backup file has been
            // written.
            coins.Memset(5);
            Assert.True(Wait.Until(() => File.Exists(h.SettingFolder + "DRAVALIX_CoinsBackup.txt")));
            // Kept as a constant because the same value changes are applied again later.
            const string change = "RDDLDDDRDRDRDDRU";
            Keys(h, "M" + change + "UURDDDDDR");
            Assert.Equal(new[] { 7f, 2f }, new[] { Setting("Volume"), Setting("PayOutValue") });
            Keys(h, "R");
            Assert.Equal(5f, coins.GetCell(0, 0));
            foreach (var reset in new[] { ("RUR", 0, 2), ("URDR", 1, 3) })
            {
                Keys(h, reset.Item1);
                // Each reset row must clear its own cell in row 1 and leave the other cell at 5.
                Assert.Equal(new[] { 0f, 5f }, new[] { coins.GetCell(1, reset.Item2), coins.GetCell(1, reset.Item3) });
            }
            Keys(h, "UURDR");
            Assert.Equal(new[] { 7f, 1f }, new[] { Setting("Volume"), Setting("PayOutValue") });
            Keys(h, "URDR");
            Assert.Equal(8f, Setting("Volume"));
            Keys(h, "DDDDDRDD" + change + "UURRDR");
            Assert.Equal(new[] { 8f, 1f, 0f }, new[] { Setting("Volume"), Setting("PayOutValue"), coins.GetCell(1, 3) });
            Assert.True(Wait.Until(() => File.Exists(h.SettingFolder + "DRAVALIX_Coins.txt")));
            coins.Memset(5);
            Keys(h, "DDDRDR");
            Assert.Equal(0f, coins.GetCell(0, 2));
            Assert.Equal(2, Directory.GetDirectories(h.AppFolder + "Logs", "*DeleteAllRecord").Length);
            // A full reset is expected to leave two DeleteAllRecord folders and send Reset=1 to
            // the board.
            Assert.Contains("[board] Reset=1", h.Output);
        }
    }

    [Fact]
    public void TouchClicksSelectEnterAndStepValuesAndAnswerThePrompt()
    {
        // Touch mode turns the screen clicks below into selection, entry and value steps.
        using (var h = Open(c => c.Replace("ControlMode = Key", "ControlMode = Touch")))
        {
            GlobalSetting.DRAVALIX_Coins.SetCell(0, 0, 5);
            Keys(h, "M");
            foreach (var (x, y) in new[] { (416, 442), (416, 442), (416, 442), (598, 442), (598, 442), (234, 442) })
                h.Console("click " + x + " " + y, 5);
            Assert.Equal("[FF9933]200%[-]", Shown(h, "Values")[1]);
            foreach (var (x, y) in new[] { (416, 390), (416, 390), (416, 208), (416, 208), (416, 338), (416, 338), (416, 286), (416, 286) })
                h.Console("click " + x + " " + y, 5);
            Assert.Equal(0f, GlobalSetting.DRAVALIX_Coins.GetCell(0, 0));
        }
    }

    [Fact]
    public void RowTextsAndValueListsFollowTheirRules()
    {
        // An uninitialized instance is used, so the private helpers run without Unity start-up and
        // see only their arguments.
        object menu = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Framework_Menu_Manager));
        object Call(string name, params object[] args) =>
            typeof(Framework_Menu_Manager).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, args);
        // GetTrueStringValue picks a part split at "^"; an index past the parts gives a single
        // space, and text without "^" comes back whole.
        Assert.Equal(new object[] { "Kai", " ", "Plain" },
            new[] { Call("GetTrueStringValue", "Off^Kai", 1), Call("GetTrueStringValue", "Off^Kai", 2), Call("GetTrueStringValue", "Plain", 1) });
        // GetIrregularValue steps through the list: from 7, one step up gives 5 and one down gives
        // 20, and 0.1 in a percent list steps to 0.25.
        Assert.Equal(new object[] { 5f, 20f, 0.25f },
            new[] { Call("GetIrregularValue", "5_10_20", 7f, 1), Call("GetIrregularValue", "5_10_20", 7f, -1), Call("GetIrregularValue", "10%_25%", 0.1f, 1) });
        // A percent list is recognised only when every entry ends in "%", and a lone "5" is not
        // counted as digital.
        Assert.Equal(new object[] { false, true, false },
            new[] { Call("IsDigital", "5"), Call("IsPercent", "10%_25%"), Call("IsPercent", "10%_25") });
    }
}
