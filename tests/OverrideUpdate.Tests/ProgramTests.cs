using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace OverrideUpdate.Tests
{
    // Each test runs the built OverrideUpdate.exe as its users do: copied into an application folder, started there under Mono.
    public class ProgramTests
    {
        static string NewAppFolder()
        {
            string app = Directory.CreateTempSubdirectory("app").FullName;
            File.Copy(Path.Combine(AppContext.BaseDirectory, "OverrideUpdate.exe"), Path.Combine(app, "OverrideUpdate.exe"));
            return app;
        }

        static void Write(string app, string relative, string text)
        {
            string path = Path.Combine(app, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, text);
        }

        static void Run(string app)
        {
            var start = new ProcessStartInfo("mono", "OverrideUpdate.exe") { WorkingDirectory = app, RedirectStandardOutput = true };
            start.Environment["MONO_IOMAP"] = "all";
            using Process run = Process.Start(start)!;
            run.StandardOutput.ReadToEnd();
            Assert.True(run.WaitForExit(30000));
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void StopsEveryRunningMainApplication()
        {
            Process[] apps = Enumerable.Range(0, 2).Select(_ => Process.Start("bash", Path.Combine(AppContext.BaseDirectory, "belremex.sh"))).ToArray();
            try
            {
                Assert.True(SpinWait.SpinUntil(() => apps.All(p => { p.Refresh(); return p.ProcessName == "belremex"; }), 5000));
                Run(NewAppFolder());
                Assert.All(apps, p => Assert.True(p.WaitForExit(5000)));
            }
            finally
            {
                foreach (Process p in apps.Where(p => !p.HasExited)) p.Kill();
            }
        }

        [Fact]
        public void AppliesPendingUpdateOverTheFolder()
        {
            string app = NewAppFolder();
            Write(app, "main.txt", "old");
            Write(app, "updates/main.txt", "new");
            Write(app, "updates/lib/part.txt", "part");
            Run(app);
            Assert.Equal("new", File.ReadAllText(Path.Combine(app, "main.txt")));
            Assert.Equal("part", File.ReadAllText(Path.Combine(app, "lib", "part.txt")));
            Assert.False(Directory.Exists(Path.Combine(app, "updates")));
        }

        [Fact]
        public void LeavesUpdatesWithoutFilesAlone()
        {
            string app = NewAppFolder();
            Directory.CreateDirectory(Path.Combine(app, "updates", "lib"));
            Run(app);
            Assert.True(Directory.Exists(Path.Combine(app, "updates", "lib")));
            Assert.False(Directory.Exists(Path.Combine(app, "lib")));
        }

        [Fact]
        public void UpgradesPrintExtensionFromBarCode()
        {
            string app = NewAppFolder();
            Directory.CreateDirectory(Path.Combine(app, "printExt"));
            Write(app, "BarCode/log4net.dll", "dll");
            Write(app, "BarCode/Config/log4net.config", "config");
            Run(app);
            Assert.Equal("dll", File.ReadAllText(Path.Combine(app, "printExt", "log4net.dll")));
            Assert.Equal("config", File.ReadAllText(Path.Combine(app, "printExt", "Config", "log4net.config")));
        }
    }
}
