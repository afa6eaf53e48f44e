/*
 * Runs the program from a system tray icon instead of a taskbar window. OnStartup creates the
 * icon; its double-click action and its "Show configuration" menu item both bring the
 * application's main window back. The Exit item shuts the application down, and OnExit then
 * removes the icon.
 */
using System;
using System.Windows;
using System.Drawing;
using System.Windows.Forms;

namespace Zalsator.Watchdog
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : System.Windows.Application
	{
		private NotifyIcon _icon;

		protected override void OnStartup(StartupEventArgs e)
		{

			_icon = new NotifyIcon();
			_icon.Icon = Zalsator.Watchdog.Properties.Resources.zalsator;
			_icon.Text = @"Watchdog for EQOmmand";
			_icon.Visible = true;

			_icon.DoubleClick += new EventHandler(_icon_DoubleClick);
			_icon.ContextMenu = new ContextMenu(
				new MenuItem[] { 
				new MenuItem("Show configuration", new EventHandler(App_Show)),
				new MenuItem("-"),
				new MenuItem("Exit", new EventHandler(App_Exit)) });

			base.OnStartup(e);
		}

		void _icon_DoubleClick(object sender, EventArgs e)
		{
			MainWindow.Show();
			MainWindow.Focus();
		}

		private void App_Show(object sender, EventArgs e)
		{
			MainWindow.Show();
			MainWindow.Focus();
		}

		private void App_Exit(object sender, EventArgs e)
		{
			this.Shutdown();
		}

		protected override void OnExit(ExitEventArgs e)
		{
			if (_icon != null)
			{
				// Disposing removes the icon from the tray at once rather than leaving it behind
				// after exit.
				_icon.Dispose();
			}
			base.OnExit(e);
		}

	}
}
