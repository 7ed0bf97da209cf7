/*
 * Runs the settings form that watches the configured folder with a FileSystemWatcher and turns
 * each new .xml file into a Receipt that is parsed, exported and archived in that order. Settings
 * come from one shared Registry object, which the Start path reloads and the Administrator window
 * receives. Because the watcher's SynchronizingObject is the form, every file event runs on the UI
 * thread, one at a time, so the form stays unresponsive while a receipt is processed. Errors from
 * every step go to the Windows event log through the static logEntry.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace FileWatcher
{
	/// <summary>
	/// This is the primary class that executes the FileWatcher.
	/// </summary>
	public class Manager : System.Windows.Forms.Form
	{
		private System.IO.FileSystemWatcher fsw;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button button5;
		private Registry reg;

		public Manager()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			reg = new Registry();
			label1.Text=string.Format("Started at " + System.DateTime.Now.ToShortTimeString() + " " + System.DateTime.Now.ToShortDateString() + 
				"\nIdle - watching " + reg.WatchPath);
			// If the watch folder cannot be set, watching is switched off and button1 is
			// relabelled Start, so the next click on it starts watching instead of stopping it.
			try { fsw.Path = reg.WatchPath; }
			catch(Exception exc)
			{ fsw.EnableRaisingEvents=false; label1.Text="Invalid Watchpath"; button1.Text="Start"; logEntry(string.Format("Error: {0}",exc.ToString())); } 
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns notifyIcon1, so disposing it here also removes the tray icon.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Manager));
			this.fsw = new System.IO.FileSystemWatcher();
			this.button1 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.button2 = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.button5 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.fsw)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// fsw
			// 
			this.fsw.EnableRaisingEvents = true;
			this.fsw.SynchronizingObject = this;
			this.fsw.Deleted += new System.IO.FileSystemEventHandler(this.deleted);
			this.fsw.Renamed += new System.IO.RenamedEventHandler(this.renamed);
			this.fsw.Changed += new System.IO.FileSystemEventHandler(this.changed);
			this.fsw.Created += new System.IO.FileSystemEventHandler(this.created);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(24, 32);
			this.button1.Name = "button1";
			this.button1.TabIndex = 0;
			this.button1.Text = "Stop";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(24, 72);
			this.button3.Name = "button3";
			this.button3.TabIndex = 2;
			this.button3.Text = "Exit";
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.button1,
																					this.button3});
			this.groupBox1.Location = new System.Drawing.Point(16, 16);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(120, 112);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Server";
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(104, 144);
			this.button2.Name = "button2";
			this.button2.TabIndex = 4;
			this.button2.Text = "Hide";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.button5,
																					this.button4});
			this.groupBox2.Location = new System.Drawing.Point(152, 16);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(120, 112);
			this.groupBox2.TabIndex = 5;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Administrator";
			// 
			// button5
			// 
			this.button5.Location = new System.Drawing.Point(24, 72);
			this.button5.Name = "button5";
			this.button5.TabIndex = 1;
			this.button5.Text = "Cleanup";
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(24, 32);
			this.button4.Name = "button4";
			this.button4.TabIndex = 0;
			this.button4.Text = "Start";
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "FileWatcher AX Service";
			this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(224, 40);
			this.label1.TabIndex = 6;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.label1});
			this.groupBox3.Location = new System.Drawing.Point(24, 184);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(248, 72);
			this.groupBox3.TabIndex = 7;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Status";
			// 
			// Manager
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.button2;
			this.ClientSize = new System.Drawing.Size(288, 270);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.groupBox3,
																		  this.groupBox2,
																		  this.button2,
																		  this.groupBox1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Manager";
			this.Text = "FileWatcher AX Service Manager";
			((System.ComponentModel.ISupportInitialize)(this.fsw)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		// The main entry point for the application.
		[STAThread]
		static void Main() 
		{
			Application.Run(new Manager());
		}

		/// <summary>
		/// This button stops or starts the FileWatcher depending on the current state.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The button's own text holds the running state: "Stop" means the watcher is
				// raising events.
				if(button1.Text == "Stop")
				{
					button1.Text="Start";
					fsw.EnableRaisingEvents=false;
					label1.Text="Stopped at " + System.DateTime.Now.ToShortTimeString() + " " + System.DateTime.Now.ToShortDateString();
				}
				else
				{
					// The button is enabled again on both the success path and the catch path, so
					// a failed start leaves it clickable.
					button1.Enabled=false;
					label1.Text=string.Format("Starting.  Watchpath - " + reg.WatchPath,button1.Text);
					// Re-reading settings before the path is set picks up changes saved since the
					// last load. If the new path is invalid, setting it throws, the text stays
					// Start and watching stays off.
					reg.reload();
					fsw.Path = reg.WatchPath;
					fsw.EnableRaisingEvents=true;
					button1.Text="Stop";
					button1.Enabled=true;
					label1.Text = string.Format("Started at " + System.DateTime.Now.ToShortTimeString() + " " + System.DateTime.Now.ToShortDateString() + 
						"\nIdle - watching " + reg.WatchPath);
				}
			}
			catch (Exception exc)
			{
				button1.Enabled=true;
				logEntry(string.Format("Error: {0}",exc.ToString()));
			}

		}

		/// <summary>
		/// This button terminates the FileWatcher application.
		/// </summary>
		private void button3_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		/// <summary>
		/// This button hides the FileWatcher to the taskbar.
		/// </summary>
		private void button2_Click(object sender, System.EventArgs e)
		{
			// The tray icon is shown before the form hides; double-clicking it reverses both
			// steps.
			notifyIcon1.Visible=true;
			ActiveForm.Hide();
		}

		/// <summary>
		/// This escape shows the FileWatcher from the taskbar.
		/// </summary>
		private void notifyIcon1_DoubleClick(object Sender, EventArgs e)
		{
			Show();
			notifyIcon1.Visible=false;
		}

		/// <summary>
		/// This event executes each time a new file is copied to the watch directory.
		/// </summary>
		protected void created(object sender, System.IO.FileSystemEventArgs e)
		{
			label1.Text=string.Format("File created -  " + e.FullPath);
			// The match is case-sensitive, so a name ending in ".XML" is ignored, and only the
			// status text changes.
			if(e.Name.EndsWith(".xml"))
			{
				// Waits one second so the file's writer can finish before the XML is opened.
				System.Threading.Thread.Sleep(1000);
				using(Receipt receipt = new Receipt(e, reg))
				{
					try
					{
						// parse must come first because export and archive build their file paths
						// from the document id it sets.
						receipt.parse();
						receipt.export();
						receipt.archive();
					}
					catch(Exception exc)
					{
						logEntry(string.Format("Error: {0}\n",exc.ToString()));
					} 
				}
			}
			// This status is set for every created file, including non-XML ones and receipts whose
			// steps logged errors.
			label1.Text=string.Format("Archived " + e.FullPath + "\nIdle - watching " + reg.WatchPath);
		}


		/// <summary>
		/// This event executes each time a file is deleted in the watch directory.
		/// </summary>
		protected void deleted(object sender, System.IO.FileSystemEventArgs e)
		{
		}

		/// <summary>
		/// This event executes each time a file is renamed in the watch directory.
		/// </summary>
		protected void renamed(object sender, System.IO.RenamedEventArgs e)
		{
		}

		/// <summary>
		/// This event executes each time a file is changed in the watch directory.
		/// </summary>
		protected void changed(object sender, System.IO.FileSystemEventArgs e)
		{
		}

		/// <summary>
		/// This event handles error logging.
		/// </summary>
		public static void logEntry(string logEntry)
		{
			// Static so Receipt can log too; every entry is written with the Error type under one
			// fixed source name.
			System.Diagnostics.EventLog log = new System.Diagnostics.EventLog();
			log.Source="FileWatcher AX";
			log.WriteEntry(logEntry, System.Diagnostics.EventLogEntryType.Error);
			log.Dispose();
		}

		/// <summary>
		/// This button opens the FileWatcher Administration window.
		/// </summary>
		private void button4_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The window gets the same settings object this form uses and is shown modelessly.
				Administrator admin = new Administrator(reg);
				admin.Activate();
				admin.Show();
			}
			catch (Exception exc)
			{
				logEntry(string.Format("Error: {0}\n",exc.ToString()));
			}
		}

		/// <summary>
		/// Moves each file in the watch folder into a temp subfolder and straight back. Moving a
		/// file into the watched folder is reported as a new file, so leftover XML files are
		/// processed again once this handler returns.
		/// </summary>
		private void button5_Click(object sender, System.EventArgs e)
		{
			// Assumes WatchPath ends in a backslash, for example C:\Images\ gives C:\Images\temp\.
			System.IO.Directory.CreateDirectory(string.Format(reg.WatchPath + "temp\\" ));
			System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(reg.WatchPath);
			// GetFiles lists only top-level files, so the temp folder is not moved into itself.
			System.IO.FileInfo[] fileList = d.GetFiles();
			foreach(System.IO.FileInfo info in fileList)
			{
				System.IO.File.Move(string.Format(reg.WatchPath + "\\" + info.Name),string.Format(reg.WatchPath + "temp\\" + info.Name));
				System.IO.File.Move(string.Format(reg.WatchPath + "temp\\" + info.Name),string.Format(reg.WatchPath + "\\" + info.Name));
			
				System.Diagnostics.Debug.WriteLine(string.Format(info.Name));
			}
			// Delete fails if the folder is not empty, for example after a move back failed.
			System.IO.Directory.Delete(string.Format(reg.WatchPath + "temp\\" ));
		}
	}
}
