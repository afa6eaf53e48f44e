/*
 * Keeps the installed program alive and can reboot Windows once a day. The constructor starts a
 * background thread that makes a pass every 20 seconds. Each pass checks whether the restart time
 * fell since the previous check and, when program restarts are on, relaunches the program if no
 * responding copy exists. The configuration window sets the properties, and any exception is kept
 * in LastException for display.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Runtime.InteropServices;
using System.IO;

namespace Zalsator.Watchdog
{
	class Watchdog
	{
		static string _path = "";
		bool _running = true;
		bool _restartWindows = false;
		bool _restartEQO = false;
		int _checkInterval = 20000;
		private Thread _watchThread;
		private DateTime _restartTime;
		private Exception _lastException;
		private DateTime _lastCheck = DateTime.Now;

		const int CSIDL_PROGRAMS = 2;
		[DllImport("shell32.dll")]
		private static extern bool SHGetSpecialFolderPath(
			IntPtr hwndOwner,
			[Out] StringBuilder lpszPath,
			int nFolder, bool fCreate);

		public Watchdog()
		{
			_watchThread = new Thread(Watching);
			_watchThread.IsBackground = true;
			_watchThread.Start();
			// The background thread ends with the process; this handler also stops the loop at shutdown.
			Application.Current.Exit += new ExitEventHandler(Current_Exit);
		}

		void Current_Exit(object sender, ExitEventArgs e)
		{
			_running = false;
		}

		public bool RestartWindows
		{
			set { _restartWindows = value; }
			get { return _restartWindows; }
		}

		public bool RestartEQO
		{
			set { _restartEQO = value; }
			get { return _restartEQO; }
		}

		public DateTime RestartTime
		{
			set { _restartTime = value; }
			get { return _restartTime; }
		}

		private void Watching(object o)
		{
			while (_running)
			{
				try
				{
					if (_restartWindows)
					{
                        CheckWindowsRestart();
					}
					else
						_lastCheck = DateTime.Now;

                    if (_running && _restartEQO)
                    {
                        if (!FindApplication())
                            StartApplication();
                    }
				}
				catch (Exception exp)
				{
                    LastException = exp;
				}

				if (_running)
					Thread.Sleep(_checkInterval);
			}
		}

        public Exception LastException
        {
            get { return _lastException; }
            set { _lastException = value; }
        }

        private void CheckWindowsRestart()
        {
            DateTime time = this.RestartTime;

            //Make sure that the time only matches once: after the last check and up to now
            DateTime previousCheck = _lastCheck;
            DateTime now = DateTime.Now;
            _lastCheck = now;
            // With restart at 03:00, previous check 02:59:50 and now 03:00:10, 03:00 today lies in
            // the window and triggers; the next pass starts from 03:00:10 and does not.
            DateTime restartToday = now.Date + time.TimeOfDay;

            bool restart = restartToday > previousCheck && restartToday <= now;

            if (restart)
            {
                // Clearing the flag first stops the loop from making another pass while Windows
                // goes down.
                _running = false;
                RestartSystem();
            }

        }



		private static void RestartSystem()
		{
			Process.Start("shutdown", "-r -t 00");
		}

		public static bool IsRunning
		{
			get { return Process.GetProcessesByName("eqommand").Length > 0; }
		}

		private static bool FindApplication()
		{
			Process[] processes = Process.GetProcesses();
			foreach (Process proc in processes)
			{
				if (proc.ProcessName.ToLower() != "eqommand") continue;
				// A copy that does not respond is killed and waited on up to a minute, then the
				// search continues, so false means no responding copy remains.
				if (!proc.Responding)
				{
					proc.Kill();
					proc.WaitForExit(60000);
				}
				else
				{
					return true;
				}
			}

			return false;
		}

		public static bool IsInstalled
		{
			get { return File.Exists(StartupPath); }
		}

		public static string StartupPath
		{
			get
			{
				// The empty string marks the path as not yet looked up; later calls reuse the
				// cached value.
				if (_path == "")
				{
					// 260 is the Windows MAX_PATH length the shell call writes into.
					StringBuilder builder = new StringBuilder(260);
					SHGetSpecialFolderPath(IntPtr.Zero, builder, CSIDL_PROGRAMS, false);
					_path = builder.ToString() + @"\Zalsator\EQOmmand.appref-ms";
				}
				return _path;
			}
		}

		private static void StartApplication()
		{
			if (!IsInstalled) return;
			Process.Start(StartupPath);
		}

	}
}
