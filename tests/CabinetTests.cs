// J8: the cabinet keys and tools of the framework root: frame-rate text, screenshot, pause, log
// console, MessageManager and Loom.
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class CabinetTests
{
    [Fact]
    public void KeysShowTheFrameRateWriteAScreenshotAndPause()
    {
        using (var h = new Harness())
        {
            // Screenshots go under the package's folder on the device path. The finally block
            // removes that folder so a later run still finds exactly one file.
            string dir = "/mnt/sdcard/Android/data/" + h.Package + "/";
            try
            {
                h.Boot("Main");
                h.Step(2);
                // T is held for 40 frames so the frame-rate text has time to show; at the
                // harness's rate it reads 60.00.
                h.Console("key T", 40);
                Assert.Contains("[text] DRAVALIX_Framework_Root/Framework_FPS = FPS:60.00", h.Output);
                h.Console("key Backspace");
                // Exactly one screenshot is expected, named with the date, a space, the time as
                // six digits, then Screenshot.png.
                string shot = Assert.Single(Directory.GetFiles(dir, "*Screenshot.png"));
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d{6}Screenshot\.png$", Path.GetFileName(shot));
                // F11 is pressed after the RightAlt press. Each F11 press flips Time.timeScale,
                // first to 0 and then back to 1.
                h.Console("key RightAlt 1");
                h.Console("key F11");
                Assert.Equal(0f, Time.timeScale);
                h.Console("key F11");
                Assert.Equal(1f, Time.timeScale);
            }
            finally { if (Directory.Exists(dir)) Directory.Delete(dir, true); }
        }
    }

    [Fact]
    public void TheLogConsoleTogglesAndKeepsWhatThreadsPrint()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(2);
            // LeftShift is held for 0.5 before BackQuote, and this is what makes the log console
            // visible.
            h.Console("key LeftShift 0.5");
            h.Console("key BackQuote");
            Assert.True(ConsoleHelper.instance.visible);
            // The print comes from a thread other than the main one, and the test looks for the
            // line only after one more main-thread frame.
            var worker = new Thread(() => ConsoleHelper.print("from a worker"));
            worker.Start();
            worker.Join();
            h.Step();
            Assert.Contains("from a worker", h.Output);
        }
    }

    [Fact]
    public void MessagesLastOneFrameAndLoomRunsOnTheMainThread()
    {
        using (var h = new Harness())
        {
            h.Boot("Main");
            h.Step(2);
            // A message sent in this frame is not yet visible in the same frame. It is readable in
            // the next frame with its value 7, and gone one frame after that.
            MessageManager.instance.SendMessage("Probe", null, 7);
            Assert.False(MessageManager.instance.WaitMessage("Probe"));
            h.Step();
            Assert.True(MessageManager.instance.WaitMessage("Probe", out int value));
            Assert.Equal(7, value);
            h.Step();
            Assert.False(MessageManager.instance.WaitMessage("Probe"));

            // ranOn stays 0 until the queued action runs, so 0 marks "not run yet".
            int mainThread = Thread.CurrentThread.ManagedThreadId, ranOn = 0;
            var worker = new Thread(() => Loom.QueueOnMainThread(() => ranOn = Thread.CurrentThread.ManagedThreadId));
            worker.Start();
            worker.Join();
            // The worker has finished, but its action has not run yet; it runs only during the
            // next main-thread step.
            Assert.Equal(0, ranOn);
            h.Step();
            Assert.Equal(mainThread, ranOn);
        }
    }
}
