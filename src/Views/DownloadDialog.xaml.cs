/*
 * Downloads the file at a URL into the temp folder with WebClient, showing progress, then starts
 * the downloaded file and closes. Any failure shows a message box and then closes the window.
 * WebClient raises its progress and completion events through the synchronization context captured
 * when the download starts, here the UI thread, so the handlers can update controls directly.
 */
namespace ObnoDor.Views
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Windows;
    using UserTools;

    public partial class DownloadDialog : Window
    {
        private string url;
        private string filePath;

        public DownloadDialog(string url)
        {
            InitializeComponent();
            this.url = url;
        }

        // 下载到临时目录，完成后启动下载的文件
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WebClient client = new WebClient();
            client.DownloadProgressChanged += Download_Progress_Changed;
            client.DownloadFileCompleted += Download_File_Completed;
            try
            {
                Uri uri = new Uri(url);
                filePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(uri.LocalPath));
                client.DownloadFileAsync(uri, filePath);
            }
            catch (Exception)
            {
                // Only errors raised while starting the download land here. Errors during the
                // transfer arrive in Download_File_Completed through e.Error.
                Download_Failed();
            }
        }

        private void Download_Progress_Changed(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadProgress.Value = e.ProgressPercentage;
            ProgressText.Text = "正在下载... " + e.ProgressPercentage + "%";
        }

        private void Download_File_Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                Download_Failed();
                return;
            }
            Process.Start(filePath);
            this.Close();
        }

        private void Download_Failed()
        {
            UserMessageBox message = new UserMessageBox("下载失败!");
            message.Owner = this;
            message.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The notice is modal, so this window closes only after it is dismissed.
            message.ShowDialog();
            this.Close();
        }
    }
}
