// J24: the I/O board over a serial port, the stand-in board answering on a socat pseudo-terminal that
// Config.ini's comX names: Framework_UART_Manager's serial path and Framework_COM_Manager.
using System.Threading;
using AndroidSide;
using UnityEngine;
using Xunit;

public class SerialTests
{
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
        Thread.Sleep(300);
        h.Step();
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
            Assert.True(Wait.Until(() => uart.GetData("Coin0") == 0));
            h.Console("io Coin0 2");
            Assert.True(Wait.Until(() => GlobalSetting.GetCoinIn(0) == 2));
            GlobalSetting.PayTicketsOut(0, 40);
            Assert.True(Wait.Until(() => h.Output.Contains("[board] Ticket0=30")));
            h.Console("io Ticketreturn0 30");
            Assert.True(Wait.Until(() => h.Output.Contains("[board] Ticket0=10")));

            AssertTimeoutAfterTwoSeconds(h, () => uart.ComError[0]);
            Assert.Equal(-1, uart.GetData("Coin0"));
            Assert.Equal(0, uart.GetData_Initial("Ticketreturn0"));
            h.Console("board on");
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
            Assert.Equal(-1, com.GetData("FrameNo"));
        }
    }

    [Fact]
    public void APortThatDoesNotOpenRaisesComErrorAndIsTriedAgain()
    {
        using (var h = Serial("UART", "/tmp/dravalix-no-such-port/" + System.Guid.NewGuid().ToString("N")))
        {
            h.Boot("Main");
            h.Seconds(2.1f);
            var uart = Framework_UART_Manager.instance;
            Assert.True(uart.ComError[0]);
            Assert.Equal(-1, uart.GetData("Coin0"));
            int frames = uart.fRunFrames[0];
            h.Seconds(2.1f);
            Assert.True(uart.fRunFrames[0] > frames);
        }
    }
}
