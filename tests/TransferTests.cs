/*
 * Clicks the menu entry against registry values written per test and checks which process starts
 * and what happens to the temporary list file of selected paths. List files are counted in the
 * temp folder before and after each click.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Xunit;

// One test at a time: with the classes in parallel, the test host under Mono crashed now and then.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhotoSyncShellExtension.Tests
{
    public class TransferTests
    {
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Runs before any test in the class touches the registry, so the redirect takes effect.
        /// </summary>
        static TransferTests()
        {
            // Mono reads it once, at the process's first registry use.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
            // Lets the registered command refer to this folder through an environment variable
            // that must be expanded.
            Environment.SetEnvironmentVariable("PHOTOSYNC_TEST_DIR", Folder);
        }

        private static void RegisterApp(string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\zalvomex GmbH\PhotoSync"))
                key.SetValue("PhotoSync", value);
        }

        /// <summary>
        /// Returns only the list files the click created, so files left from earlier runs do not
        /// count.
        /// </summary>
        private static int ClickAndCountListFiles(params string[] selection)
        {
            int before = Directory.GetFiles(Path.GetTempPath(), "PhotoSync_*.tmp").Length;
            new PhotoSyncShellExtension().QueryMenu(selection).Items[0].PerformClick();
            return Directory.GetFiles(Path.GetTempPath(), "PhotoSync_*.tmp").Length - before;
        }

        [Fact]
        public void ClickStartsAppWithListOfSelectedPaths()
        {
            string app = Path.Combine(Folder, "record.sh");
            string report = app + ".args";
            File.Delete(report);
            // The script writes its working directory and each argument on their own lines, to a
            // .part file renamed at the end, so the report appears only when complete.
            File.WriteAllText(app, "#!/bin/sh\nprintf '%s\\n' \"$PWD\" \"$@\" >\"$0.part\" && mv \"$0.part\" \"$0.args\"\n");
            Process.Start("chmod", "+x \"" + app + "\"").WaitForExit();
            // Spaces, quotes and a variable here: the test expects the command trimmed, unquoted
            // and expanded.
            RegisterApp("  \"%PHOTOSYNC_TEST_DIR%/record.sh\" ");

            ClickAndCountListFiles("/photos/a.jpg", "", " ", "/photos/b c");

            // The app runs on its own, so this waits up to 100 × 100 ms for its report.
            for (int wait = 0; wait < 100 && !File.Exists(report); wait++)
                Thread.Sleep(100);
            string[] handed = File.ReadAllLines(report);
            Assert.Equal(new[] { Folder.TrimEnd('/'), "-contextMenu" }, new[] { handed[0], handed[1] });
            Assert.Equal(Encoding.ASCII.GetBytes("/photos/a.jpg\n/photos/b c\n"), File.ReadAllBytes(handed[2]));
            File.Delete(handed[2]);
        }

        [Fact]
        public void NoAppFoundMakesNoListFile()
        {
            RegisterApp(Path.Combine(Folder, "missing.sh"));

            Assert.Equal(0, ClickAndCountListFiles("/photos/a.jpg"));
        }

        [Fact]
        public void FailedStartDeletesListFile()
        {
            string app = Path.Combine(Folder, "not-executable.sh");
            // An empty file without the execute bit cannot start; the list file must then be
            // deleted.
            File.WriteAllText(app, "");
            RegisterApp(app);

            Assert.Equal(0, ClickAndCountListFiles("/photos/a.jpg"));
        }
    }
}
