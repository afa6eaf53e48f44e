/*
 * Settings window for the watchdog. On load it checks that the program is installed, creates the
 * Watchdog, copies the saved settings into both the watchdog and the controls, and hides itself.
 * The checkboxes write straight to the settings, but the watchdog only receives them when Save
 * validates the hour, persists and rebinds. Closing merely hides the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zalsator.Watchdog
{
	/// <summary>
	/// Interaction logic for Configuration.xaml
	/// </summary>
	public partial class Configuration : Window
	{
		public Configuration()
		{
			InitializeComponent();

			this.Loaded += new RoutedEventHandler(Configuration_Loaded);
			this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Configuration_IsVisibleChanged);
			BindTimes();
		}

		private void BindTimes()
		{
			// Offers whole hours only, each zero-padded as "HH:00", the same format BindData
			// builds so SelectedValue finds a match.
			cboHour.Items.Clear();
			cboHour.Items.Add("00:00");
			cboHour.Items.Add("01:00");
			cboHour.Items.Add("02:00");
			cboHour.Items.Add("03:00");
			cboHour.Items.Add("04:00");
			cboHour.Items.Add("05:00");
			cboHour.Items.Add("06:00");
			cboHour.Items.Add("07:00");
			cboHour.Items.Add("08:00");
			cboHour.Items.Add("09:00");
			cboHour.Items.Add("10:00");
			cboHour.Items.Add("11:00");
			cboHour.Items.Add("12:00");
			cboHour.Items.Add("13:00");
			cboHour.Items.Add("14:00");
			cboHour.Items.Add("15:00");
			cboHour.Items.Add("16:00");
			cboHour.Items.Add("17:00");
			cboHour.Items.Add("18:00");
			cboHour.Items.Add("19:00");
			cboHour.Items.Add("20:00");
			cboHour.Items.Add("21:00");
			cboHour.Items.Add("22:00");
			cboHour.Items.Add("23:00");
		}

		private void Configuration_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ShowException();
		}

		private void ShowException()
		{
			// The warning is only overwritten when the watch loop has recorded an exception;
			// otherwise its old text stays.
			if (_dog != null && _dog.LastException != null)
			{
				txtWarning.Text = _dog.LastException.Message;
			}

			if (Watchdog.IsRunning)
			{
				txtStatus.Text = "EQOmmand is running...";
			}
			else
			{
				txtStatus.Text = "EQOmmand is stopped...";
			}

			txtStatus.Text += "\npath: " + Watchdog.StartupPath;
		}

		Watchdog _dog;
		bool _binding = false;

		private void BindData()
		{
			// While set, the checkbox handlers skip writing to the settings and CheckTime skips
			// validation, since setting IsChecked below raises those handlers.
			_binding = true;
			
			_dog.RestartEQO = Zalsator.Watchdog.Properties.Settings.Default.RestartEQO;
			_dog.RestartTime = Zalsator.Watchdog.Properties.Settings.Default.RestartTime;
			_dog.RestartWindows = Zalsator.Watchdog.Properties.Settings.Default.AutoRestart;
			
			chkRestartEQOmmand.IsChecked = Zalsator.Watchdog.Properties.Settings.Default.RestartEQO;
			chkRestartWindows.IsChecked = Zalsator.Watchdog.Properties.Settings.Default.AutoRestart;

			// The stored hour 3 gives "3", padded to "03", then "03:00"; any stored minutes are
			// ignored.
			string time = Zalsator.Watchdog.Properties.Settings.Default.RestartTime.Hour.ToString();
			if (time.Length == 1) time = "0" + time;
			time += ":00";

			cboHour.SelectedValue = time;


			ShowException();
			_binding = false;
		}

		private void Configuration_Loaded(object sender, RoutedEventArgs e)
		{
			if (Watchdog.IsInstalled)
			{
				_dog = new Watchdog();
				pnlConfiguration.IsEnabled = true;
				BindData();
				this.Hide();
			}
			else
			{
				pnlConfiguration.IsEnabled = false;
				txtWarning.Text = "EQOmmand is not installed on your system, please install EQOmmand first";
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling and hiding keeps the window and its watchdog alive; the application ends
			// through Shutdown.
			e.Cancel = true;
			this.Hide();
		}

		private void chkRestartEQOmmand_Checked(object sender, RoutedEventArgs e)
		{
			if (!_binding)
				Zalsator.Watchdog.Properties.Settings.Default.RestartEQO = true;
		}

		private void chkRestartWindows_Checked(object sender, RoutedEventArgs e)
		{
			if (!_binding)
			{
				Zalsator.Watchdog.Properties.Settings.Default.AutoRestart = true;
			}
			// Runs even during binding, so the hour list is enabled exactly when a Windows restart
			// is selected.
			cboHour.IsEnabled = true;
		}

		private void chkRestartEQOmmand_Unchecked(object sender, RoutedEventArgs e)
		{
			if (!_binding)
				Zalsator.Watchdog.Properties.Settings.Default.RestartEQO = false;
		}

		private void chkRestartWindows_Unchecked(object sender, RoutedEventArgs e)
		{
			if (!_binding)
				Zalsator.Watchdog.Properties.Settings.Default.AutoRestart = false;
			cboHour.IsEnabled = false;
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			if (CheckTime())
			{
				Zalsator.Watchdog.Properties.Settings.Default.Save();
				// Rebinding is what pushes the saved values into the running watchdog.
				BindData();
				this.Hide();
			}
		}


		private bool CheckTime()
		{
			if (!_binding)
			{
				try
				{
					int hour = 0, minute = 0;

					// With no selection SelectedItem is null, the call throws, and the catch shows
					// the format warning.
					string val = cboHour.SelectedItem.ToString();
					if (val == "")
					{
						txtWarning.Text = "The time is not in a correct format, please use: HH:MM";
						return false;
					}
					// Rejects text with no colon or starting with one, since either leaves no hour
					// part.
					if (val.IndexOf(':') <= 0)
					{
						txtWarning.Text = "The time is not in a correct format, please use: HH:MM";
						return false;
					}
					string hourText = val.Substring(0, val.IndexOf(':'));
					string minuteText = val.Substring(val.IndexOf(':') + 1);

					if (!int.TryParse(hourText, out hour))
					{
						txtWarning.Text = "The time is not in a correct format, please use: HH:MM";
						return false;
					}

					if (!int.TryParse(minuteText, out minute))
					{
						txtWarning.Text = "The time is not in a correct format, please use: HH:MM";
						return false;
					}

					// "07:00" gives hour 7, minute 0. An hour over 23 or minute over 59 makes the
					// constructor throw, caught below.
					DateTime time = new DateTime(1, 1, 1, hour, minute, 0);
					txtWarning.Text = "";
					Zalsator.Watchdog.Properties.Settings.Default.RestartTime = time;
					return true;
				}
				catch (Exception)
				{
					txtWarning.Text = "The time is not in a correct format, please use: HH:MM";
					return false;
				}
			}
			return true;
		}

		private void txtRestartTime_TextChanged(object sender, TextChangedEventArgs e)
		{
			CheckTime();	
		}

		private void btnExit_Click(object sender, RoutedEventArgs e)
		{
			Application.Current.Shutdown();
		}
	}
}
