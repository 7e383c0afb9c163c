/*
 * Shows the application's About dialog: when it loads, it builds one text block with the version,
 * the company name and either the trial days left or the licensee details, all read from the
 * shared MainWindow.License. Clicking a link starts an external mailto or web handler, and the
 * register button opens a registration dialog.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

#nullable enable
namespace InstantTextFinder
{
  /// <summary>
  /// Interaction logic for About.xaml
  /// </summary>
  public sealed partial class About : Window
  {
    public About() => this.InitializeComponent();

    private void OnLoad(object sender, RoutedEventArgs e)
    {
       var sb = new System.Text.StringBuilder();
       sb.AppendFormat(Resources3.AboutVersion_Format, AppInfo.GetVersionString(), System.Windows.Forms.Application.CompanyName);
       sb.AppendLine();
       sb.AppendLine();
       // An empty or null LicensedTo counts as a trial install, so the remaining trial days are
       // shown. Otherwise the licensee name, email and user count are shown.
       if (string.IsNullOrEmpty(MainWindow.License.LicensedTo))
       {
         sb.AppendFormat(Resources3.AboutTrialDaysLeft_Format, MainWindow.License.GetRemainingTrialDays());
       }
       else
       {
         sb.AppendFormat(Resources3.AboutLicensedTo_Format, MainWindow.License.LicensedTo, MainWindow.License.EmailAddress, MainWindow.License.MaxUser);
        // Hidden keeps the buttons' layout space, so the dialog's layout stays the same as in
        // trial mode.
        registerButton.Visibility = System.Windows.Visibility.Hidden;
        purchaseButton.Visibility = System.Windows.Visibility.Hidden;
       }
       // Wrapping the text in a TextBlock lets long licence lines wrap inside the label.
       var textBlock = new TextBlock();
       textBlock.Text = sb.ToString();
       textBlock.TextWrapping = System.Windows.TextWrapping.Wrap;
       infoLabel.Content = textBlock;
    }

    private void OnEmailClick(object sender, RoutedEventArgs e)
    {
      Process.Start(new ProcessStartInfo("mailto:support@vendor.example"));
      // Marking the routed event handled stops it from bubbling to parent elements.
      e.Handled = true;
    }

    private void HandleRegisterClick(object sender, RoutedEventArgs e)
    {
      RegisterWindow registerWindow = new RegisterWindow();
      // ShowDialog blocks until the registration window closes.
      registerWindow.ShowDialog();
    }

    private void OnPurchaseClick(object sender, RoutedEventArgs e)
    {
      Process.Start(new ProcessStartInfo("http://www.vendor.example"));
      e.Handled = true;
    }

    private void OnNoticeClick(object sender, RoutedEventArgs e)
    {
      Process.Start(new ProcessStartInfo("mailto:contact@partner.example"));
      e.Handled = true;
    }
  }
}
