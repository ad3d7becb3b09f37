/*
 * Splash window that binds to itself to show the assembly version and the licensee data held by
 * the running App. Once the App's expiration date has passed, it shows a warning and shuts the
 * application down.
 */
using System;
using System.Windows;
using System.Reflection;

namespace FourteenOneEngine
{
    /// <summary>
    /// Interaction logic for FourteenOneSplashWindow.xaml
    /// </summary>
    public partial class FourteenOneSplashWindow : Window
    {
        public string VersionText { get
            {
                // get version
                Version version = Assembly.GetExecutingAssembly().GetName().Version;

                return String.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            } }

        public string LicenseeName
        { get
            {
                return (Application.Current as App).LicenseeName;
            } }

        public DateTime LicensedUntil
        {
            get
            {
                return (Application.Current as App).LicensedUntil;
            }
        }

        public FourteenOneSplashWindow()
        {
            InitializeComponent();

            // Being its own binding source lets the XAML bind VersionText, LicenseeName and
            // LicensedUntil directly.
            this.DataContext = this;

            // Only a date strictly before today counts as expired, so the application still starts
            // on the expiration day itself.
            if (((App)Application.Current).APP_EXPIRATION_DATE < DateTime.Today)
            {
                MessageBox.Show("This version of Fourteen-One engine is expired. Please visit to www.vendor-site.example/foe to obtain the new version.",
                    "Version expired", MessageBoxButton.OK, MessageBoxImage.Warning);
                Application.Current.Shutdown();
            }
        }
    }
}
