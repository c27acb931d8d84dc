/*
 * Checks that MiriVio.exe, run under mono, unpacks the zip in the folder named by its argument.
 * Each test builds a fresh temp folder holding only x64_x86.zip, runs the program through
 * RunMiriVio, inspects the folder and deletes it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace MiriVio.Tests
{
    public class MiriVioTests
    {
        /// <summary>
        /// Zips the x64 and x86 subfolders without the content folder itself, so the entries are
        /// x64/a.dll and x86/b.dll. It then deletes content, leaving the zip as the folder's only
        /// entry.
        /// </summary>
        static string MakeFolderWithZip()
        {
            string folder = Path.Combine(Path.GetTempPath(), "mirivio-" + Guid.NewGuid().ToString("N"));
            string content = Path.Combine(folder, "content");
            Directory.CreateDirectory(Path.Combine(content, "x64"));
            Directory.CreateDirectory(Path.Combine(content, "x86"));
            File.WriteAllText(Path.Combine(content, "x64", "a.dll"), "sixty-four");
            File.WriteAllText(Path.Combine(content, "x86", "b.dll"), "eighty-six");
            ZipFile.CreateFromDirectory(content, Path.Combine(folder, "x64_x86.zip"));
            Directory.Delete(content, true);
            return folder;
        }

        /// <summary>
        /// Reads all of stderr before WaitForExit so a full pipe cannot stall the child, and
        /// asserts that a nonzero exit code comes with an error message and a zero one with none.
        /// </summary>
        static int RunMiriVio(string arguments)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MiriVio.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false, RedirectStandardError = true };
            // MONO_IOMAP=all has mono map backslashes and letter case in paths.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(info))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(process.ExitCode != 0, error != "");
                return process.ExitCode;
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("\\")]
        public void UnzipsTheBundleIntoTheQuotedFolder(string trailing)
        {
            string folder = MakeFolderWithZip();
            // The quotes are part of the argument, as Windows hands over a quoted path that ends in a backslash.
            Assert.Equal(0, RunMiriVio("'\"" + folder + trailing + "\"'"));
            Assert.Equal("sixty-four", File.ReadAllText(Path.Combine(folder, "x64", "a.dll")));
            Assert.Equal("eighty-six", File.ReadAllText(Path.Combine(folder, "x86", "b.dll")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AFailedExtractionEndsWithAMessageAndExitCode()
        {
            string folder = MakeFolderWithZip();
            Assert.Equal(0, RunMiriVio(folder));
            // The files are there from the first run, so the second cannot extract them again.
            Assert.Equal(1, RunMiriVio(folder));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void WithNoArgumentNothingChanges()
        {
            string folder = MakeFolderWithZip();
            // With the folder as current directory, an extraction into the current directory would
            // show up here; the folder must still hold only the zip.
            Directory.SetCurrentDirectory(folder);
            RunMiriVio("");
            Assert.Equal(new[] { Path.Combine(folder, "x64_x86.zip") }, Directory.GetFileSystemEntries(folder));
            // Leaves the folder before deleting it, since the process's current directory can't
            // always be removed.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(folder, true);
        }
    }
}
