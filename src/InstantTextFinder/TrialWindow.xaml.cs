/*
 * Shows the product's trial status when loaded, choosing the label, message and close-button text
 * by whether the license reports any remaining trial days. Buttons open an external link, open a
 * modal registration dialog, or close the window. Closing after expiry shuts down the whole
 * application.
 */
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
            Title = string.Format(Resources3.TrialWindowTitle_Format, AppInfo.GetProductName(), AppInfo.GetVersionString());

            string message;
            // Zero remaining days still counts as an active trial; only a negative value takes the
            // expired branch.
            if (MainWindow.License.GetRemainingTrialDays() >= 0)
            {
                StatusLabel.Content = string.Format(Resources3.TrialStatus_Format, AppInfo.GetProductName());
                message = string.Format(Resources3.TrialDaysLeft_Format, MainWindow.License.GetRemainingTrialDays());
            }
            else
            {
                StatusLabel.Content = Resources3.TrialExpired;
                message = Resources3.TrialExpiredMessage;
                CloseButton.Content = Resources2.GetString(-1558133709);
            }

            // A wrapping TextBlock lets long messages flow over several lines inside the label.
            TextBlock messageBlock = new TextBlock();
            messageBlock.Text = message;
            messageBlock.TextWrapping = TextWrapping.Wrap;
            MessageLabel.Content = messageBlock;
        }

        private void btnStore_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(Resources2.GetString(-1558133697)));
            e.Handled = true;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Once expired, closing this window ends the application rather than only the window.
            if (MainWindow.License.GetRemainingTrialDays() < 0)
            {
                Application.Current.Shutdown();
            }
        }

        private void btnInput_Click(object sender, RoutedEventArgs e)
        {
            RegisterWindow registerWindow = new RegisterWindow();
            // This blocks until registration closes, and the status shown here is not refreshed
            // afterwards.
            registerWindow.ShowDialog();
        }
    }
}
