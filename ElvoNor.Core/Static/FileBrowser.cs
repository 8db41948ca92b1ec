/*
 * Shows a modal save or open file dialog with the caller's filter and returns the chosen path. An
 * empty string means the user cancelled. The using declaration disposes the dialog after use.
 */
using System.Windows.Forms;

namespace ElvoNor.Core.Static
{
    public static class FileBrowser
    {
        // Uses file save/saveas dialogs to grab the file save location from user
        public static string BrowseSave(string _filter)
        {
            using var browserSave = new SaveFileDialog();
            var browserFilepath = "";
            // Filter text follows the WinForms "Label|*.ext" format.
            browserSave.Filter = _filter;

            if (browserSave.ShowDialog() == DialogResult.OK)
            {
                browserFilepath = browserSave.FileName;
            }
            return browserFilepath;
        }

        public static string BrowseOpen(string _filter)
        {
            using var browserOpen = new OpenFileDialog();
            var browserFilepath = "";
            browserOpen.Filter = _filter;

            if (browserOpen.ShowDialog() == DialogResult.OK)
            {
                browserFilepath = browserOpen.FileName;
            }

            return browserFilepath;
        }
    }
}
