/*
 * Runs the built StartupAdder.exe under mono in a fresh copy of its output folder, answering its
 * prompt on standard input, and then inspects startup.cmd in that copy. The yes test first starts
 * two copies of sleep named like terminals inside MetaTrader 4 and 5 folders so they show up in
 * the process table, and expects one start line per terminal followed by TIMEOUT 60 and exit. The
 * no test expects exit code 0 and no file.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace StartupAdder.Tests
{
    public class ProgramTests
    {
        // Runs `mono StartupAdder.exe` in a copy of the built program's folder, the answer on standard input.
        private static (int ExitCode, string Output, string Folder) Run(string answer)
        {
            var built = new DirectoryInfo(AppContext.BaseDirectory).Parent;
            var folder = Directory.CreateTempSubdirectory().FullName;
            // BaseDirectory is bin/<configuration>/<framework>/, so Parent is bin/<configuration>;
            // four levels up from there is the repository root, and built.Name picks the same
            // configuration of the program's net48 build.
            foreach (var file in Directory.GetFiles(built.FullName + "/../../../../src/StartupAdder/bin/" + built.Name + "/net48"))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }

            using var program = Process.Start(new ProcessStartInfo("mono", "StartupAdder.exe") { WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true });
            program.StandardInput.WriteLine(answer);
            // Closing standard input ends the program's input, so it cannot wait for a second
            // answer.
            program.StandardInput.Close();
            // Output is read to the end before WaitForExit so a full pipe cannot block the child
            // while the test waits on it.
            var output = program.StandardOutput.ReadToEnd();
            program.WaitForExit();
            return (program.ExitCode, output, folder);
        }

        private static Process StartTerminal(string folder, string name)
        {
            Directory.CreateDirectory(folder);
            // A copy of sleep gives a real process whose executable path ends in the terminal's
            // folder and file name.
            File.Copy("/bin/sleep", folder + "/" + name);
            // The 120-second sleep keeps it alive for the test; the caller kills it in its finally
            // block.
            return Process.Start(folder + "/" + name, "120");
        }

        [Fact]
        public void YesWritesRunningTerminals()
        {
            var terminals = Directory.CreateTempSubdirectory().FullName;
            using var mt4 = StartTerminal(terminals + "/MetaTrader 4", "terminal.exe");
            using var mt5 = StartTerminal(terminals + "/MetaTrader 5", "terminal64.exe");
            try
            {
                var run = Run("y");
                Assert.Contains("paths added: 2", run.Output);
                var lines = File.ReadAllLines(run.Folder + "/startup.cmd");
                Assert.Contains("start /D \"" + terminals + "/MetaTrader 4/\" /MIN terminal.exe", lines);
                Assert.Contains("start /D \"" + terminals + "/MetaTrader 5/\" /MIN terminal64.exe", lines);
                // The script must end with these two lines, after every start line.
                Assert.Equal(new[] { "TIMEOUT 60", "exit" }, lines[^2..]);
            }
            finally
            {
                mt4.Kill();
                mt5.Kill();
            }
        }

        [Fact]
        public void NoWritesNothing()
        {
            var run = Run("n");
            Assert.Equal(0, run.ExitCode);
            Assert.False(File.Exists(run.Folder + "/startup.cmd"));
        }
    }
}
