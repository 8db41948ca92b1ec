using System.Windows.Forms;

namespace ElvoNor.Core.Static
{
    /// <summary>
    /// Returns "" on cancel or when the selected path is blank.
    /// </summary>
    public static class FolderBrowser
    {
        // Uses folder dialogs to grab the file save location from user
        public static string BrowseOpen()
        {
            using var browserOpen = new FolderBrowserDialog();

            if (browserOpen.ShowDialog() == DialogResult.OK
                && !string.IsNullOrWhiteSpace(browserOpen.SelectedPath))
            {
                return browserOpen.SelectedPath;
            }
            return "";
        }
    }
}
