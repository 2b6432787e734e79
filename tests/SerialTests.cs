// J24: the I/O board over a serial port, the stand-in board answering on a socat pseudo-terminal that
// Config.ini's comX names: Framework_UART_Manager's serial path and Framework_COM_Manager.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using AndroidSide;
using UnityEngine;
using Xunit;

public class SerialTests
{
    /// <summary>
    /// Builds a fresh harness and, before any scene boots, writes the port into the comX key of the
    /// named section of the harness's Config.ini; with no port given it uses SerialBoard.Folder
    /// followed by h.Package.
    /// </summary>
    static Harness Serial(string section, string port = null)
    {
        var h = new Harness();
        IniConfig.Write(section, "comX", port ?? SerialBoard.Folder + h.Package, h.SettingFolder + "Config.ini");
        return h;
    }

    /// <summary>Board off: once a reply still on its way is read, no good reply comes for 2 s.</summary>
    static void AssertTimeoutAfterTwoSeconds(Harness h, System.Func<bool> comError)
    {
        h.Console("board off");
        // The sleep is wall-clock time and the Step then reads whatever reached the port, so the
        // timed window below starts only after the last reply from the board before it went off.
        Thread.Sleep(300);
        h.Step();
        // The 1.9 s and 0.2 s steps bracket the 2 s limit: ComError must still be false at 1.9 s
        // and true by 2.1 s, so a timeout that fires early or late fails one of the two asserts.
        h.Seconds(1.9f);
        Assert.False(comError());
        h.Seconds(0.2f);
        Assert.True(comError());
    }

    [Fact]
    public void CoinsTicketsAndComErrorGoOverTheSerialPort()
    {
        using (var h = Serial("UART"))
        {
            h.Boot("Main");
            var uart = Framework_UART_Manager.instance;
            // GetData gives -1 while there is no good reply, as the asserts after the timeout and
            // in the unopened-port test show, so waiting for 0 waits for the first good reply.
            Assert.True(Wait.Until(() => uart.GetData("Coin0") == 0));
            h.Console("io Coin0 2");
            Assert.True(Wait.Until(() => GlobalSetting.GetCoinIn(0) == 2));
            // Paying 40 out of seat 0 must first tell the board Ticket0=30, then, once the board
            // reports 30 returned, Ticket0=10, the 40 owed less the 30 returned.
            GlobalSetting.PayTicketsOut(0, 40);
            Assert.True(Wait.Until(() => h.Output.Contains("[board] Ticket0=30")));
            h.Console("io Ticketreturn0 30");
            Assert.True(Wait.Until(() => h.Output.Contains("[board] Ticket0=10")));

            AssertTimeoutAfterTwoSeconds(h, () => uart.ComError[0]);
            // While ComError is set a live input reads -1, but GetData_Initial still gives 0 for
            // Ticketreturn0.
            Assert.Equal(-1, uart.GetData("Coin0"));
            Assert.Equal(0, uart.GetData_Initial("Ticketreturn0"));
            h.Console("board on");
            // Turning the board back on must clear ComError within 5 s and bring Coin0 back to 0.
            Assert.True(Wait.Until(() => !uart.ComError[0], 5));
            Assert.Equal(0, uart.GetData("Coin0"));
        }
    }

    [Fact]
    public void TheComManagerReadsTheSameInputsOnItsOwnFiles()
    {
        using (var h = Serial("COM"))
        {
            h.Boot("Main");
            var com = Framework_COM_Manager.instance;
            Assert.True(Wait.Until(() => com.GetData("Coin0") == 0));
            h.Console("io Coin0 2");
            Assert.True(Wait.Until(() => com.GetData("Coin0") == 2));
            h.Console("io FrameNo 7 1");
            Assert.True(Wait.Until(() => com.GetData("FrameNo") == 7));
            AssertTimeoutAfterTwoSeconds(h, () => com.ComError[0]);
            // After the timeout FrameNo reads -1 as well, not only the coin input.
            Assert.Equal(-1, com.GetData("FrameNo"));
        }
    }

