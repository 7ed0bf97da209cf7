/*
 * Holds eleven string settings read from one key under HKEY_LOCAL_MACHINE and exposes them as
 * read-only properties. The constructor opens or creates the key, loads the values through reload,
 * then writes a default for each value that is missing. UpdateValue writes a single value straight
 * to the key, and the cached fields keep their old values until reload runs again.
 */
using Microsoft.Win32;

namespace FileWatcher
{
	/// <summary>
	/// This is the class to handle locating the configuration keys in the registry.
	/// </summary>
	public class Registry
	{
		protected string watchPath;
		protected string archivePath;
		protected string exePath;
		protected string appName;
		protected string specName;
		protected string username;
		protected string password;
		protected string mailFrom;
		protected string mailTo;
		protected string mailServer;
		protected string mailEnabled;

		public string WatchPath {
			get { return watchPath; }
		}

		public string ArchivePath {
			get { return archivePath; }
		}

		public string ExePath {
			get { return exePath; }
		}

		public string AppName {
			get { return appName; }
		}

		public string SpecName {
			get { return specName; }
		}

		public string Username {
			get { return username; }
		}

		public string Password {
			get { return password; }
		}

		public string MailFrom {
			get { return mailFrom; }
		}
		
		public string MailTo {
			get { return mailTo; }
		}
		
		public string MailServer {
			get { return mailServer; }
		}
		
		public string MailEnabled {
			get { return mailEnabled; }
		}

		public Registry() 
		{
			// Creating or writing keys under HKEY_LOCAL_MACHINE needs administrative rights, so
			// construction can throw without them.
			RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
			// Opened writable, so a value missing from an existing key can be written back below.
			key = key.OpenSubKey("SOFTWARE\\PelvaTia\\FileWatcher", true);
			if(key == null)
			{
				key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\PelvaTia\\FileWatcher");
			}
			// reload opens its own read-only handle; this writable handle is kept only for the
			// defaults below.
			reload();
			// A default is written only when a value is absent, so an existing empty string is
			// kept. The path defaults end in a backslash because callers append file names
			// directly.
			if(watchPath == null) {key.SetValue("watchPath", @"C:\Images\");watchPath=@"C:\Images\";}
			if(archivePath == null) {key.SetValue("archivePath", @"C:\Images\Archive\");archivePath=@"C:\Images\Archive\";}
			if(appName == null) {key.SetValue("appName", @"RECEIPT");appName="RECEIPT";}
			if(specName == null) {key.SetValue("specName", @"FILEWATCHER");specName="FILEWATCHER";}
			if(username == null) {key.SetValue("username", @"SYSOP");username="SYSOP";}
			if(password == null) {key.SetValue("password", @"<password>");password="<password>";}
            if(exePath == null) {key.SetValue("exePath", @"C:\Program Files\OTG Software\Content Management\");exePath=@"C:\Program Files\OTG Software\Content Management\";}
			if(mailFrom == null) {key.SetValue("mailFrom", @"");mailFrom="";}
			if(mailTo == null) {key.SetValue("mailTo", @"");mailTo="";}
			if(mailServer == null) {key.SetValue("mailServer", @"");mailServer="";}
			// "0" leaves mail alerts off; Receipt sends mail only when this value is exactly "1".
			if(mailEnabled == null) {key.SetValue("mailEnabled", @"0");mailEnabled="0";}
			key.Close();
		}

		/// <summary>
		/// This method updates the registry key from the Administration window.
		/// </summary>
		public void UpdateValue(string key, string val)
		{
			RegistryKey RK = Microsoft.Win32.Registry.LocalMachine;
			// Opened writable, unlike reload; this throws if the key does not exist or the process
			// cannot write to it.
			RK = RK.OpenSubKey("SOFTWARE\\PelvaTia\\FileWatcher", true);
			// The cached fields are not refreshed here; the new value is seen only after reload.
			RK.SetValue(key, val);
			RK.Close();
		}

		/// <summary>
		/// This method reloads the registry settings.
		/// </summary>
		public void reload()
		{
			RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
			key = key.OpenSubKey("SOFTWARE\\PelvaTia\\FileWatcher");
			// Creates the key when it is missing, so each value below then reads as null.
			if(key == null)
			{
				key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\PelvaTia\\FileWatcher");
			}

			// GetValue returns null for a missing value, and the cast throws if a value is stored
			// with a non-string type.
			watchPath = (string)key.GetValue("watchPath");
			archivePath = (string)key.GetValue("archivePath");
			appName = (string)key.GetValue("appName");
			specName = (string)key.GetValue("specName");
			username = (string)key.GetValue("username");
			password = (string)key.GetValue("password");
			exePath = (string)key.GetValue("exePath");
			mailFrom = (string)key.GetValue("mailFrom");
			mailTo = (string)key.GetValue("mailTo");
			mailServer = (string)key.GetValue("mailServer");
			mailEnabled = (string)key.GetValue("mailEnabled");
			key.Close();
		}
	}
}
