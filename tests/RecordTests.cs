// J6 the daily record files, J7 the game statistics, as the framework root in "Main" keeps them.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class RecordTests
{
    /// <summary>
    /// Month and Today come from the current clock, matching how the record files are named and
    /// dated.
    /// </summary>
    static string Month => DateTime.Now.ToString("yyyy-MM");
    static string Today => DateTime.Now.ToString("yyyy-MM-dd");

    [Fact]
    public void TodaysCoinsAndTicketsGoToTheMonthFileAndItsBackup()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(3);
            // Alpha1 and the service coin input are counted, and four tickets are paid to player
            // 0.
            h.Console("key Alpha1", 2);
            h.Console("io KeyServerCoin0 1", 2);
            h.Seconds(3);
            h.Console("io KeyServerCoin0 1", 3);
            GlobalSetting.PayTicketsOut(0, 4);
            string main = h.SettingFolder + "DRAVALIX_Counter_EachDay_Coins_" + Month + ".txt";
            string backup = h.SettingFolder + "DRAVALIX_Counter_EachDay_Coins_" + Month + "Backup.txt";
            // After 31 s the month file holds today's line ending in coins, tickets, ratio 4.00
            // and service coins, while the backup does not yet.
            h.Seconds(31);
            string line = File.ReadAllLines(main)[0];
            Assert.StartsWith(Today + "\t", line);
            Assert.EndsWith("\t1\t4\t4.00\t1", line);
            Assert.DoesNotContain("\t1\t4\t", File.ReadAllText(backup));
            // The backup is expected to catch up only 30 s later.
            h.Seconds(30);
            Assert.EndsWith("\t1\t4\t4.00\t1", File.ReadAllLines(backup)[0]);
        }
    }

    [Fact]
    public void LogLinesParseAndANewDayGetsItsOwnLine()
    {
        // The line is split on tabs; field seven is the service coin count and 0.40 the ticket
        // rate.
        var log = new LOGFORMAT("2026-12-01\tTue\t01:59\t10\t4\t0.40\t2");
        Assert.Equal(2, log.serverCoin);
        Assert.Equal(0.4f, log.outTicketRate, 3);
        // Adding one minute turns 01:59 into 02:00; under the German culture the rate is still
        // written with a dot.
        log.AdjRunOfTime(1);
        Harness.InCulture("de-DE", () => Assert.Equal("2026-12-01\tTue\t02:00\t10\t4\t0.40\t2", log.ToString()));
        // A line of six fields still parses, with three tickets.
        Assert.Equal(3, new LOGFORMAT("2026-12-01\tTue\t00:00\t6\t3\t0.50").ticket);
        // A non-numeric coin field fails the format check.
        Assert.False(LOGFORMAT.FormatChecking("2026-12-01\tTue\t00:00\tx\t3\t0.50"));

        using (var h = new Harness())
        {
            GlobalSetting.GetSettingPath();
            File.WriteAllText(h.SettingFolder + "DRAVALIX_Counter_EachDay_Coins_2000-01.txt", "2000-01-01\tSat\t00:10\t7\t0\t0.00\t0\n");
            var file = new LOGFILE(h.SettingFolder, "2000-01");
            file.ReadFile();
            // The file holds only an older day, so changing today's coins adds a new line after it
            // and leaves the old line as it was.
            file.AdjModifyCurrentLogCoin(2);
            file.WriteFile(false);
            string[] lines = File.ReadAllLines(h.SettingFolder + "DRAVALIX_Counter_EachDay_Coins_2000-01.txt");
            Assert.Equal("2000-01-01\tSat\t00:10\t7\t0\t0.00\t0", lines[0]);
            Assert.StartsWith(Today + "\t", lines[1]);
            Assert.True(file.MatchCurrentLogDate(Today));
        }
    }

    [Fact]
    public void StatisticsCountByIdAndNameAndAreSavedWithABackup()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(2);
            // Calls add up by id: 1 + 2 + 1 gives 4 for id 0, and the call without a name keeps
            // the name already set.
            Framework_GameInformation.AddInfor(0, "Paddle");
            Framework_GameInformation.AddInfor(0, "Paddle", 2);
            Framework_GameInformation.AddInfor(0);
            Framework_GameInformation.AddInfor(1, "Power");
            Assert.Equal("4", Framework_GameInformation.DRAVALIX_Infor.GetCell(1, 2));
            h.Seconds(10.1f);
            // The file is written within 10.1 s with id 1 first; its backup appears only later.
            Assert.Equal("1\tPower\t1\n0\tPaddle\t4\n", File.ReadAllText(h.SettingFolder + "DRAVALIX_Statistic.txt").Replace("\r", ""));
            Assert.False(File.Exists(h.SettingFolder + "DRAVALIX_StatisticBackup.txt"));
            h.Seconds(5.1f);
            // The main file is deleted before the restart, so the data read after it must come
            // from the backup, with "Power" in row 0.
            File.Delete(h.SettingFolder + "DRAVALIX_Statistic.txt");
            h.Restart("Main");
            h.Step(2);
            Assert.Equal("Power", Framework_GameInformation.DRAVALIX_Infor.GetCell(0, 1));
        }
    }
}
