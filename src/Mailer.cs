using System.Net.Mail;

namespace FileWatcher
{
	/// <summary>
	/// This is the class that emails the administrator when the import tool rejects a receipt.
	/// </summary>
	public class Mailer
	{
		private string docId;
		private FileWatcher.Registry reg;

		public Mailer(string d, FileWatcher.Registry r)
		{
			docId = d;
			reg = r;
		}

		/// <summary>
		/// This method mails the receipt's reject file through MailServer; errors are left to the
		/// caller, which logs them.
		/// </summary>
		public void Send()
		{
			string body = System.IO.File.ReadAllText(string.Format(reg.WatchPath + docId + ".rej"));
			using(SmtpClient client = new SmtpClient(reg.MailServer))
			{
				client.Send(reg.MailFrom, reg.MailTo, string.Format("FileWatcher AX import rejected receipt " + docId), body);
			}
		}
	}
}
