using System.Windows;
using System.Windows.Input;

namespace Launcher.Extension.Windows
{
    public partial class CustomMessageBoxL : Window
    {

        public CustomMessageBoxL()
        {
            InitializeComponent();
        }

        /// <summary>
        /// capture fills the bold heading label, and text fills the read-only wrapping body.
        /// </summary>
        public CustomMessageBoxL(string text, string capture)
        {
            InitializeComponent();
            this.MessageText.Text = text;
            this.Title.Content = capture;
        }

        public void ShowMessageBox()
        {
            ShowDialog();
        }

        /// <summary>
        /// Hides Window.ShowDialog and drops its result, so callers can't tell how the dialog was
        /// closed.
        /// </summary>
        public new void ShowDialog()
        {
            base.ShowDialog();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
         {
            this.Close();
        }

        /// <summary>
        /// Clicking the body copies the whole message. Clipboard errors, such as when another
        /// process holds the clipboard, are swallowed so the dialog stays usable.
        /// </summary>
        private void MessageText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Clipboard.SetText(this.MessageText.Text);
            }
            catch { }
        }
    }
}
