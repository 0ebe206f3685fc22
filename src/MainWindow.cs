/*
 * Main window of a desktop tool that queues PDF files for conversion and shows each file's
 * progress. Files that are picked or dropped are opened with Aspose.Pdf to count their pages, then
 * become UserFileInfo rows whose seq is both the row id and the index into fileList. The Convert
 * button puts each row's seq into taskList, and a background thread moves up to three tasks at a
 * time into busyList, creating a PdfConvertFile for each. The CallBackUIConvert* methods hand
 * status back to the UI thread, where the finish and failed handlers drop the task from busyList
 * and re-enable the button once both lists are empty; listLock guards those two lists across
 * threads. A second background thread asks a web service for a newer version and prompts on the UI
 * thread.
 */
namespace ObnoDor
{
    using Aspose.Pdf;
    using ObnoDor.Class;
    using ObnoDor.DataModel;
    using ObnoDor.Properties;
    using ObnoDor.Views;
    using Microsoft.WindowsAPICodePack.Dialogs;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Windows.Controls;
    using System.Windows.Media;
    using UserTools;
    using Image = System.Windows.Controls.Image;

    public partial class MainWindow : Window
    {
        public const string APP_NAME = "ObnoDor";
        /// <summary>
        /// Compared part by part against the server's app_version in UpgradeThread, so it must stay
        /// three dot-separated integers; anything else makes int.Parse throw there, and the update
        /// check is then skipped by its catch.
        /// </summary>
        public const string APP_VERSION = "1.0.2";
        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        /// <summary>
        /// Each added file takes the current value and the counter then increments. fileList only
        /// grows by appending at that same value, and entries are never removed (only replaced in
        /// place), so fileList[seq] is the file with that seq. Removing or clearing rows in the
        /// list view does not reset it.
        /// </summary>
        private int seq = 0;                              // 文件自增序号
        /// <summary>
        /// Index-aligned with seq, which lets TaskThreadFunc look a task up by
        /// fileList[task.taskID]. It keeps entries for rows that were removed from the list view.
        /// </summary>
        private List<UserFileInfo> fileList = new List<UserFileInfo>();      // 文件列表

        /// <summary>
        /// Read when each task is dequeued, not when Convert is pressed, so a change takes effect
        /// for tasks that have not started yet.
        /// </summary>
        public string docFormat = "ppt"; // Doc类型选项 ppt or img

        /// <summary>
        /// Pending conversions by seq, in the order Convert added them; the worker thread takes
        /// them from the front.
        /// </summary>
        private List<UserTask> taskList = new List<UserTask>();
        /// <summary>
        /// Conversions started but not yet reported finished or failed; its size caps concurrency
        /// at three.
        /// </summary>
        private List<UserTask> busyList = new List<UserTask>();
        private object listLock = new object();  // taskList 与 busyList 跨线程访问的锁

        /// <summary>
        /// Enforces a single instance, builds the conversion-type panel, settles the output folder,
        /// then starts the two background threads. The order matters: the worker thread reads
        /// Config.outputDir, which is written back before it starts.
        /// </summary>
        public MainWindow()
        {
            // 检查程序是否已在运行
            Process[] pList = Process.GetProcessesByName(APP_NAME);
            // The count includes this process, so more than one means another copy is running. The
            // first copy found with a main window handle is brought to the front and this process
            // exits before any UI is built.
            if (pList.Length > 1)
            {
                foreach (Process p in pList)
                {
                    if (p.MainWindowHandle != IntPtr.Zero)
                    {
                        ShowWindowAsync(p.MainWindowHandle, 5);
                        SetForegroundWindow(p.MainWindowHandle);
                        SwitchToThisWindow(p.MainWindowHandle, true);
                        Environment.Exit(Environment.ExitCode);
                    }
                }
            }

            InitializeComponent();
            

            // 转换类型
            ConvertTypeTab.Children.Clear();
            // The panel gets this window so it can act on it, for example on docFormat.
            ConvertTypeTab.Children.Add(new Pdf2PptType(this));
            

            // 输出路径，初始化默认值
            seq = 0;
            docFormat = "ppt";
            string dir = ConfigTools.GetInstance().GetValue("Config.outputDir");
            // An empty setting falls back to a ObnoDor folder under the user's Documents. The
            // result is written back, so later reads find a real path.
            if (dir.Length == 0)
            {
                dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                dir = dir + "\\ObnoDor";
            }
            // The folder is created ahead of time so "open folder" and the converters find it even
            // when nothing has been written yet.
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            ConfigTools.GetInstance().SetValue("Config.outputDir", dir);
            outputDir.Text = dir;

            // 启动任务队列管理线程
            Thread taskthread = new Thread(new ThreadStart(TaskThreadFunc));
            // Background threads do not keep the process alive once the window closes.
            taskthread.IsBackground = true;
            taskthread.Start();

            // 检查软件是否有更新
            Thread upgradeThread = new Thread(new ThreadStart(UpgradeThread));
            upgradeThread.IsBackground = true;
            upgradeThread.Start();
        }

