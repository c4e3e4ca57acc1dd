// Does the Windows file browser's part and no more: hands the extension the selected paths
// (this program's arguments), shows its entry's label and clicks it.
using System;
using System.Windows.Forms;

namespace PhotoSyncShellExtension.Example
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            ContextMenuStrip menu = new PhotoSyncShellExtension().QueryMenu(args);
            if (menu == null)
            {
                Console.WriteLine("No menu is shown.");
                return;
            }

            ToolStripItem entry = menu.Items[0];
            Console.WriteLine(entry.Text);
            entry.PerformClick();
        }
    }
}
