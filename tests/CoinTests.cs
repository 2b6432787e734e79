// J3 coins by key and by board, saved and read back; J4 the board link; J5 tickets; J11 the coin
// table in SQLite. Each runs scene "Main" as player/ builds it, with the board stand-in on USB.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CoinTests
{
    /// <summary>
    /// Every call reads the coin file again, so each assertion sees what the save thread has
    /// written so far. Cells splits a row at tabs.
    /// </summary>
    static string Row(Harness h, int row) => File.ReadAllLines(h.SettingFolder + "DRAVALIX_Coins.txt")[row];
    static string[] Cells(Harness h, int row) => Row(h, row).Split('\t');

    [Fact]
    public void CoinKeysAreSavedAndReadBackWithTheBackupAsFallback()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(2);
            // Alpha1 is pressed three times and Alpha2 once, each held for 2. The first three
            // cells are expected to read 3,0,3 for row 0 and 1,0,1 for row 1.
            foreach (string key in new[] { "Alpha1", "Alpha1", "Alpha1", "Alpha2" }) h.Console("key " + key, 2);
            // The backup file shows up only after the save thread has run. Waiting for it before
            // reading the rows means the main file has been written by then too.
            Assert.True(Wait.Until(() => File.Exists(h.SettingFolder + "DRAVALIX_CoinsBackup.txt"), 2));
            Assert.Equal(new[] { "3", "0", "3" }, Cells(h, 0).Take(3));
            Assert.Equal(new[] { "1", "0", "1" }, Cells(h, 1).Take(3));

            h.Restart("Main");
            h.Step(2);
            Assert.Equal(3, GlobalSetting.GetCoinIn(0));
            File.Delete(h.SettingFolder + "DRAVALIX_Coins.txt");
            // The main coin file was deleted before this restart, so player 1's total of 1 has to
            // come from the backup file.
            h.Restart("Main");
            h.Step(2);
            Assert.Equal(1, GlobalSetting.GetTotalCoinIn(1));
        }
    }

    [Fact]
    public void TheOnScreenCoinButtonShownByTheCornerClickCreditsPlayerOne()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(2);
            // The click at 830, 518 brings up the on-screen coin button, and the "gui Coin" press
            // then adds one coin for player 0.
            h.Console("click 830 518");
            h.Console("gui Coin", 2);
            Assert.Equal(1, GlobalSetting.GetCoinIn(0));
        }
    }

    [Fact]
    public void BoardCoinsAndServiceCoinsCreditPlayersWhileTheBoardAnswers()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(3);
            h.Console("io Coin0 2", 4);
            Assert.Equal(2, GlobalSetting.GetCoinIn(0));
            // A service-coin press in the first seconds after boot leaves cell (0,4) at 0. The
            // same press after three more seconds sets cells (0,4) and (1,4) to 1 and raises
            // player 0's coins from 2 to 3.
            h.Console("io KeyServerCoin 1", 4);
            Assert.Equal(0f, GlobalSetting.DRAVALIX_Coins.GetCell(0, 4));
            h.Seconds(3);
            h.Console("io KeyServerCoin 1", 4);
            Assert.Equal(1f, GlobalSetting.DRAVALIX_Coins.GetCell(0, 4));
            Assert.Equal(1f, GlobalSetting.DRAVALIX_Coins.GetCell(1, 4));
            Assert.Equal(3, GlobalSetting.GetCoinIn(0));

            h.Console("board off", 3);
            // This coin arrives while the board is silent. GetData reports -1 and the coin is not
            // counted: the later board coin takes the count from 3 to 4, not 5.
            h.Console("io Coin0 1", 4);
            Assert.Equal(-1, Framework_UART_Manager.instance.GetData("Coin0"));
            h.Console("board on");
            h.Seconds(1.2f);
            h.Console("io Coin0 1", 4);
            Assert.Equal(4, GlobalSetting.GetCoinIn(0));
        }
    }

    [Fact]
    public void WithTwoCoinInputsAPlayerBothCreditHimAndTheServiceKeyStillCounts()
    {
        using (var h = new Harness())
        {
            string config = h.SettingFolder + "Config.ini";
            // PosPerCoin is changed in Config.ini before boot, so the second coin input, Coin1,
            // also credits player 0.
            File.WriteAllText(config, File.ReadAllText(config).Replace("PosPerCoin = 1", "PosPerCoin = 2"));
            h.Boot("Main");
            h.Step(3);
            h.Console("io Coin1 2", 4);
            Assert.Equal(2, GlobalSetting.GetCoinIn(0));
            h.Seconds(3);
            h.Console("io KeyServerCoin 1", 4);
            Assert.Equal(1f, GlobalSetting.DRAVALIX_Coins.GetCell(1, 4));
        }
    }

    [Fact]
    public void OwedTicketsGoOutInBatchesUntilReturned()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(3);
            // Of the 40 tickets owed, the first batch asks the board for 30 and the remainder
            // stays owed at 40 until returns arrive.
            GlobalSetting.PayTicketsOut(0, 40);
            h.Step(4);
            Assert.Contains("[board] Ticket0=30", h.Output);
            Assert.Equal(40, GlobalSetting.GetRestTickets(0));
            // Returning 30 sends the next batch of 10. Returning those 10 brings the owed count to
            // 0 and leaves 40 in cell (0,3).
            h.Console("io Ticketreturn0 30", 4);
            Assert.Contains("[board] Ticket0=10", h.Output);
            h.Console("io Ticketreturn0 10", 4);
            Assert.Equal(0, GlobalSetting.GetRestTickets(0));
            Assert.Equal(40f, GlobalSetting.DRAVALIX_Coins.GetCell(0, 3));
        }
    }

    [Fact]
    public void EachBatchReachesTheBoardOnceWhenItsReplyIsLateOrAnotherOutputIsSetMeanwhile()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(3);
            h.Console("io Ticketreturn0 30");
            h.Console("zlb 1C 01 28 00 00 00", 4);   // the return is read as the first batch goes out
            Assert.Contains("[board] Ticket0=10", h.Output);
            h.Console("io Ticketreturn0 10", 4);
            // With the board silent, two more zlb commands are given 1.5 seconds each. Once it
            // answers again, both outputs are expected to reach the board: Ticket0=20 and
            // Ticket1=12.
            h.Console("board off");
            h.Console("zlb 1C 01 14 00 00 00");
            h.Seconds(1.5f);
            h.Console("zlb 1C 02 0C 00 00 00");
            h.Seconds(1.5f);
            h.Console("board on");
            h.Seconds(1.5f);
            Assert.Contains("[board] Ticket0=20", h.Output);
            Assert.Contains("[board] Ticket1=12", h.Output);
        }
    }

    [Fact]
    public void TicketsStillOwedAreSentAgainAfterARestart()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(3);
            GlobalSetting.PayTicketsOut(1, 12);
            // The test waits until the batch was sent and the backup exists, so the owed 12
            // tickets are on disk before the restart.
            Assert.True(Wait.Until(() => h.Output.Contains("[board] Ticket1=12") && File.Exists(h.SettingFolder + "DRAVALIX_CoinsBackup.txt")));
            h.Restart("Main");
            // The output is cleared after the restart, so the Ticket1=12 found below can only come
            // from the new run sending the owed tickets again.
            h.Output.Clear();
            h.Step(4);
            Assert.Contains("[board] Ticket1=12", h.Output);
        }
    }

    [Fact]
    public void TheSaveThreadWritesOnlyWhenACountChanges()
    {
        using (var h = new Harness())
        {
            File.WriteAllText(h.SettingFolder + "DRAVALIX_Coins.txt", "5\n2\n");
            h.Boot("Main");
            // For 0.8 after boot the pre-written file must stay byte-for-byte the same, since no
            // count has changed, while its first cell is still loaded as 5 coins.
            Assert.False(Wait.Until(() => File.ReadAllText(h.SettingFolder + "DRAVALIX_Coins.txt") != "5\n2\n", 0.8f));
            Assert.Equal(5, GlobalSetting.GetCoinIn(0));
            h.Console("key Alpha2", 2);
            // Alpha2 raises row 1's first cell from 2 to 3. The rewrite then gives row 0 its full
            // 16 cells, where the pre-written row had one.
            Assert.True(Wait.Until(() => Cells(h, 1)[0] == "3"));
            Assert.Equal(16, Cells(h, 0).Length);
        }
    }

    [Fact]
    public void CoinTableInSqliteIsSeededAndPaddedToTheRows()
    {
        using (var h = new Harness())
        {
            GlobalSetting.GetSettingPath();
            // Loading 2 rows of 3 from an empty table returns "" the first time.
            Assert.Equal("", DRAVALIX_CoinsSave.SqlLoadCoin(2, 3));
            DRAVALIX_CoinsSave.SqlSaveCoin(new[] { "5", "1", "0" }, "1", 3);
            DRAVALIX_CoinsSave.CloseDB();
            // Rows are joined by "_" and cells by ",". Row 0 reads 0,0,0 and row 1 holds the saved
            // 5,1,0.
            Assert.Equal("0,0,0_5,1,0", DRAVALIX_CoinsSave.SqlLoadCoin(2, 3));
            DRAVALIX_CoinsSave.CloseDB();
            Assert.Equal("", DRAVALIX_CoinsSave.SqlLoadCoin(4, 3));
            DRAVALIX_CoinsSave.CloseDB();
            Assert.Equal("0,0,0_5,1,0_0,0,0_0,0,0", DRAVALIX_CoinsSave.SqlLoadCoin(4, 3));
            DRAVALIX_CoinsSave.CloseDB();
        }
    }
}
