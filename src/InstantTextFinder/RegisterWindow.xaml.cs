using System.Windows;

namespace InstantTextFinder
{
    /// <summary>
    /// Interaction logic for RegisterWindow.xaml: hands the entries to the licence server and shows its answer
    /// </summary>
    public sealed partial class RegisterWindow : Window
    {
        public RegisterWindow()
        {
            InitializeComponent();
        }

        private void OnRegisterClick(object sender, RoutedEventArgs e)
        {
            MessageText.Text = LicenseServer.Register(LicensedToBox.Text, EmailBox.Text, LicenseKeyBox.Text);
        }
    }
}
