using System;
using System.Collections;
using System.Reflection;
using System.IO;

namespace WCF.OS
{
	public class Storage
	{
		public static string StartupPath
		{
			get
			{
				// CodeBase is a file URI: its folder keeps a "file:\" prefix on Windows and a "file:"
				// one under Mono, which is stripped so callers get a plain directory path.
				string path = Path.GetDirectoryName(AppFileName);
				path = path.Replace(@"file:\", "").Replace("file:", "");
				return path;
			}
		}


		public static string StartupPathWithSeparator
		{
			get
			{
				return StartupPath + Path.DirectorySeparatorChar;
			}
		}

		public static string AppFileName
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().CodeBase;
			}
		}
		/// <summary>
		/// Returns the root folders that are memory cards, each with a leading backslash, in
		/// enumeration order; empty when no card is present.
		/// </summary>
		public static string[] GetCardNames()
		{
			ArrayList cardNames = new ArrayList();
			DirectoryInfo di = new DirectoryInfo(@"\");
			foreach (DirectoryInfo directory in di.GetDirectories())
			{
				// Windows CE shows mounted storage cards as root directories flagged Temporary, so
				// both flags must be set.
				if ((directory.Attributes & (FileAttributes.Temporary | FileAttributes.Directory)) == (FileAttributes.Temporary | FileAttributes.Directory))
				{
					cardNames.Add(@"\" + directory.Name);
				}
									
			}
			return (string[])cardNames.ToArray(typeof(string));

		}
	}
}
