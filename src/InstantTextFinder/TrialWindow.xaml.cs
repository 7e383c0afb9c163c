using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace InstantTextFinder
{
    /// <summary>
    /// TrialWindow
    /// </summary>
    public sealed partial class TrialWindow : Window
    {
        public TrialWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = string.Format(Resources3.cv(), AppInfo.GetProductName(), AppInfo.GetVersionString());

            string message;
            if (MainWindow.License.kt() >= 0)
            {
                StatusLabel.Content = string.Format(Resources3.cs(), AppInfo.GetProductName());
                message = string.Format(Resources3.cu(), MainWindow.License.kt());
            }
            else
            {
                StatusLabel.Content = Resources3.cr();
                message = Resources3.ct();
                CloseButton.Content = Resources2.hi(-1558133709);
            }

            TextBlock messageBlock = new TextBlock();
            messageBlock.Text = message;
            messageBlock.TextWrapping = TextWrapping.Wrap;
            MessageLabel.Content = messageBlock;
        }

        private void btnStore_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(Resources2.hi(-1558133697)));
            e.Handled = true;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (MainWindow.License.kt() < 0)
            {
                Application.Current.Shutdown();
            }
        }

        private void btnInput_Click(object sender, RoutedEventArgs e)
        {
            RegisterWindow registerWindow = new RegisterWindow();
            registerWindow.ShowDialog();
        }
    }
}
