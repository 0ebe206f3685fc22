// Stand-in for the Windows API Code Pack's CommonOpenFileDialog (not served here), with only the
// members ObnoDor calls: it hands on to Windows Forms' FolderBrowserDialog or OpenFileDialog.
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    using System.Windows.Forms;

    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            using (CommonDialog dialog = IsFolderPicker ? (CommonDialog)new FolderBrowserDialog() : new OpenFileDialog())
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }
                FileName = IsFolderPicker ? ((FolderBrowserDialog)dialog).SelectedPath : ((OpenFileDialog)dialog).FileName;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
