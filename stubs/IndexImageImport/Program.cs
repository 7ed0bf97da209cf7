// Stand-in for the document system's import tool, IndexImageImport.exe, which is not part of
// this program. It checks no sign-in: /U, /W, /A and /S are taken as given. It reads the index
// file named by /F; a line whose five fields are all filled and whose PDF exists counts as
// imported and is listed in the .log file, every other line goes to the .rej file, both beside
// the index file.
using System;
using System.IO;

namespace IndexImageImport
{
	public class Program
	{
		public static void Main(string[] args)
		{
			string index = args[Array.IndexOf(args, "/F") + 1];
			using(StreamWriter log = File.CreateText(Path.ChangeExtension(index, ".log")))
			using(StreamWriter rej = File.CreateText(Path.ChangeExtension(index, ".rej")))
			{
				foreach(string line in File.ReadAllLines(index))
				{
					string[] parts = line.Split('@');
					string[] fields = parts[0].Split(',');
					bool ok = parts.Length == 2 && fields.Length == 5 && Array.IndexOf(fields, "") < 0 && File.Exists(parts[1]);
					(ok ? log : rej).WriteLine(line);
				}
			}
		}
	}
}
