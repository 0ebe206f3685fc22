/*
 * Modal notice with the given message and an OK button that only closes the window. No
 * DialogResult is set.
 */
namespace UserTools
{
    using System.Windows;

    public partial class UserMessageBox : Window
    {
        public UserMessageBox(string message)
        {
            InitializeComponent();
            MessageText.Text = message;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
