// Stand-in for the BetterFolderBrowser package, which the NuGet registry here does not serve.
// Only the members GameFolder.ChoosePathGame calls; the dialog itself is Windows Forms'
// FolderBrowserDialog.
using System.Windows.Forms;

namespace WK.Libraries.BetterFolderBrowserNS
{
    public class BetterFolderBrowser
    {
        public string Title { get; set; }
        /// <summary>The folder the dialog opens in.</summary>
        public string RootFolder { get; set; }
        /// <summary>Kept as given; FolderBrowserDialog picks one folder.</summary>
        public bool Multiselect { get; set; }
        public string SelectedFolder { get; private set; }

        public DialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog() { Description = Title, SelectedPath = RootFolder ?? string.Empty })
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                    SelectedFolder = dialog.SelectedPath;
                return result;
            }
        }
    }
}