    [Fact]
    public void AComPayoutIsSentOnceWhenAnotherOutputIsSetBeforeTheBoardAnswers()
    {
        using (var h = Serial("COM"))
        {
            h.Boot("Main");
            var com = Framework_COM_Manager.instance;
            Assert.True(Wait.Until(() => com.GetData("Coin0") == 0));
            // With the board off, Ticket0 and then Lamp0 are set, each followed by a Step, so both
            // outputs are pending before the board answers again.
            h.Console("board off");
            Thread.Sleep(300);
            h.Step();
            com.SetData("Ticket0", 5);
            h.Step();
            com.SetData("Lamp0", 1);
            h.Step();
            h.Console("board on");
            // Lamp0=1 reaching the board shows the later output went through, and the payout of 5
            // must also be among the board's lines.
            Assert.True(Wait.Until(() => h.Output.Contains("[board] Lamp0=1"), 5));
            Assert.Contains("[board] Ticket0=5", h.Output);
        }
    }

    /// <summary>A board of the test's own on a socat pseudo-terminal: the n-th frame the program writes
    /// (n from 0) gets answer(n) in one write, as a real line can run replies together.</summary>
    sealed class RawBoard : IDisposable
    {
        /// <summary>
        /// Dispose kills this process, after which the reader thread's Read returns 0 or throws
        /// IOException and the thread ends.
        /// </summary>
        readonly Process m_Socat;

        public RawBoard(string port, int frameLength, Func<int, byte[]> answer)
        {
            // socat links a raw pseudo-terminal with echo off at port to its own standard input
            // and output, so bytes the program writes to the port come out of socat's stdout and
            // bytes written to its stdin reach the program unchanged.
            m_Socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + port + " STDIO") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // The port file exists only once socat has made the link; waiting up to 5 s keeps the
            // program from booting against a missing port.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(port), 5000));
            Stream from = m_Socat.StandardOutput.BaseStream, to = m_Socat.StandardInput.BaseStream;
            new Thread(() =>
            {
                var frame = new byte[frameLength];
                try
                {
                    // An answer is sent only after exactly frameLength bytes are in, so a frame
                    // that arrives split, say 8 bytes as 3 and then 5, still gets one answer and
                    // one count in n.
                    for (int n = 0; ; n++)
                    {
                        for (int got = 0, r; got < frameLength; got += r)
                            if ((r = from.Read(frame, got, frameLength - got)) <= 0) return;
                        // The whole reply goes out in one write and flush, so replies that answer
                        // joins together reach the program in one piece.
                        byte[] reply = answer(n);
                        to.Write(reply, 0, reply.Length);
                        to.Flush();
                    }
                }
                catch (IOException) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_Socat.Kill();
            m_Socat.WaitForExit();
        }
    }

    /// <summary>A reply of that length with Coin0 (its first field) set, its checksum right or wrong.</summary>
    static byte[] Reply(int length, byte coin0, bool good = true)
    {
        var reply = new byte[length];
        reply[0] = 0xAA;
        reply[1] = coin0;
        // The last byte is the bitwise complement of the sum of the others, plus 1 when good is
        // false; for length 8 and coin0 1 the sum is 0xAA + 1 = 0xAB, so the byte is 0x54, or 0x55
        // when spoiled.
        reply[length - 1] = (byte)(~reply.Take(length - 1).Sum(b => b) + (good ? 0 : 1));
        return reply;
    }

    /// <summary>
    /// Any section other than "UART" reads Framework_COM_Manager.
    /// </summary>
    static int Coin0(string section) => section == "UART" ? Framework_UART_Manager.instance.GetData("Coin0") : Framework_COM_Manager.instance.GetData("Coin0");

