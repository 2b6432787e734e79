// The start command as a user runs it: the program in its own process, driven through standard
// input, across its own restarts.
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

public class ProcessTests
{
    [Fact]
    public void TheStartCommandCopiesRestartsAndRestartsAgainOnRightAltF12()
    {
        // A random package name keeps each run's data folder apart; the finally block deletes it.
        string package = "test.process" + Path.GetRandomFileName().Replace(".", "");
        // The test assembly is started as its own process with all three standard streams
        // redirected, so input can be sent and output collected.
        var info = new ProcessStartInfo("mono", "\"" + new System.Uri(typeof(GlobalSetting).Assembly.CodeBase).LocalPath + "\"")
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.EnvironmentVariables["DRAVALIX_PACKAGE"] = package;
        // Output handlers run on other threads, so lines go into a concurrent queue, with error
        // lines prefixed "ERR".
        var lines = new System.Collections.Concurrent.ConcurrentQueue<string>();
        using (Process p = Process.Start(info))
        {
            p.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Enqueue(e.Data); };
            p.BeginOutputReadLine();
            p.ErrorDataReceived += (s, e) => { if (e.Data != null) lines.Enqueue("ERR " + e.Data); };
            p.BeginErrorReadLine();
            // Waits up to 20 s until the given line has appeared at least count times.
            bool Seen(string line, int count = 1) => SpinWait.SpinUntil(() => lines.Count(l => l == line) >= count, 20000);
            try
            {
                Assert.True(Seen("[scene] Main"), string.Join("\n", lines));
                // RightAlt is held while F12 is pressed; this must broadcast a restart and bring
                // "Main" up a second time.
                p.StandardInput.WriteLine("key RightAlt 1");
                Thread.Sleep(200);
                p.StandardInput.WriteLine("key F12");
                p.StandardInput.Flush();
                Assert.True(Seen("[android] broadcast RestartAPK"));
                Assert.True(Seen("[scene] Main", 2));
                p.StandardInput.WriteLine("quit");
                p.StandardInput.Flush();
                Assert.True(p.WaitForExit(10000));
            }
            finally
            {
                // The process is killed if still running, so a failed assertion never leaves it
                // behind.
                if (!p.HasExited) p.Kill();
                if (Directory.Exists("/mnt/sdcard/DRAVALIX_GameData/" + package)) Directory.Delete("/mnt/sdcard/DRAVALIX_GameData/" + package, true);
            }
        }
        // At first start the program restarts itself once after 2000 ms, so InitSetting appears
        // twice before "Start".
        Assert.Equal(new[] { "[scene] InitSetting", "[android] restart in 2000 ms", "[scene] InitSetting", "[scene] Start" },
            lines.Where(l => l.StartsWith("[scene]") || l.StartsWith("[android]")).Take(4));
    }
}
