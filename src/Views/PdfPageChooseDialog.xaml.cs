/*
 * Modal dialog that edits the page range of a UserFileInfo. The fields start from the current
 * range. OK writes the checked range into the same object the caller passed and closes with true,
 * so the caller's entry changes directly; Cancel leaves it untouched and returns false.
 */
namespace ObnoDor.Views
{
    using ObnoDor.DataModel;
    using System.Windows;
    using UserTools;

    public partial class PdfPageChooseDialog : Window
    {
        public UserFileInfo fileInfo;

        public PdfPageChooseDialog(UserFileInfo fileInfo)
        {
            InitializeComponent();
            this.fileInfo = fileInfo;
            PageCountText.Text = fileInfo.fileName + "  共" + fileInfo.pageCount + "页";
            PageStartText.Text = "" + fileInfo.nPageStart;
            PageEndText.Text = "" + fileInfo.nPageEnd;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            int start, end;
            // 页码须为整数，且 1 <= 起始页 <= 结束页 <= 总页数
            if (!int.TryParse(PageStartText.Text.Trim(), out start) || !int.TryParse(PageEndText.Text.Trim(), out end)
                || start < 1 || start > end || end > fileInfo.pageCount)
            {
                // On rejection the dialog stays open with the text as typed, and fileInfo is not
                // changed.
                UserMessageBox message = new UserMessageBox("页码范围有误!");
                message.Owner = this;
                message.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                message.ShowDialog();
                return;
            }
            // For example, with pageCount 10, " 3 " and "7" are trimmed and accepted as 3 to 7.
            // "0", a start of 8 with an end of 5, or an end of 11 are all rejected above.
            fileInfo.nPageStart = start;
            fileInfo.nPageEnd = end;
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
