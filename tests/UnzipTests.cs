/*
 * Starts the built Unzip helper as a separate dotnet process and checks the single line it prints
 * when it refuses to run.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    public class UnzipTests
    {
        /// <summary>
        /// Runs the built helper as the updater starts it, with the given arguments.
        /// </summary>
        private static string RunUnzip(string arguments)
        {
            var unzip = Path.Combine(System.AppContext.BaseDirectory, "Unzip.dll");
            using var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{unzip}\" {arguments}")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            });
            // Output is read to the end before waiting, so a full pipe cannot stall the child
            // while the test waits; thirty seconds bound the run.
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(30000));
            return output.Trim();
        }

        /// <summary>
        /// Empty arguments and a non-numeric first argument both give the invalid-arguments line.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("abc pipe")]
        public void InvalidArgumentsEndTheHelper(string arguments)
        {
            Assert.Equal("参数无效，退出", RunUnzip(arguments));
        }

        [Fact]
        public void EndedParentEndsTheHelper()
        {
            // This dotnet --version run has already ended when its Id is passed, so the helper
            // finds no parent with that Id.
            using var parent = Process.Start(new ProcessStartInfo("dotnet", "--version") { RedirectStandardOutput = true });
            parent.StandardOutput.ReadToEnd();
            parent.WaitForExit();

            Assert.Equal("没有查找到父进程，退出", RunUnzip($"{parent.Id} pipe"));
        }
    }
}
