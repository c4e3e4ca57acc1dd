/*
 * Checks that querying with a non-empty selection yields exactly one menu item, with an image and
 * a label in the thread's UI language, and that an empty selection yields no menu. Each test sets
 * CurrentUICulture before it queries, so the expected label depends only on that culture.
 */
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PhotoSyncShellExtension.Tests
{
    public class MenuTests
    {
        [Fact]
        public void SelectionGetsOneEntryAndEmptySelectionNoMenu()
        {
            // Pins the culture so the English label is expected whatever the machine's own
            // language is.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            ContextMenuStrip menu = new PhotoSyncShellExtension().QueryMenu(new[] { "/photos/a.jpg", "/photos" });

            var entry = Assert.IsType<ToolStripMenuItem>(Assert.Single(menu.Items));
            Assert.Equal("Transfer with PhotoSync", entry.Text);
            Assert.NotNull(entry.Image);
            // An empty selection must give null, not an empty strip.
            Assert.Null(new PhotoSyncShellExtension().QueryMenu(new string[0]));
        }

        /// <summary>
        /// The it-IT case expects the English label, so a language without its own text falls back
        /// to English.
        /// </summary>
        [Theory]
        [InlineData("de-AT", "Mit PhotoSync übertragen")]
        [InlineData("es-MX", "Transferir con PhotoSync")]
        [InlineData("fr-FR", "Transférer avec PhotoSync")]
        [InlineData("ja-JP", "PhotoSyncで転送")]
        [InlineData("ko-KR", "PhotoSync로 전송")]
        [InlineData("zh-TW", "使用PhotoSync傳輸")]
        [InlineData("zh-CN", "使用PhotoSync传输")]
        [InlineData("it-IT", "Transfer with PhotoSync")]
        public void LabelFollowsUiLanguage(string culture, string label)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);

            Assert.Equal(label, new PhotoSyncShellExtension().QueryMenu(new[] { "/photos/a.jpg" }).Items[0].Text);
        }
    }
}
