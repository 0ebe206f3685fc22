/*
 * Modal confirm dialog showing the given message. Setting DialogResult closes the window and makes
 * ShowDialog return true for OK or false for Cancel.
 */
namespace UserTools
{
    using System.Windows;

    public partial class UserConfirmBox : Window
    {
        public UserConfirmBox(string message)
        {
            InitializeComponent();
            MessageText.Text = message;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
