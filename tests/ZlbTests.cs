// J10: the network box as DRAVALIX_ZLB joins it in scene "Main" (under the framework root): the
// frames the box sends (console `zlb`), the reports the program writes ([zlb] lines), the check
// number, the licence refusal, the byte orders and the state labels on the hall.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;
using ZLB;
using ZXing;

public class ZlbTests
{
    /// <summary>
    /// Forty '0' characters, the hex text of twenty zero bytes, used where reports carry no id; id
    /// below is the 40-character form of bytes 1 to 20.
    /// </summary>
    static readonly string Id0 = new string('0', 40);
    /// <summary>
    /// UTF-8 bytes as space-separated two-digit uppercase hex, the form the zlb console command
    /// takes, e.g. "ABC" gives "41 42 43".
    /// </summary>
    static string Hex(string s) => string.Join(" ", Encoding.UTF8.GetBytes(s).Select(b => b.ToString("X2")));

    /// <summary>
    /// Copies the green channel into a gray buffer whose top row comes first, so for height 3
    /// output row 0 is texture row 2, then hands it to ZXing; it gives null when no code is found.
    /// </summary>
    static string Decode(Texture2D t)
    {
        Color32[] px = t.GetPixels32();
        var gray = new byte[px.Length];
        for (int y = 0; y < t.height; y++)   // the texture's rows go up from the bottom
            for (int x = 0; x < t.width; x++) gray[y * t.width + x] = px[(t.height - 1 - y) * t.width + x].g;
        return new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(gray, t.width, t.height, RGBLuminanceSource.BitmapFormat.Gray8))?.Text;
    }

    static int DailyCoins()
    {
        // currentLog is a non-public instance field, so it is read by reflection to get the day's
        // coin count.
        LOGFILE log = Object.FindObjectOfType<DRAVALIX_DailyRecord>().GetCurrentLogFile();
        return ((LOGFORMAT)typeof(LOGFILE).GetField("currentLog", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(log)).coin;
    }

    [Fact]
    public void OnceTheBoxAnswersItIsAskedForQrCodesAndTheDeviceCodeAndGetsTheDailyRecord()
    {
        using (var h = new Harness())
        {
            // A daily coin file exists before boot, so the report sent once the box answers
            // carries values taken from it.
            File.WriteAllText(h.SettingFolder + "DRAVALIX_Counter_EachDay_Coins_2020-01.txt", "2020-01-05\tSun\t01:30\t12\t7\t0.58\t3\n");
            h.Boot("Main");
            h.Seconds(3);
            // Before the box sends anything the program sends nothing and the hall shows NO for
            // both Net and Connect.
            Assert.Empty(h.Lines("[zlb]"));
            Assert.Contains("[text] HallUIAll/ZLB_Text/Net = NO", h.Output);
            Assert.Contains("[text] HallUIAll/ZLB_Text/Connect = NO", h.Output);
            // After the box's first frame, three requests in this order and one report starting 40
            // 00 74 must go out within 1.5 s.
            h.Console("zlb 05 00");
            h.Seconds(1.5f);
            Assert.Equal(new[] { "[zlb] 00 01 70", "[zlb] 00 02 70", "[zlb] 00 00 FE 5041524D04" }, h.Lines("[zlb] 00"));
            Assert.EndsWith("1401050C0000000300000007000000", h.Lines("[zlb] 40 00 74 ").Single());
            // Each seat's QR text arrives as hex, and Decode must read the same text back from
            // that seat's texture.
            h.Console("zlb 70 01 " + Hex("seat one"));
            h.Console("zlb 70 02 " + Hex("seat two"), 3);
            h.Console("zlb FE 00 04 41 42 43");
            Assert.Contains("[text] HallUIAll/ZLB_Text/Connect = OK", h.Output);
            Assert.Contains("[text] HallUIAll/ZLB_Text/Net = OK", h.Output);
            Assert.Equal("seat one", Decode(DRAVALIX_ZLB.instance.GetQRTexture(0)));
            Assert.Equal("seat two", Decode(DRAVALIX_ZLB.instance.GetQRTexture(1)));
            Assert.Equal("ABC", ZLB_Info.ZLB_DeviceCode);
            // A second copy of the DRAVALIX_ZLB object must leave the Connect label at OK.
            Object.Instantiate(DRAVALIX_ZLB.instance.gameObject);   // a second one, destroyed as a duplicate
            h.Step(2);
            Assert.Equal("[text] HallUIAll/ZLB_Text/Connect = OK", h.Lines("[text] HallUIAll/ZLB_Text/Connect").Last());
            // Seven seconds later there are still only the three requests, so they are not sent
            // again.
            h.Seconds(7);
            Assert.Equal(3, h.Lines("[zlb] 00").Length);
        }
    }

    [Fact]
    public void TheBoxCreditsCoinsOwesTicketsAndSetsTheClockButTheLicenceServerAlwaysRefuses()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(3);
            // The server-time request is started by hand here.
            DRAVALIX_ZLB.instance.StartCoroutine(DRAVALIX_ZLB.instance.IEGetServerDateTime());
            // After these two coin frames, cells 0 to 2 of row 0 must read 7, 0, 7, cell 10 must
            // read 7, seat 1 must have 2 coins in, and the day's record must hold 7 + 2 = 9.
            h.Console("zlb 06 01 05 00", 2);
            h.Console("zlb 06 00 02 00", 2);
            Assert.Equal(new[] { 7f, 0, 7 }, Enumerable.Range(0, 3).Select(c => GlobalSetting.DRAVALIX_Coins.GetCell(0, c)));
            Assert.Equal(7f, GlobalSetting.DRAVALIX_Coins.GetCell(0, 10));
            Assert.Equal(2, GlobalSetting.GetCoinIn(1));
            Assert.Equal(9, DailyCoins());
            // The ticket frame must leave seat 0 owing 10 and tell the board Ticket0=10.
            h.Console("zlb 1C 01 0A 00 00 00", 3);
            Assert.Equal(10, GlobalSetting.GetRestTickets(0));
            Assert.Contains("[board] Ticket0=10", h.Output);
            // The time request goes out once within 2.5 s; the box's time frame then sets the
            // clock through date -s, and 6 s later a second request must have gone out.
            h.Seconds(2.5f);
            Assert.Single(h.Lines("[zlb] 00 00 73"));
            h.Seconds(5);
            h.Console("zlb 73 00 18 03 05 09 07 02");
            Assert.Contains("[android] date -s \"20240305.090702\"", h.Output);
            Assert.True(DRAVALIX_ZLB.instance.bGetServerTime);
            h.Seconds(6);
            Assert.Equal(2, h.Lines("[zlb] 00 00 73").Length);

            // Whatever the box sends for each seat, both seats end forbidden and without
            // permission.
            foreach (string seat in new[] { "01", "02", "00" }) h.Console("zlb 08 " + seat + " 00");
            h.Console("zlb 10 00 01 02 03 04");
            Assert.True(DRAVALIX_ZLB.instance.GetForbid(0) && DRAVALIX_ZLB.instance.GetForbid(1));
            Assert.False(DRAVALIX_ZLB.instance.GetPermission(0) || DRAVALIX_ZLB.instance.GetPermission(1));
        }
    }

    [Fact]
    public void MessagesFromTheBoxAreKeptForTheGameAndShortOnesChangeNothing()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(3);
            DRAVALIX_ZLB zlb = DRAVALIX_ZLB.instance;
            int started = -2, user = -2;
            var tags = new List<int>();
            // The handlers record their arguments, and ReceiveMsgEvent keeps each tag in the order
            // it arrives.
            zlb.NetGameStartEvent = p => started = p;
            zlb.UserIDGetEvent = p => user = p;
            zlb.ReceiveMsgEvent = tags.Add;
            h.Console("zlb 07 02", 0);
            h.Console("zlb 16 02 01", 0);
            h.Console("zlb 05 01", 2);   // read before the first two reach the main thread
            Assert.Equal((1, 1), (started, user));
            Assert.Equal(new[] { 0x07, 0x16, 0x05 }, tags);
            // GetNetStartGame reports a start once and then false; GetMatchBonus, GetBonus and
            // GetTransmissionData below likewise give their value once, then -1, false or null.
            Assert.True(zlb.GetNetStartGame(1));
            Assert.False(zlb.GetNetStartGame(1));
            h.Console("zlb 0A 02 34 12");
            // The two data bytes 34 12 give 0x1234, low byte first, as do the four-byte values
            // below, e.g. 04 03 02 01 giving 0x01020304.
            Assert.Equal(0x1234, zlb.GetMatchRank(1));
            h.Console("zlb 12 00 1E 01 02");
            zlb.GetMatchInfo(out int time, out int players);
            // 1E gives a time of 30 and 01 02 gives 0x0201 players.
            Assert.Equal((30, 0x0201), (time, players));
            h.Console("zlb 15 00 04 03 02 01");
            Assert.Equal(0x01020304, zlb.GetMatchBonus());
            Assert.Equal(-1, zlb.GetMatchBonus());
            h.Console("zlb 19 00 05 00 00 00");
            h.Console("zlb 1A 00 06 00 00 00");
            Assert.Equal((5, 6), (zlb.GetCollectBonus(), zlb.GetFixedBonus()));
            // A four-byte rank, a four-byte score (E8 03 00 00 is 1000) and then the name as
            // UTF-8.
            h.Console("zlb 17 01 03 00 00 00 E8 03 00 00 " + Hex("Ann"));
            Assert.True(zlb.GetCurUserRankInfo(0, out ZLBRankInfo mine));
            Assert.Equal((3, 1000, "Ann"), (mine.Rank, mine.Score, mine.Name));
            h.Console("zlb 18 00 01 00 00 00 10 27 00 00 " + Hex("Bo"));
            Assert.True(zlb.GetOtherRankInfo(out ZLBRankInfo best));
            Assert.Equal((1, 10000, "Bo"), (best.Rank, best.Score, best.Name));
            h.Console("zlb 6F 02 01 10 00");
            h.Console("zlb 1B 01");
            Assert.True(zlb.GetBonus(out int seat, out int type, out int number));
            Assert.Equal((1, 1, 16), (seat, type, number));
            Assert.False(zlb.GetBonus(out seat, out type, out number));
            Assert.True(zlb.GetBackToNormal());
            h.Console("zlb FF 00 01 02");
            Assert.Equal(new byte[] { 1, 2 }, zlb.GetTransmissionData());
            Assert.Null(zlb.GetTransmissionData());

            // Each frame is shorter than its full form; the checks after it require that none of
            // them changes a value or logs an exception, and the short time frame logs
            // ServerTimeError.
            foreach (string frame in new[] { "0A 01 05", "12 00 01", "15 00 01", "17 01 01 02", "18 00 01", "19 00 01", "1C 01 05", "6F 01 01", "73 00 18 03" })
                h.Console("zlb " + frame);
            h.Step(2);
            Assert.Equal(0, zlb.GetMatchRank(0));
            Assert.Equal(0, GlobalSetting.GetRestTickets(0));
            Assert.False(zlb.GetCurUserRankInfo(0, out mine) || zlb.GetOtherRankInfo(out best));
            Assert.Equal((-1, -1), (zlb.GetMatchBonus(), zlb.GetCollectBonus()));
            Assert.Contains("ServerTimeError", h.Output);
            Assert.DoesNotContain(h.Output, l => l.Contains("Exception"));
        }
    }

    [Fact]
    public void ReportsCarryTheCheckNumberFromTheBoxsFirstAckAndItWrapsPast255()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(3);
            DRAVALIX_ZLB zlb = DRAVALIX_ZLB.instance;
            // The same twenty bytes the box sends in the 16 frame below, and reports sent after it
            // carry them in place of Id0.
            string id = string.Concat(Enumerable.Range(1, 20).Select(i => i.ToString("X2")));
            zlb.GameOver(0, 3, 0x1234);
            h.Console("zlb 16 02 " + string.Join(" ", Enumerable.Range(1, 20).Select(i => i.ToString("X2"))));
            zlb.SendStageEnd(1, 2, 300);
            zlb.SendGameMode(1, 4);
            zlb.ApplyBonus(1);
            zlb.ApplyBonus(0);
            // The check number stays 0 until the box's 6C frame, then becomes 1.
            Assert.Equal(0, zlb.SendMsgCheckNum);
            h.Console("zlb 6C 01 00");
            Assert.Equal(1, zlb.SendMsgCheckNum);
            GlobalSetting.PayTicketsOut(1, 0x0102);
            zlb.SendTicket(1);
            zlb.SendTicket(1);
            zlb.GameOver(0, 1, 2, 3, 4, 5);
            // Set to 255, the next report carries FF and the number then wraps to 1, not 0.
            zlb.SendMsgCheckNum = 255;
            zlb.GameOver(0, 0, 0);
            Assert.Equal(1, zlb.SendMsgCheckNum);
            zlb.SendTransmissionData(new List<byte> { 1, 2 });
            Assert.Equal(new[]
            {
                "[zlb] 00 01 65 00" + Id0 + "033412",
                "[zlb] 00 02 6A " + id + "022C01",
                "[zlb] 00 02 6B " + id + "04",
                "[zlb] 00 02 6F " + id,
                "[zlb] 00 02 6C 01" + id + "010201",
                "[zlb] 00 01 65 02" + Id0 + "0102000300040500",
                "[zlb] 00 01 65 FF" + Id0 + "000000",
                "[zlb] 00 00 FF 0102",
            }, h.Lines("[zlb] 00"));

            // A code already present or not present sends nothing: 3 gives 03, 5 gives 0305, the
            // second 3 nothing, removing 3 gives 05, removing the absent 9 nothing, and ClearError
            // an empty list.
            foreach (byte code in new byte[] { 3, 5, 3 }) zlb.SendError(code);
            zlb.SendError(3, false);
            zlb.SendError(9, false);
            zlb.ClearError();
            Assert.Equal(new[] { "[zlb] 40 00 67 03", "[zlb] 40 00 67 0305", "[zlb] 40 00 67 05", "[zlb] 40 00 67" }, h.Lines("[zlb] 40 00 67"));

            // Stage times go out as three two-byte fields, low byte first, with the unset middle
            // one 0: 300, 0 and 5 give 2C01 0000 0500; the two AddInfor values are reported by
            // seat index, not by the order they were added.
            zlb.SetStageTime(0, 300);
            zlb.SetStageTime(2, 5);
            zlb.SetStageWinScore(1, 7);
            Framework_GameInformation.AddInfor(1, "B", 2);
            Framework_GameInformation.AddInfor(0, "A", 3);
            foreach (string tag in new[] { "0B", "0C", "0D" }) h.Console("zlb " + tag + " 00");
            Assert.Equal(new[] { "[zlb] 80 00 0B 2C0100000500", "[zlb] 80 00 0C 00000700", "[zlb] 80 00 0D 0300000002000000" }, h.Lines("[zlb] 80"));
            h.Console("key M", 5);
            h.Console("key UpArrow", 3);
            h.Console("key RightArrow", 3);
            Assert.Equal("[zlb] 40 00 71 " + GlobalSetting.GetCoinsPerRound().ToString("X2") + "01" + GlobalSetting.GetMenuPayOut().ToString("X2") + "02" + Id0,
                h.Lines("[zlb] 40 00 71").Single());

            // Int2ByteArr writes the low byte first and keeps only the bytes asked for, so 0x1FF
            // in 2 bytes is FF 01, while Byte2Int reads the first byte as high, so {1, 2} gives
            // 0x0102.
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, zlb.Int2ByteArr(0x01020304, 4));
            Assert.Equal(new byte[] { 0xFF, 0x01 }, zlb.Int2ByteArr(0x1FF, 2));
            Assert.Equal(0x0102, zlb.Byte2Int(new byte[] { 1, 2 }));
        }
    }

    [Fact]
    public void CoinsPutInAreReportedFiveSecondsAfterTheLastOneAt255AFrameAtMost()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(3);
            // Two coins 3 s apart: nothing is sent 4.5 s after the second and one report follows
            // within the next second, so the five seconds count from the last coin.
            h.Console("key Alpha1", 2);
            h.Seconds(3);
            h.Console("key Alpha1", 2);
            h.Seconds(4.5f);
            Assert.Empty(h.Lines("[zlb]"));
            h.Seconds(1);
            Assert.Equal(new[] { "[zlb] 00 01 68 00" + Id0 + "020201" }, h.Lines("[zlb]"));
            // The 300 coins go out as 255 (FF) in one frame and the remaining 45 (2D) in a later
            // one.
            GlobalSetting.InsertServerCoin(1);
            GlobalSetting.InsertCoins(1, 300);
            h.Seconds(12.5f);
            Assert.Equal(new[] { "[zlb] 00 02 68 00" + Id0 + "FF2C01", "[zlb] 00 02 68 00" + Id0 + "010104", "[zlb] 00 02 68 00" + Id0 + "2D2D01" },
                h.Lines("[zlb] 00 02"));
        }
    }
}
