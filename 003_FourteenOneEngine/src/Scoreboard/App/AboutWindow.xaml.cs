/*
 * Backs the about dialog. The window binds to itself to show the running assembly's version and
 * the application's licensee name and licensed-until date. When it is constructed, it shuts the
 * whole application down if the application's license expiry is before today.
 */
using System;
using System.Windows;
using System.Runtime.CompilerServices;
using FourteenOneEngine;

namespace Scoreboard.App
{
	/// <summary>
	/// Interaction logic for AboutWindow.xaml
	/// </summary>
	public sealed partial class AboutWindow : Window
	{
		public AboutWindow()
		{

			InitializeComponent();

			DataContext = this;

			// A license whose expiry is today still passes. Shutdown is requested only after the
			// message box is dismissed, because MessageBox.Show blocks until then.
			if (((ScoreboardApplication)Application.Current).LicenseExpiry < DateTime.Today)
			{

				MessageBox.Show(ResourceStrings.ach(544099382), ResourceStrings.ach(544099518), MessageBoxButton.OK, MessageBoxImage.Exclamation);

				Application.Current.Shutdown();
			}
		}

		public String VersionText
		{
			get
			{

				System.Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

				// Only the major, minor and build numbers reach the format, so the revision number
				// is not shown.
				return String.Format( ResourceStrings.ach(544106608), v.Major, v.Minor, v.Build );
			}
		}	

		public String LicenseeName
		{
			get
			{
				return (Application.Current as ScoreboardApplication).LicenseeName;
			}
		}

		public DateTime LicensedUntil
		{
			get
			{
				return (Application.Current as ScoreboardApplication).LicensedUntil;
			}
		}
	}
}