    /// <summary>
    /// The UART path is given 8-byte frames and 15-byte replies, the COM path 10 and 16.
    /// </summary>
    [Theory]
    [InlineData("UART", 8, 15)]
    [InlineData("COM", 10, 16)]
    public void AReplyRunTogetherWithTheNextIsReadOnce(string section, int frameLength, int replyLength)
    {
        // A new path per test run, so no two tests share a pseudo-terminal.
        string port = "/tmp/dravalix-test-" + Guid.NewGuid().ToString("N");
        using (var h = Serial(section, port))
        using (new RawBoard(port, frameLength, n => n == 0 ? Reply(replyLength, 1).Concat(Reply(replyLength, 0)).ToArray() : Reply(replyLength, 0)))
        {
            h.Boot("Main");
            int read = 0;
            // The predicate is never true, since a count is never negative, so Wait.Until polls
            // for the full 2 s while read counts the polls at which Coin0 is 1; exactly one such
            // poll is required, and Coin0 must end at 0 from the second, joined reply.
            Wait.Until(() => (read += Coin0(section) == 1 ? 1 : 0) < 0, 2);
            Assert.Equal(1, read);
            Assert.Equal(0, Coin0(section));
        }
    }

    [Theory]
    [InlineData("UART", 8, 15)]
    [InlineData("COM", 10, 16)]
    public void ABadReplyIsCountedAndTheFrameSentAgain(string section, int frameLength, int replyLength)
    {
        string port = "/tmp/dravalix-test-" + Guid.NewGuid().ToString("N");
        // Only the first reply (n == 0) has a spoiled checksum, so Coin0 becomes 2 only after the
        // frame has been sent again.
        using (var h = Serial(section, port))
        using (new RawBoard(port, frameLength, n => Reply(replyLength, 2, n != 0)))
        {
            h.Boot("Main");
            bool error = false;
            // With |= a ComError seen at any poll stays recorded even if it clears later; the wait
            // ends at the first error or at Coin0 == 2, and the assert requires that one bad reply
            // never raised ComError.
            Assert.True(Wait.Until(() => (error |= (section == "UART" ? Framework_UART_Manager.instance.ComError : Framework_COM_Manager.instance.ComError)[0]) || Coin0(section) == 2));
            Assert.False(error);
        }
    }

    [Theory]
    [InlineData("UART", 8, 15)]
    [InlineData("COM", 10, 16)]
    public void AReplyAfterAStrayByteIsMovedToTheFrontWhole(string section, int frameLength, int replyLength)
    {
        string port = "/tmp/dravalix-test-" + Guid.NewGuid().ToString("N");
        // Every reply is preceded by one 0 byte, so it never starts at the front of what is read;
        // Coin0 reaching 3 shows the whole reply was found behind the stray byte.
        using (var h = Serial(section, port))
        using (new RawBoard(port, frameLength, n => new byte[] { 0 }.Concat(Reply(replyLength, 3)).ToArray()))
        {
            h.Boot("Main");
            Assert.True(Wait.Until(() => Coin0(section) == 3));
        }
    }

    [Fact]
    public void APortThatDoesNotOpenRaisesComErrorAndIsTriedAgain()
    {
        string port = "/tmp/dravalix-test-" + Guid.NewGuid().ToString("N");
        using (var h = Serial("UART", port))
        {
            h.Boot("Main");
            // Nothing has made the port yet, so it cannot open; after 2.1 s ComError must be set
            // and Coin0 read -1.
            h.Seconds(2.1f);
            var uart = Framework_UART_Manager.instance;
            Assert.True(uart.ComError[0]);
            Assert.Equal(-1, uart.GetData("Coin0"));
            // The board appears only now, without a reboot, so clearing ComError within 5 s
            // requires the port to be tried again.
            using (new RawBoard(port, 8, n => Reply(15, 0)))
                Assert.True(Wait.Until(() => !uart.ComError[0], 5));
        }
    }
}
