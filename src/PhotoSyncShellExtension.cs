/*
 * Adds one Explorer context-menu entry for any selected files or folders, built on SharpShell's
 * SharpContextMenu. When the entry is clicked, the code looks up the target executable's path in
 * the 64-bit and then the 32-bit local-machine registry. It writes the selected paths, one per
 * line, into a new temporary file and starts the executable with that file's path as an argument.
 * The menu label follows the current UI culture. A failure at any step ends the click silently,
 * and the selection file is deleted only when a step after its creation fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SharpShell.Attributes;
using SharpShell.SharpContextMenu;

namespace PhotoSyncShellExtension
{
    [ComVisible(true)]
    [COMServerAssociation(AssociationType.AllFiles)]
    [COMServerAssociation(AssociationType.Directory)]
    public class PhotoSyncShellExtension : SharpContextMenu
    {
        /// <summary>
        /// Shows the menu only when at least one item is selected, so a null or empty selection
        /// hides it.
        /// </summary>
        protected override bool CanShowMenu()
        {
            return SelectedItemPaths != null && SelectedItemPaths.Any();
        }

        protected override ContextMenuStrip CreateMenu()
        {
            var contextMenuStrip = new ContextMenuStrip();

            var menuItem = new ToolStripMenuItem
            {
                Text = GetMenuText(),
                Image = Properties.Resources.photosync_13
            };

            menuItem.Click += (sender, args) =>
            {
                TransferWithPhotoSync();
            };

            contextMenuStrip.Items.Add(menuItem);

            return contextMenuStrip;
        }

        /// <summary>
        /// Picks a label by two-letter language code, with English for any unlisted language.
        /// Chinese is split further by the full lowercased culture name: "zh-TW" becomes "zh-tw"
        /// and gets the traditional-script text, while "zh-CN" falls through to the simplified
        /// text.
        /// </summary>
        private static string GetMenuText()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            string language = culture.TwoLetterISOLanguageName.ToLowerInvariant();
            string cultureName = culture.Name.ToLowerInvariant();

            switch (language)
            {
                case "de":
                    return "Mit PhotoSync übertragen";
                case "es":
                    return "Transferir con PhotoSync";
                case "fr":
                    return "Transférer avec PhotoSync";
                case "ja":
                    return "PhotoSyncで転送";
                case "ko":
                    return "PhotoSync로 전송";
                case "zh":
                    if (cultureName == "zh-hant" ||
                        cultureName == "zh-tw" ||
                        cultureName == "zh-hk" ||
                        cultureName == "zh-mo")
                    {
                        return "使用PhotoSync傳輸";
                    }

                    return "使用PhotoSync传输";
                default:
                    return "Transfer with PhotoSync";
            }
        }

        /// <summary>
        /// Tries the 64-bit view before the 32-bit one and returns the first stored value that
        /// names an existing file. It returns null if neither view yields one.
        /// </summary>
        private static string GetPhotoSyncApplicationPath()
        {
            RegistryView[] registryViews =
            {
                RegistryView.Registry64,
                RegistryView.Registry32
            };

            foreach (RegistryView registryView in registryViews)
            {
                try
                {
                    using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                    using (RegistryKey key = hklm.OpenSubKey(@"Software\zalvomex GmbH\PhotoSync"))
                    {
                        if (key == null)
                            continue;

                        var value = key.GetValue("PhotoSync") as string;
                        if (string.IsNullOrWhiteSpace(value))
                            continue;

                        // Trims whitespace and then surrounding quotes before expanding variables,
                        // so a stored value such as "%ProgramFiles%\App\app.exe" in quotes becomes
                        // a plain path that File.Exists can test.
                        value = Environment.ExpandEnvironmentVariables(value.Trim().Trim('"'));
                        if (File.Exists(value))
                            return value;
                    }
                }
                catch (Exception)
                {
                    // Try the remaining registry view if this one cannot be opened.
                }
            }

            return null;
        }

        /// <summary>
        /// Reserves an empty, randomly named file in the temp directory and returns its path.
        /// FileMode.CreateNew fails rather than overwrite an existing name, so up to ten names are
        /// tried before an IOException is thrown.
        /// </summary>
        private static string CreateTemporarySelectionFile()
        {
            string tempDirectory = Path.GetTempPath();
            if (string.IsNullOrWhiteSpace(tempDirectory))
                throw new IOException("The Windows temporary directory could not be determined.");

            Directory.CreateDirectory(tempDirectory);

            for (int attempt = 0; attempt < 10; attempt++)
            {
                string filePath = Path.Combine(
                    tempDirectory,
                    "PhotoSync_" + Guid.NewGuid().ToString("N") + ".tmp"
                );

                try
                {
                    // The stream is closed at once because only the file's creation matters here.
                    // The caller reopens the file to write it.
                    using (new FileStream(filePath, FileMode.CreateNew, FileAccess.Write, FileShare.Read))
                    {
                    }

                    return filePath;
                }
                catch (IOException)
                {
                    // Another process already owns that random name; try again.
                }
            }

            throw new IOException("A temporary PhotoSync selection file could not be created.");
        }

        private void TransferWithPhotoSync()
        {
            string photoSyncPath = GetPhotoSyncApplicationPath();
            // Without a resolvable executable, the click does nothing and no file is created.
            if (string.IsNullOrWhiteSpace(photoSyncPath))
                return;

            string selectionFilePath = null;

            try
            {
                selectionFilePath = CreateTemporarySelectionFile();

                // Overwrites the reserved empty file as UTF-8 without a byte-order mark and skips
                // blank or whitespace-only paths.
                using (var writer = new StreamWriter(selectionFilePath, false, new UTF8Encoding(false)))
                {
                    foreach (string selectedPath in SelectedItemPaths)
                    {
                        if (!string.IsNullOrWhiteSpace(selectedPath))
                            writer.WriteLine(selectedPath);
                    }
                }

                // The selection path is wrapped in quotes so a temp directory containing spaces
                // stays a single argument.
                var startInfo = new ProcessStartInfo
                {
                    FileName = photoSyncPath,
                    Arguments = "-contextMenu \"" + selectionFilePath + "\"",
                    WorkingDirectory = Path.GetDirectoryName(photoSyncPath),
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Normal
                };

                using (Process process = Process.Start(startInfo))
                {
                    if (process == null)
                        throw new InvalidOperationException("PhotoSync could not be started.");
                }

                // Clearing the path after a successful start keeps the file in place for the
                // launched process, since nothing after this line deletes it.
                selectionFilePath = null;
            }
            catch (Exception)
            {
                // A null path here means the file was never created, so there is nothing to
                // remove.
                if (!string.IsNullOrWhiteSpace(selectionFilePath))
                    TryDeleteFile(selectionFilePath);
            }
        }

        /// <summary>
        /// Deletes the file if it exists and swallows any error, so cleanup inside the catch block
        /// cannot raise a new exception.
        /// </summary>
        private static void TryDeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);
            }
            catch (Exception)
            {
            }
        }
    }
}
