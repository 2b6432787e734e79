// J4: the I/O board link over USB as Framework_UART_Manager runs it: frame packing, the reply's
// 0xAA search and checksum, the inputs' IO types, the key repeat in the menu and ComError.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BoardLinkTests
{
    static T Field<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    static bool CheckReply(Framework_UART_Manager uart, byte[] bytes)
    {
        bytes.CopyTo(Field<byte[][]>(uart, "UART_Read_buf")[0], 0);
        Field<int[]>(uart, "iReadReturnLen")[0] = bytes.Length;
        return (bool)typeof(Framework_UART_Manager).GetMethod("UART_ReadDataCheckSumOK", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(uart, new object[] { 0 });
    }

    /// <summary>
    /// TestMode and Lamp1 are set after three frames of running, and three more frames are stepped
    /// so the packed frame has been built and sent before the log and the write buffer are checked.
    /// </summary>
    [Fact]
    public void OutputsArePackedIntoAChecksummedFrameThatReachesTheBoard()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(3);
            Framework_UART_Manager.instance.SetData("TestMode", 1);
            Framework_UART_Manager.instance.SetData("Lamp1", 200);
            h.Step(3);
            Assert.Contains("[board] TestMode=1", h.Output);
            Assert.Contains("[board] Lamp1=200", h.Output);
            // Write slot 0 holds the last frame packed for the board; the test reads it through
            // reflection, so a renamed field fails here with a NullReferenceException.
            byte[] frame = Field<byte[][]>(Framework_UART_Manager.instance, "UART_Write_buf")[0];
            // After the 0x55 lead byte, TestMode=1 is expected at index 3 and Lamp1=200 at index
            // 6, and every other byte up to index 6 is zero.
            Assert.Equal(new byte[] { 0x55, 0, 0, 1, 0, 0, 200 }, frame.Take(7));
            // The zero bytes add nothing, so the sum is 0x55 + 1 + 200 = 286 (0x11E). Its low byte
            // 0x1E, complemented and masked, gives 0xE1 = 225.
            Assert.Equal((byte)(~(0x55 + 1 + 200) & 0xFF), frame[7]);
        }
    }

    [Fact]
    public void RepliesAreFoundAfterTheirStartByteAndCheckedBySum()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(1);
            var uart = Framework_UART_Manager.instance;
            var reply = new byte[15];
            reply[0] = 0xAA;
            reply[1] = 3;
            // The last of the 15 bytes is the check byte. The sum is 0xAA + 3 = 173 (0xAD), and
            // its complement masked to a byte is 0x52.
            reply[14] = (byte)(~(0xAA + 3) & 0xFF);
            // Two stray bytes come before the 0xAA start byte, so the check has to search for the
            // start byte and not assume it sits at index 0.
            Assert.True(CheckReply(uart, new byte[] { 0x12, 0x34 }.Concat(reply).ToArray()));
            // After a passing check, byte 1 of the buffer is the reply's 3. The found reply has
            // therefore been moved to the front of the buffer, past the two stray bytes.
            Assert.Equal(3, Field<byte[][]>(uart, "UART_Read_buf")[0][1]);
            reply[14]++;
            // A checksum that is one too high makes the whole reply fail.
            Assert.False(CheckReply(uart, reply));
            // Only 10 of the 15 reply bytes are given, and the reported length of 10 must make the
            // check fail even though the older bytes remain in the buffer.
            Assert.False(CheckReply(uart, reply.Take(10).ToArray()));
        }
    }

    [Fact]
    public void InputTypesGivePulsesRawValuesAndRepeats()
    {
        // Three read types are used here: IOType -1 gives a one-shot pulse, -2 passes the raw
        // value, and a positive IOType with an Interval makes a held key repeat.
        var pulse = new UART_ReadManager { Name = "KeyM", Bits = 8, IOType = -1 };
        var raw = new UART_ReadManager { Name = "Coin0", Bits = 8, IOType = -2 };
        var repeat = new UART_ReadManager { Name = "KeyM", Bits = 8, IOType = 30, Interval = 10 };
        var pulses = new System.Collections.Generic.List<int>();
        var repeats = new System.Collections.Generic.List<int>();
        // The key is held for 70 calls in a row. Both the pulse field and the repeat field get the
        // same held value on every call.
        for (int i = 1; i <= 70; i++)
        {
            pulse.SetValue(1);
            repeat.SetValue(1);
            pulses.Add(pulse.Data);
            if (repeat.Data == 1) repeats.Add(i);
        }
        // The pulse field reports 1 only on the first call of the hold, so the 70 samples sum to
        // 1.
        Assert.Equal(1, pulses.Sum());
        // With IOType 30 and Interval 10, the repeat field fires on the first call, again after 30
        // calls of holding, then every 10 calls: 1, 30, 40, 50, 60, 70.
        Assert.Equal(new[] { 1, 30, 40, 50, 60, 70 }, repeats);
        raw.SetValue(5);
        Assert.Equal(5, raw.Data);
        // A release (0) re-arms the pulse, so the next press gives 1 again.
        pulse.SetValue(0);
        pulse.SetValue(1);
        Assert.Equal(1, pulse.Data);
    }

    [Fact]
    public void TheMenuSwitchesKeysToRepeatAndBack()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(3);
            var uart = Framework_UART_Manager.instance;
            // The fields are looked up by name because the test does not rely on their position in
            // board 0's table.
            int m = System.Array.FindIndex(uart.UART_Read_ControlData[0], f => f.Name == "KeyM");
            int coin = System.Array.FindIndex(uart.UART_Read_ControlData[0], f => f.Name == "Coin0");
            // Entering the menu turns KeyM into a repeating key (IOType 30) but leaves the raw
            // coin input at -2.
            uart.EnterMenu(true);
            Assert.Equal(30, uart.UART_Read_ControlData[0][m].IOType);
            Assert.Equal(-2, uart.UART_Read_ControlData[0][coin].IOType);
            h.Console("io KeyRepair 1 1", 1);
            int presses = 0;
            // If KeyRepair uses the same 30/10 repeat as above, then 45 held frames give presses
            // at frames 1, 30 and 40, which makes 3.
            for (int i = 0; i < 45; i++)
            {
                h.Step();
                if (uart.GetData("KeyRepair") == 1) presses++;
            }
            Assert.Equal(3, presses);
            // Leaving the menu puts KeyM back to its one-shot pulse type, -1.
            uart.EnterMenu(false);
            Assert.Equal(-1, uart.UART_Read_ControlData[0][m].IOType);
        }
    }

    [Fact]
    public void ComErrorRisesWhenTheBoardStopsAnsweringAndClearsWhenItAnswers()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(3);
            Assert.False(Framework_UART_Manager.instance.ComError[0]);
            Assert.Equal(0, Framework_UART_Manager.instance.GetData("Coin0"));
            // With the board silent for 8 seconds, ComError for board 0 is expected to be set, and
            // inputs then read as -1 instead of a count.
            h.Console("board off");
            h.Seconds(8);
            Assert.True(Framework_UART_Manager.instance.ComError[0]);
            Assert.Equal(-1, Framework_UART_Manager.instance.GetData("Coin0"));
            h.Console("board on");
            // Within 1.5 seconds of the board answering again, the error flag must clear.
            h.Seconds(1.5f);
            Assert.False(Framework_UART_Manager.instance.ComError[0]);
        }
    }
}
