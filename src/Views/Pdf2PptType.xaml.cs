/*
 * Radio-button panel for choosing the conversion type. It writes "img" when the image button is
 * the sender and "ppt" for any other.
 */
namespace ObnoDor.Views
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class Pdf2PptType : UserControl
    {
        private MainWindow window;

        public Pdf2PptType(MainWindow window)
        {
            InitializeComponent();
            this.window = window;
        }

        // 选中的类型写入主窗口的 docFormat，下一个开始的任务使用它
        private void Type_Checked(object sender, RoutedEventArgs e)
        {
            // window is still null if a radio button marked checked in XAML raises Checked during
            // InitializeComponent, before the constructor assigns it.
            if (window != null)
            {
                window.docFormat = sender == ImgRadio ? "img" : "ppt";
            }
        }
    }
}
