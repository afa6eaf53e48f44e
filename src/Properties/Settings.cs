using System;
using System.Configuration;

namespace Zalsator.Watchdog.Properties
{
	/// <summary>
	/// The user's choices, kept between runs in the user's settings file; the window reads them
	/// on load and writes them with Save.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings _default = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return _default; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("False")]
		public bool RestartEQO
		{
			get { return (bool)this["RestartEQO"]; }
			set { this["RestartEQO"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("False")]
		public bool AutoRestart
		{
			get { return (bool)this["AutoRestart"]; }
			set { this["AutoRestart"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("00:00:00")]
		public DateTime RestartTime
		{
			get { return (DateTime)this["RestartTime"]; }
			set { this["RestartTime"] = value; }
		}
	}
}
