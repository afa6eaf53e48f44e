using System.Drawing;

namespace Zalsator.Watchdog.Properties
{
	/// <summary>
	/// The program's embedded resources. zalsator.ico is a blank placeholder for the missing tray
	/// icon art.
	/// </summary>
	internal static class Resources
	{
		public static Icon zalsator
		{
			get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream(typeof(Resources), "zalsator.ico")); }
		}
	}
}
