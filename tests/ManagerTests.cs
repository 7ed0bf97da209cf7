using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FileWatcher.Tests
{
	/// <summary>
	/// Runs the Manager window as Main does, with its registry settings pointed at temporary
	/// folders and the import tool stand-in that is built beside the tests.
	/// </summary>
	public class ManagerTests : IDisposable
	{
		private static readonly string home = Path.Combine(Path.GetTempPath(), "filewatcher-tests-" + Guid.NewGuid()) + "/";
		private string watch = home + Guid.NewGuid() + "/w/";
		private string archive;
		private Manager manager;

		static ManagerTests()
		{
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", home + "registry");
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + home + "eventlog");
		}

		public ManagerTests()
		{
			archive = watch + "../a/";
			Directory.CreateDirectory(watch);
			new Registry();
			Settings("watchPath", watch, "archivePath", archive, "exePath", AppDomain.CurrentDomain.BaseDirectory + "/",
				"mailServer", "localhost", "mailFrom", "filewatcher@localhost", "mailTo", "admin@localhost", "mailEnabled", "0");
		}

		public void Dispose()
		{
			if(manager != null && Control<Button>(manager, "button1").Text == "Stop") Click(manager, "button1_Click");
			manager?.Dispose();
		}

		private static void Settings(params string[] values)
		{
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\PelvaTia\\FileWatcher");
			for(int i = 0; i < values.Length; i += 2) key.SetValue(values[i], values[i + 1]);
		}

		private Manager Start()
		{
			manager = new Manager();
			manager.Show();
			return manager;
		}

		private static T Control<T>(object form, string name)
		{
			return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static void Click(object form, string handler)
		{
			form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
		}

		private static void Pump(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(30);
			while(!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			Application.DoEvents();
		}

		/// <summary>
		/// Drops the PDF, then the XML, into the watch folder and waits until the XML is archived.
		/// </summary>
		private void Drop(string name, string xml)
		{
			File.WriteAllText(watch + name + ".pdf", "%PDF");
			File.WriteAllText(watch + name + ".xml", xml);
			Pump(() => !File.Exists(watch + name + ".xml"));
		}

		private static string Xml(string docId, string teller, string account)
		{
			return "<RECEIPT><DOCID>" + docId + "</DOCID><TELLER>" + teller + "</TELLER><ACCOUNT>" + account
				+ "</ACCOUNT><CUDATE>20261213</CUDATE><DocumentType>DEP</DocumentType><SEQUENCE>7</SEQUENCE></RECEIPT>";
		}

		private string[] Archived(string folder)
		{
			string[] files = Array.ConvertAll(Directory.GetFiles(archive + folder), Path.GetFileName);
			Array.Sort(files);
			return files;
		}

		[Fact]
		public void StartWatchesTheWatchPathOrReportsAMissingOne()
		{
			Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\PelvaTia\\FileWatcher").DeleteValue("mailServer");
			Assert.Contains("\nIdle - watching " + watch, Control<Label>(Start(), "label1").Text);
			Assert.Equal("", Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\PelvaTia\\FileWatcher").GetValue("mailServer"));
			manager.Dispose();

			Settings("watchPath", watch + "missing/");
			Start();
			Assert.Equal("Invalid Watchpath", Control<Label>(manager, "label1").Text);
			Assert.Equal("Start", Control<Button>(manager, "button1").Text);
			string log = string.Join("", Array.ConvertAll(Directory.GetFiles(home + "eventlog", "*", SearchOption.AllDirectories), File.ReadAllText));
			Assert.Contains(watch + "missing/", log);

			Click(manager, "button1_Click");
			Assert.True(Control<Button>(manager, "button1").Enabled);
			Directory.CreateDirectory(watch + "missing/");
			Click(manager, "button1_Click");
			Assert.EndsWith("\nIdle - watching " + watch + "missing/", Control<Label>(manager, "label1").Text);
		}

		[Fact]
		public void AdministratorSavesSettingsThatStartThenWatches()
		{
			string moved = watch + "../moved/";
			Directory.CreateDirectory(moved);
			Start();
			Click(manager, "button4_Click");
			Form admin = Application.OpenForms["Administrator"];
			Assert.Equal(watch, Control<TextBox>(admin, "textBox1").Text);
			Control<TextBox>(admin, "textBox1").Text = moved;
			Control<CheckBox>(admin, "checkBox1").Checked = true;
			Control<Button>(admin, "button1").PerformClick();
			Assert.True(admin.IsDisposed);

			Click(manager, "button4_Click");
			admin = Application.OpenForms["Administrator"];
			Control<TextBox>(admin, "textBox2").Text = moved;
			Control<Button>(admin, "button2").PerformClick();

			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\PelvaTia\\FileWatcher");
			Assert.Equal(moved, key.GetValue("watchPath"));
			Assert.Equal("1", key.GetValue("mailEnabled"));
			Assert.Equal(archive, key.GetValue("archivePath"));

			Click(manager, "button1_Click");
			Assert.StartsWith("Stopped at ", Control<Label>(manager, "label1").Text);
			Click(manager, "button1_Click");
			Assert.EndsWith("\nIdle - watching " + moved, Control<Label>(manager, "label1").Text);
			watch = moved;
			Drop("R9", Xml("R9", "T1", "ACC1"));
			Assert.True(File.Exists(archive + "R9.0/R9.xml"));
		}

		[Fact]
		public void ReceiptIsIndexedImportedAndArchived()
		{
			Start();
			Drop("R1", Xml("R1", "T1", "ACC1"));
			Assert.Equal(new[] { "R1.log", "R1.pdf", "R1.rej", "R1.txt", "R1.xml" }, Archived("R1.0"));
			Assert.Equal(new[] { "T1,ACC1,20261213,DEP,7@" + watch + "R1.pdf" }, File.ReadAllLines(archive + "R1.0/R1.txt"));
			Assert.Equal(File.ReadAllLines(archive + "R1.0/R1.txt"), File.ReadAllLines(archive + "R1.0/R1.log"));
			Assert.Equal(0, new FileInfo(archive + "R1.0/R1.rej").Length);
			Assert.Empty(Directory.GetFileSystemEntries(watch));
			Assert.StartsWith("Archived " + watch, Control<Label>(manager, "label1").Text);

			Drop("R1", Xml("R1", "T1", "ACC1"));
			Assert.Equal(5, Archived("R1.1").Length);

			Drop("R2", Xml("R2", "***", "ACC1"));
			Assert.Equal(new[] { "R2.pdf", "R2.xml" }, Archived("R2.0"));

			Drop("R6", Xml("R6", "T1", "").Replace("<ACCOUNT></ACCOUNT>", "<ACCOUNT/>"));
			Assert.Equal(new[] { "T1,,20261213,DEP,7@" + watch + "R6.pdf" }, File.ReadAllLines(archive + "R6.0/R6.txt"));

			// A PDF that comes only after the 30 seconds' wait is not imported, and the XML stays.
			new Thread(() => { Thread.Sleep(35000); File.WriteAllText(watch + "R7.pdf", "%PDF"); }) { IsBackground = true }.Start();
			File.WriteAllText(watch + "R7.xml", Xml("R7", "T1", "ACC1"));
			Pump(() => File.Exists(archive + "R7.0/R7.txt"));
			Assert.True(File.Exists(watch + "R7.xml"));
			Assert.False(File.Exists(watch + "R7.log"));
		}

		[Fact]
		public void ReceiptIdFallsBackToTheFileName()
		{
			Start();
			Drop("BAD1", "<RECEIPT><DOCID>oops");
			Assert.Equal(5, Archived("BAD1.0").Length);
			Drop("S1", Xml("sub/R1", "T1", "ACC1"));
			Assert.Equal(5, Archived("S1.0").Length);
			Drop("S2", Xml("", "T1", "ACC1").Replace("<DOCID></DOCID>", ""));
			Assert.Equal(5, Archived("S2.0").Length);
		}

		[Fact]
		public void RejectedReceiptIsMailedOnlyWhenMailIsEnabled()
		{
			List<string> mails = new List<string>();
			TcpListener server = new TcpListener(IPAddress.Loopback, 25);
			server.Start();
			new Thread(() => Serve(server, mails)) { IsBackground = true }.Start();
			try
			{
				Start();
				Drop("R3", Xml("R3", "T1", ""));
				Assert.Equal(new[] { "T1,,20261213,DEP,7@" + watch + "R3.pdf" }, File.ReadAllLines(archive + "R3.0/R3.rej"));
				Settings("mailEnabled", "1");
				Click(manager, "button1_Click");
				Click(manager, "button1_Click");
				Drop("R3", Xml("R3", "T1", ""));
				Pump(() => mails.Count > 0);
				Assert.Single(mails);
				Assert.Contains("RCPT TO:<admin@localhost>", mails[0]);
				Assert.Contains("R3", mails[0].Substring(mails[0].IndexOf("Subject:")));
				Assert.Contains("T1,,20261213,DEP,7@" + watch + "R3.pdf", mails[0]);
				Assert.Equal(5, Archived("R3.1").Length);
			}
			finally
			{
				server.Stop();
			}
		}

		/// <summary>
		/// A plain SMTP receiver: keeps each session's commands and message text as one mail.
		/// </summary>
		private static void Serve(TcpListener server, List<string> mails)
		{
			while(true)
			{
				using(TcpClient client = server.AcceptTcpClient())
				{
					StreamReader reader = new StreamReader(client.GetStream());
					StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
					string mail = "", line;
					writer.WriteLine("220 localhost");
					while((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
					{
						mail += line + "\n";
						writer.WriteLine(line == "DATA" ? "354 go on" : "250 ok");
						if(line == "DATA")
						{
							while((line = reader.ReadLine()) != ".") mail += line + "\n";
							writer.WriteLine("250 ok");
						}
					}
					writer.WriteLine("221 bye");
					lock(mails) mails.Add(mail);
				}
			}
		}

		[Fact]
		public void CleanupProcessesTheXmlLeftInTheWatchFolder()
		{
			Start();
			Click(manager, "button1_Click");
			File.WriteAllText(watch + "R4.pdf", "%PDF");
			File.WriteAllText(watch + "R4.xml", Xml("R4", "T1", "ACC1"));
			Click(manager, "button1_Click");
			Click(manager, "button5_Click");
			Pump(() => !File.Exists(watch + "R4.xml"));
			Assert.Equal(5, Archived("R4.0").Length);
		}

		[Fact]
		public void HideAndShowFromTheTray()
		{
			Start();
			Pump(() => Form.ActiveForm == manager);
			Click(manager, "button2_Click");
			Assert.False(manager.Visible);
			Click(manager, "notifyIcon1_DoubleClick");
			Assert.True(manager.Visible);
		}

		[Fact]
		public void ExitClosesTheWindow()
		{
			Click(Start(), "button3_Click");
			Assert.True(manager.IsDisposed);
		}
	}
}