        /// 版本更新检查服务
        delegate void UpdateUIUpgradeDelegate(int force, string url);
        /// <summary>
        /// force 1 shows a notice and then the download dialog with no way to decline. Any other
        /// value asks first and opens the download dialog only if the confirm box returns true. The
        /// cast on ShowDialog throws if it returns null.
        /// </summary>
        private void UpgradeAction(int force, string url)
        {
            if (force == 1)
            {
                Window parent = System.Windows.Window.GetWindow(this);
                UserMessageBox message = new UserMessageBox("发现新版本啦!");
                message.Owner = parent;
                message.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                message.ShowDialog();
                DownloadDialog downDialog = new DownloadDialog(url);
                downDialog.Owner = parent;
                downDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                downDialog.ShowDialog();
            }
            else
            {
                Window parent = System.Windows.Window.GetWindow(this);
                UserConfirmBox msgConfirm = new UserConfirmBox("发现新版本啦!");
                msgConfirm.Owner = parent;
                msgConfirm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                bool result = (bool)msgConfirm.ShowDialog();
                if (result == true)
                {
                    DownloadDialog downDialog = new DownloadDialog(url);
                    downDialog.Owner = parent;
                    downDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    downDialog.ShowDialog();
                }
            }
        }
        private void UpgradeMessageBox(int force, string url)
        {
            // Invoke is synchronous, so the upgrade thread waits here until the user has closed
            // the dialogs.
            this.Dispatcher.Invoke(new UpdateUIUpgradeDelegate(UpgradeAction), force, url);
        }
        /// <summary>
        /// Runs once on its own thread. It posts the app name as JSON, then compares the returned
        /// version with APP_VERSION and prompts only when the server's version is strictly newer.
        /// </summary>
        private void UpgradeThread()
        {
            HttpClient client = new HttpClient();
            string body = "{\"app_name\":\"" + APP_NAME + "\"}";
            string response;
            int code = client.Post("https://www.vendor.example/v1/upgrade_check", body, out response);
            Console.WriteLine("response: " + response);

            // Only status 200, 201 and 403 get their body parsed; any other code ends the check
            // silently.
            switch(code)
            {
                case 200:
                case 201:
                case 403:
                    {
                        // A body that is not the expected JSON skips the update check.
                        try
                        {
                            JObject json = (JObject)JsonConvert.DeserializeObject(response);
                            int ret = int.Parse(json["ret"].ToString());
                            // A nonzero ret means there is no update data to read, and nothing is
                            // shown.
                            if (ret == 0)
                            {
                                string appVesionInfo = json["data"]["app_version"].ToString();
                                string url = json["data"]["download_url"].ToString();
                                int force = int.Parse(json["data"]["force_upgrade"].ToString());  // 0 普通更新    1 强制更新
                                string[] vers = appVesionInfo.Split('.');
                                int srcMajor = int.Parse(vers[0]);
                                int srcMinor = int.Parse(vers[1]);
                                int srcPatch = int.Parse(vers[2]);
                                string[] dstVers = APP_VERSION.Split('.');
                                int dstMajor = int.Parse(dstVers[0]);
                                int dstMinor = int.Parse(dstVers[1]);
                                int dstPatch = int.Parse(dstVers[2]);
                                // Compares major, then minor, then patch, so lower parts count
                                // only when the higher ones are equal. With APP_VERSION 1.0.2, a
                                // server value of 1.1.0 prompts (minor 1 > 0), 1.0.2 does not (all
                                // equal), and 0.9.9 does not (major 0 < 1).
                                if (srcMajor > dstMajor)
                                {
                                    UpgradeMessageBox(force, url);
                                }
                                else if (srcMajor == dstMajor)
                                {
                                    if (srcMinor > dstMinor)
                                    {
                                        UpgradeMessageBox(force, url);
                                    }
                                    else if (srcMinor == dstMinor)
                                    {
                                        if (srcPatch > dstPatch)
                                        {
                                            UpgradeMessageBox(force, url);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                    break;
            }
        }
        

        private void Btn_Minimized_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void Btn_Closed_Click(object sender, RoutedEventArgs e)
        {
            // Exit follows Close so the process ends even though the worker and upgrade threads
            // loop in the background.
            this.Close();
            Environment.Exit(Environment.ExitCode);
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Pressing the left button anywhere that reaches this handler drags the window.
            // Marking the event handled stops it routing further.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
            e.Handled = true;
        }

        private void Btn_Home_Site_Click(object sender, RoutedEventArgs e)
        {
            // Hands the address to the shell, which opens it with the default handler.
            System.Diagnostics.Process.Start("http://www.vendor.example");
        }

        /// <summary>
        /// Polls once a second while taskList is empty or three conversions are busy. Otherwise,
        /// under listLock, it moves the front task into busyList and creates a converter for the
        /// matching file. The loop never ends, so it relies on being a background thread.
        /// </summary>
        public void TaskThreadFunc()
        {
            while (true)
            {
                if (taskList.Count == 0)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                if (busyList.Count >= 3)  // 提高效率，由于CPU核心数量有限，所以设置同时处理文件数量
                {
                    Thread.Sleep(1000);
                    continue;
                }
                lock (listLock)
                {
                    // The task is the first entry, so the search loop below matches at index 0 and
                    // removes the front of the queue.
                    UserTask task = taskList.First();
                    for (int i = 0; i < taskList.Count; i++)
                    {
                        if (task.taskID == taskList[i].taskID)
                        {
                            taskList.RemoveAt(i);
                            Console.WriteLine("taskList size: " + taskList.Count);
                            break;
                        }
                    }

                    // Works because seq equals the index in fileList. For example, with rows of
                    // seq 0 and 2 left after removing 1, task 2 still reads fileList[2].
                    UserFileInfo info = fileList[task.taskID];
                    // Read per task, so choosing a new folder mid-batch sends later tasks there.
                    string dstDir = ConfigTools.GetInstance().GetValue("Config.outputDir");
                    new PdfConvertFile(this, info, dstDir, docFormat);
                    // The task counts toward the limit of three until UpdateUIConvertFinshAction or
                    // UpdateUIConvertFailedAction removes it by the same taskID. They take listLock
                    // too, so a conversion that ends at once is removed only after this Add.
                    busyList.Add(task);
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree for the first T whose Name equals childName; with
        /// an empty childName it takes the first T found. A child that is not a T is searched
        /// recursively. A child that is a T with a different name is skipped without searching
        /// beneath it. Returns null if nothing matches or parent is null.
        /// </summary>
        public static T FindChildByName<T>(DependencyObject parent, string childName)
           where T : DependencyObject
        {
            // Confirm parent and childName are valid.
            if (parent == null)
            {
                return null;
            }
            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child as T == null)
                {
                    foundChild = FindChildByName<T>(child, childName);
                    if (foundChild != null)
                    {
                        break;
                    }
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // Child element found.
                    foundChild = (T) child;
                    break;
                }
            }
            return foundChild;
        }

        /// <summary>
        /// Pre-order depth-first search that returns the first descendant of type ChildType, or
        /// null if there is none.
        /// </summary>
        private ChildType FindVisualChild<ChildType>(DependencyObject obj)
        where ChildType : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is ChildType)
                    return (ChildType)child;

                ChildType childItem = FindVisualChild<ChildType>(child);
                if (childItem != null) return childItem;
            }
            return null;
        }

        ///---------------------------------------------------------------
        /// <summary>
        /// 转换回调 callback
        /// </summary>
        delegate void UpdateUIConvertStartDelegate(int taskID);
        /// <summary>
        /// Invoked through Dispatcher.Invoke by CallBackUIConvertFinsh.
        /// </summary>
        delegate void UpdateUIConvertFinshDelegate(int taskID);
        /// <summary>
        /// Invoked through Dispatcher.Invoke by CallBackUIConvertFailed.
        /// </summary>
        delegate void UpdateUIConvertFailedDelegate(int taskID);
        /// <summary>
        /// Callable from any thread. Invoke runs the UI update synchronously on the window's
        /// dispatcher, so the caller waits for it to finish.
        /// </summary>
        public void CallBackUIConvertStart(int taskID)
        {
            Console.WriteLine(""+taskID);
            this.Dispatcher.Invoke(new UpdateUIConvertStartDelegate(UpdateUIConvertStartAction), taskID);
        }
        public void CallBackUIConvertFinsh(int taskID)
        {
            Console.WriteLine("" + taskID);
            this.Dispatcher.Invoke(new UpdateUIConvertFinshDelegate(UpdateUIConvertFinshAction), taskID);
        }
        public void CallBackUIConvertFailed(int taskID)
        {
            Console.WriteLine("" + taskID);
            this.Dispatcher.Invoke(new UpdateUIConvertFailedDelegate(UpdateUIConvertFailedAction), taskID);
        }
        /// <summary>
        /// Finds the row whose seq equals taskID and shows only the in-progress image. The find
        /// flag is needed because fileInfo still holds the last row when nothing matches.
        /// </summary>
        public void UpdateUIConvertStartAction(int taskID)
        {
            UserFileInfo fileInfo = null;
            bool find = false;
            for (int i = 0; i < this.listView.Items.Count; i++)
            {
                fileInfo = (UserFileInfo)this.listView.Items[i];
                if (taskID == fileInfo.seq)
                {
                    find = true;
                    break;
                }
            }
            if (find)
            {
                // The container is looked up from the same item object, so the row must not have
                // been replaced between the search and this call.
                ListViewItem item = this.listView.ItemContainerGenerator.ContainerFromItem(fileInfo) as ListViewItem;
                // A row scrolled out of view has no container, so only its status images are skipped.
                if (item != null)
                {
                    // The three image names must match those in the row template; FindChildByName
                    // returns null if one is missing.
                    Image convertingImage = MainWindow.FindChildByName<Image>(item, "ConvertStatus");
                    Image successImage = MainWindow.FindChildByName<Image>(item, "ConvertStatusSuccess");
                    Image failedImage = MainWindow.FindChildByName<Image>(item, "ConvertStatusFailed");
                    successImage.Visibility = System.Windows.Visibility.Hidden;
                    failedImage.Visibility = System.Windows.Visibility.Hidden;
                    convertingImage.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Shows only the success image on the matching row, then removes the task from busyList.
        /// That removal frees a slot for TaskThreadFunc, which is why it takes listLock.
        /// </summary>
        public void UpdateUIConvertFinshAction(int taskID)
        {
            UserFileInfo fileInfo = null;
            bool find = false;
            for (int i = 0; i < this.listView.Items.Count; i++)
            {
                fileInfo = (UserFileInfo)this.listView.Items[i];
                if (taskID == fileInfo.seq)
                {
                    find = true;
                    break;
                }
            }
            if (find)
            {
                ListViewItem item = this.listView.ItemContainerGenerator.ContainerFromItem(fileInfo) as ListViewItem;
                if (item != null)
                {
                    Image convertingImage = MainWindow.FindChildByName<Image>(item, "ConvertStatus");
                    Image successImage = MainWindow.FindChildByName<Image>(item, "ConvertStatusSuccess");
                    Image failedImage = MainWindow.FindChildByName<Image>(item, "ConvertStatusFailed");
                    convertingImage.Visibility = System.Windows.Visibility.Hidden;
                    failedImage.Visibility = System.Windows.Visibility.Hidden;
                    successImage.Visibility = System.Windows.Visibility.Visible;
                }


                // The busy entry is removed only when a matching row is still in the list view.
                // Rows cannot be removed while any task is pending or busy.
                lock (listLock)
                {
                    for (int i = 0; i < busyList.Count; i++)
                    {
                        if (taskID == busyList[i].taskID)
                        {
                            busyList.RemoveAt(i);
                            break;
                        }
                    }
                }
                Console.WriteLine("busyList size: " + busyList.Count);
            }
            // The button is re-enabled only once nothing is queued or running. One finished file
            // out of three leaves it disabled.
            lock (listLock)
            {
                if (this.taskList.Count == 0 && this.busyList.Count == 0)
                {
                    this.ConvertBtn.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Same flow as the finish handler, but shows the failed image. A failed task frees its
        /// slot and counts toward re-enabling the button in the same way.
        /// </summary>
        public void UpdateUIConvertFailedAction(int taskID)
        {
            UserFileInfo fileInfo = null;
            bool find = false;
            for (int i = 0; i < this.listView.Items.Count; i++)
            {
                fileInfo = (UserFileInfo)this.listView.Items[i];
                if (taskID == fileInfo.seq)
                {
                    find = true;
                    break;
                }
            }
            if (find)
            {
                ListViewItem item = this.listView.ItemContainerGenerator.ContainerFromItem(fileInfo) as ListViewItem;
                if (item != null)
                {
                    Image convertingImage = MainWindow.FindChildByName<Image>(item, "ConvertStatus");
                    Image successImage = MainWindow.FindChildByName<Image>(item, "ConvertStatusSuccess");
                    Image failedImage = MainWindow.FindChildByName<Image>(item, "ConvertStatusFailed");
                    convertingImage.Visibility = System.Windows.Visibility.Hidden;
                    successImage.Visibility = System.Windows.Visibility.Hidden;
                    failedImage.Visibility = System.Windows.Visibility.Visible;
                }


                lock (listLock)
                {
                    for (int i = 0; i < busyList.Count; i++)
                    {
                        if (taskID == busyList[i].taskID)
                        {
                            busyList.RemoveAt(i);
                            break;
                        }
                    }
                }
                Console.WriteLine("busyList size: " + busyList.Count);
            }
            lock (listLock)
            {
                if (this.taskList.Count == 0 && this.busyList.Count == 0)
                {
                    this.ConvertBtn.IsEnabled = true;
                }
            }
        }


        /// 下载文件目录
        private void Choose_Folder_Click(object sender, RoutedEventArgs e)
        {
            // A folder picker dialog; the chosen path is shown, created if absent, and saved as
            // Config.outputDir for later tasks to read.
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = true;
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                outputDir.Text = dialog.FileName;
                if (!Directory.Exists(dialog.FileName))
                {
                    Directory.CreateDirectory(dialog.FileName);
                }
                ConfigTools.GetInstance().SetValue("Config.outputDir", dialog.FileName);
            }
        }

        private void Open_Folder_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing if the shown path no longer exists.
            if (Directory.Exists(outputDir.Text))
            {
                System.Diagnostics.Process.Start(outputDir.Text);
            }
        }

        private void Drop_file_event(object sender, RoutedEventArgs e)
        {
  
        }

        /// <summary>
        /// Every selected file gets the next seq and is added to both the list view and fileList,
        /// so the two stay in step. Each file is opened once just to read its page count, and the
        /// default range is the whole document, page 1 to pageCount.
        /// </summary>
        private void Add_PDF_File_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog file = new System.Windows.Forms.OpenFileDialog();
            file.Filter = "支持文件|*.pdf";
            file.Multiselect = true;
            file.AddExtension = true;
            file.DereferenceLinks = true;   // 解析链接文件
            if(file.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string [] files = file.FileNames;
                if (files.Length == 0)
                {
                    return;
                }
                foreach (string tmppath in files)
                {
                    // Splits at the last backslash: C:\a\b.pdf gives name b.pdf and folder C:\a.
                    int index = tmppath.LastIndexOf('\\');
                    var fileName = tmppath.Substring(index + 1);
                    var filePath = tmppath.Substring(0, index);
                    // Disposed right after counting so the file is not held open. A file Aspose
                    // cannot open makes the constructor throw, and that is not caught here.
                    Document current = new Document(tmppath);
                    int pageCount = current.Pages.Count();
                    current.Dispose();
                    string fileSize = FileTools.FileSizeFormat(FileTools.GetFileSize(tmppath));
                    int nPageStart = 1;
                    int nPageEnd = pageCount;
                    UserFileInfo info = new UserFileInfo(this.seq, fileName, filePath, fileSize, pageCount, nPageStart, nPageEnd);
                    listView.Items.Add(info);
                    fileList.Add(info);
                    seq++;
                }
                DropArea.Visibility = System.Windows.Visibility.Collapsed;
                DataListView.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// The row's button carries its UserFileInfo as DataContext. If the dialog returns true,
        /// its fileInfo replaces the entry with the same seq in both the list view and fileList,
        /// and Refresh redraws the rows.
        /// </summary>
        private void Choose_PDF_Page_Click(object sender, RoutedEventArgs e)
        {
            Window parent = System.Windows.Window.GetWindow(this);
            UserFileInfo fileInfo = (sender as System.Windows.Controls.Button).DataContext as UserFileInfo;
            PdfPageChooseDialog pageDialog = new PdfPageChooseDialog(fileInfo);
            pageDialog.Owner = parent;
            pageDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The cast throws if ShowDialog returns null.
            bool result = (bool)pageDialog.ShowDialog();
            if (result)
            {
                fileInfo = pageDialog.fileInfo;
                for (int i = 0; i < listView.Items.Count; i++)
                {
                    UserFileInfo tmpInfo = listView.Items[i] as UserFileInfo;
                    if (fileInfo.seq == tmpInfo.seq)
                    {
                        listView.Items[i] = fileInfo;
                        break;
                    }
                }
                for (int i = 0; i < fileList.Count; i++)
                {
                    UserFileInfo tmpInfo = fileList[i];
                    if (fileInfo.seq == tmpInfo.seq)
                    {
                        fileList[i] = fileInfo;
                        break;
                    }
                }
                listView.Items.Refresh();
            }               
        }

        private void Open_Dir_PDF_File_Click(object sender, RoutedEventArgs e)
        {
            // Same check as Open_Folder_Click: opens the output folder only if it exists.
            if (Directory.Exists(outputDir.Text))
            {
                System.Diagnostics.Process.Start(outputDir.Text);
            }
        }

        /// <summary>
        /// Allowed only when taskList and busyList are both empty, so no queued seq can point at a
        /// row that is gone. Only the list view loses the row; fileList keeps it so seq stays a
        /// valid index.
        /// </summary>
        private void Remove_PDF_File_Click(object sender, RoutedEventArgs e)
        {
            lock (listLock)
            {
                if (this.taskList.Count == 0 && this.busyList.Count == 0)
                {
                    UserFileInfo info = (sender as System.Windows.Controls.Button).DataContext as UserFileInfo;
                    listView.Items.Remove(info);
                    // With no rows left, the drop area replaces the list.
                    if (listView.Items.IsEmpty)
                    {
                        DataListView.Visibility = System.Windows.Visibility.Collapsed;
                        DropArea.Visibility = System.Windows.Visibility.Visible;
                    }
                }else
                {
                    Window parent = System.Windows.Window.GetWindow(this);
                    UserMessageBox message = new UserMessageBox("当前有任务正在处理!");
                    message.Owner = parent;
                    message.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    message.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Same idle rule as removal. The list view is emptied but fileList and seq are untouched,
        /// so new files continue numbering after the old ones.
        /// </summary>
        private void Clear_PDF_File_Click(object sender, RoutedEventArgs e)
        {
            lock (listLock)
            {
                if (this.taskList.Count == 0 && this.busyList.Count == 0)
                {
                    listView.Items.Clear();
                    DataListView.Visibility = System.Windows.Visibility.Collapsed;
                    DropArea.Visibility = System.Windows.Visibility.Visible;
                }else
                {
                    Window parent = System.Windows.Window.GetWindow(this);
                    UserMessageBox message = new UserMessageBox("当前有任务正在处理!");
                    message.Owner = parent;
                    message.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    message.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Disables the button and queues every row's seq under listLock. A seq already in taskList
        /// is not added twice, so pressing again before the worker picks tasks up does not
        /// duplicate them.
        /// </summary>
        private void PDF_Convert_Click(object sender, RoutedEventArgs e)
        {
            if (listView.Items.Count == 0)
            {
                Window parent = System.Windows.Window.GetWindow(this);
                UserMessageBox message = new UserMessageBox("请先添加文件!");
                message.Owner = parent;
                message.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                message.ShowDialog();
            }
            else
            {
                if (listView.Items.Count > 0)
                {
                    // The button comes back only through the finish and failed handlers, once both
                    // lists are empty.
                    this.ConvertBtn.IsEnabled = false;
                    lock (listLock)
                    {
                        for (int i = 0; i < listView.Items.Count; i++)
                        {
                            UserFileInfo file = (UserFileInfo)listView.Items[i];
                            bool find = false;
                            UserTask task = new UserTask();
                            task.taskID = file.seq;
                            for (int j = 0; j < this.taskList.Count; j++)
                            {
                                if (this.taskList[j].taskID == task.taskID)
                                {
                                    find = true;
                                    break;
                                }
                            }
                            if (!find)
                            {
                                this.taskList.Add(task);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dropped paths are filtered by extension, compared case-insensitively, so Report.PDF is
        /// accepted. Accepted files get seq, page count and range exactly as in Add_PDF_File_Click.
        /// </summary>
        private void Button_Drop(object sender, DragEventArgs e)
        {
            string[] files = (string [])e.Data.GetData(DataFormats.FileDrop);
            if (files == null)
            {
                return;
            }
            int acceptCount = 0;
            foreach (string tmppath in files)
            {
                int index = tmppath.LastIndexOf('\\');
                var fileName = tmppath.Substring(index + 1);
                var filePath = tmppath.Substring(0, index);

                // For a name without a dot, LastIndexOf gives -1 and Substring(0) is the whole
                // name, which only passes when the name is exactly pdf.
                index = fileName.LastIndexOf('.');
                string fileExt = fileName.Substring(index + 1).ToLower();
                if (fileExt != "pdf")
                {
                    continue;
                }

                acceptCount++;

                Document current = new Document(tmppath);
                int pageCount = current.Pages.Count();
                current.Dispose();
                string fileSize = FileTools.FileSizeFormat(FileTools.GetFileSize(tmppath));
                int nPageStart = 1;
                int nPageEnd = pageCount;
                UserFileInfo info = new UserFileInfo(this.seq, fileName, filePath, fileSize, pageCount, nPageStart, nPageEnd);
                listView.Items.Add(info);
                fileList.Add(info);
                seq++;
            }
            // The list is shown only if at least one file was a PDF; a drop with none changes
            // nothing.
            if (acceptCount > 0)
            {
                DropArea.Visibility = System.Windows.Visibility.Collapsed;
                DataListView.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
