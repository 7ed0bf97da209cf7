using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace FileWatcher
{
	/// <summary>
	/// This is the secondary class that is loaded each time a file is created in the watch directory.
	/// </summary>
	public class Receipt : IDisposable
	{
		/// <summary>
		/// Each field stays null when its element is missing from the XML, and export writes null
		/// fields as empty text.
		/// </summary>
		private string xmlTeller;
		private string xmlAccount;
		private string xmlDate;
		private string xmlDoc;
		private string xmlDocType;
		private string xmlSeq;
		private string xmlFileName;
		private string xmlFullName;
		private FileWatcher.Registry reg;

		public Receipt(System.IO.FileSystemEventArgs e, FileWatcher.Registry r)
		{
			xmlFileName = e.Name;
			xmlFullName = e.FullPath;
			reg = r;		
		}

        /// <summary>
        /// Dispose only suppresses finalization; the class holds no resources, so the using block
        /// in Manager has nothing to release.
        /// </summary>
        ~Receipt()
        {
            Dispose();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

		/// <summary>
		/// This method parses the newly created XML file.
		/// </summary>
		public void parse()
		{
			XmlTextReader reader = new XmlTextReader(xmlFullName);
			reader.WhitespaceHandling = WhitespaceHandling.None;
			reader.XmlResolver = null;
			try
			{
				// Read pulls the text node after each start tag, so an element only gets a value
				// when text follows it directly; an empty <ELEMENT/> is skipped and its field
				// stays null.
				reader.MoveToContent();
				while(reader.Read())
				{
					if(reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
					{
						switch(reader.Name)
						{
							case "DOCID":
								reader.Read();
								xmlDoc = reader.Value;
								break;
							case "TELLER":
								reader.Read();
								xmlTeller = reader.Value;
								break;
							case "ACCOUNT":
								reader.Read();
								xmlAccount = reader.Value;
								break;
							case "CUDATE":
								reader.Read();
								xmlDate = reader.Value;
								break;
							case "DocumentType":
								reader.Read();
								xmlDocType = reader.Value;
								break;
							case "SEQUENCE":
								reader.Read();
								xmlSeq = reader.Value;
								break;
							default:
								break;
						}
					}
				}
				// DOCID is used to build file paths in the watch and archive folders, so a missing
				// value, or one that holds a directory part or is made only of dots, is rejected.
				if(xmlDoc == null || xmlDoc != Path.GetFileName(xmlDoc) || xmlDoc.Trim('.').Length == 0)
				{
					throw new XmlException(string.Format("DOCID is not a valid file name: {0}", xmlDoc));
				}
			}
			catch(Exception e)
			{
				// On any parse failure the document id falls back to the XML file name without its
				// extension, for example C:\Images\R100.xml gives R100.
				xmlDoc = Path.GetFileNameWithoutExtension(xmlFullName);
				Manager.logEntry(string.Format("Error: {0}\n\nReceipt ID: {1}",e.ToString(),xmlDoc));
			} 
			finally
			{
				reader.Close();
			}
		}


		/// <summary>
		/// This method exports the appropriate document to DocuXplore ImportExport.
		/// </summary>
		public void export()
		{
			try 
			{
				// Export Document to ImportExport Directory
				if(string.Compare("***",xmlTeller)!=0)
				{
					System.IO.StreamWriter sw = System.IO.File.CreateText(string.Format(reg.WatchPath + xmlDoc + ".txt"));
					// Writes one line of the form teller,account,date,type,seq@pdfpath to the
					// index file that the import tool reads.
					sw.WriteLine("{0},{1},{2},{3},{4}@{5}",xmlTeller,xmlAccount,xmlDate,xmlDocType,xmlSeq,string.Format(reg.WatchPath + xmlDoc + ".pdf"));
					sw.Close(); 
					// Waits up to 30 seconds for the matching PDF; if it does not appear the import
					// is not run, the error is logged and the XML stays in the watch folder.
					int wait = 0;
					while(!System.IO.File.Exists(string.Format(reg.WatchPath + xmlDoc + ".pdf")))
					{
						if(wait++ == 120) throw new FileNotFoundException("No PDF for the receipt after 30 seconds", string.Format(reg.WatchPath + xmlDoc + ".pdf"));
						System.Threading.Thread.Sleep(250);
					}
					Process p = new Process();

					p.StartInfo.FileName = string.Format(reg.ExePath + @"IndexImageImport.exe");			
					p.StartInfo.Arguments = string.Format("/U " + quote(reg.Username) 
						+ " /W " + quote(reg.Password)
						+ " /A " + quote(reg.AppName) 
						+ " /S " + quote(reg.SpecName) 
						+ " /F " + quote(reg.WatchPath + xmlDoc + ".txt"));

					p.Start();
					// Polls until the import tool exits so the .log or .rej file it writes is in
					// place before archive looks for it.
					while(!p.HasExited)
					{
						System.Threading.Thread.Sleep(250);
					}
					p.Close();
					System.Threading.Thread.Sleep(250);
				}
			}
				
			catch(Exception e) 
			{
				Manager.logEntry(string.Format("Error: {0}\n\nReceipt ID: {1}",e.ToString(), xmlDoc));
			}
		}

		/// <summary>
		/// This method wraps a command line value in quotes.
		/// </summary>
		private static string quote(string val)
		{
			// Wraps every argument in double quotes and escapes embedded quotes with a backslash,
			// so values with spaces stay one argument; null becomes "".
			return "\"" + (val == null ? "" : val.Replace("\"", "\\\"")) + "\"";
		}


		/// <summary>
		/// This method archives any documents moved or altered during execution.
		/// </summary>
		public void archive()
		{
			// Suffix number for the archive folder: the first free one of DOCID.0, DOCID.1 and so
			// on, so a repeated DOCID never overwrites an earlier archive.
			int i =0;

			// Email administrator concerning import.rej file generated by DocuXplore
			try
			{
				if(System.IO.File.Exists(string.Format(reg.WatchPath + xmlDoc + ".rej")))
				{
					System.IO.FileInfo fi = new System.IO.FileInfo(string.Format(reg.WatchPath + xmlDoc + ".rej"));
					// Mails only for a non-empty reject file and only when MailEnabled is exactly
					// "1".
					if(fi.Length > 0 && reg.MailEnabled == "1") {
						Mailer eMail = new Mailer(xmlDoc, reg);
						eMail.Send();
					}
				}
			}
			catch(Exception e)
			{
				Manager.logEntry(string.Format("Unable to send mail alert\n\nError: {0}\n\nReceipt ID: {1}", e.ToString(), xmlDoc));
			}

			// Archive Files
			try
			{
				// Move DocID to A[x] Directory in Archive Directory
				while(System.IO.Directory.Exists(string.Format(reg.ArchivePath + xmlDoc + "." + i + "\\"))) i++;
				System.IO.Directory.CreateDirectory(string.Format(reg.ArchivePath + xmlDoc + "." + i + "\\"));
				if(System.IO.File.Exists(string.Format(reg.WatchPath + xmlDoc + ".txt")))
				{
					System.IO.File.Move(string.Format(reg.WatchPath + xmlDoc + ".txt"),string.Format(reg.ArchivePath + xmlDoc + "." + i + "\\" + xmlDoc + ".txt"));
				}
				if(System.IO.File.Exists(string.Format(reg.WatchPath + xmlDoc + ".log")))
				{
					System.IO.File.Move(string.Format(reg.WatchPath + xmlDoc + ".log"),string.Format(reg.ArchivePath + xmlDoc + "." + i + "\\" + xmlDoc + ".log"));
				}
				if(System.IO.File.Exists(string.Format(reg.WatchPath + xmlDoc + ".rej")))
				{
					System.IO.File.Move(string.Format(reg.WatchPath + xmlDoc + ".rej"),string.Format(reg.ArchivePath + xmlDoc + "." + i + "\\" + xmlDoc + ".rej"));
				}
				// The PDF and XML are moved without an existence check; if the PDF is missing this
				// throws and the XML stays in the watch folder.
				System.IO.File.Move(string.Format(reg.WatchPath + xmlDoc + ".pdf"),string.Format(reg.ArchivePath + xmlDoc + "." + i + "\\" + xmlDoc + ".pdf"));
				System.IO.File.Move(xmlFullName,string.Format(reg.ArchivePath + xmlDoc + "." + i + "\\" + xmlFileName));
			}
			catch(Exception e)
			{
				Manager.logEntry(string.Format("Unable to move file during archive.\n\nError: {0}\n\nReceipt ID: {1}", e.ToString(), xmlDoc));
			}
		}	
	}
}
