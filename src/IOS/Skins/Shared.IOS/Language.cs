/*
 * Reads Language.ini from the app bundle as trimmed UTF-8 lines and serves localized strings from
 * INI-style sections named after languages. The static constructor loads the lines once and takes
 * CurrentLanguage from a leading "CurrentLanguage=" line, falling back to English. StringByID and
 * GetAllLanguage scan the cached lines on every call, and UpdateLanguage reloads them.
 */
using System;
using Foundation;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace Shared
{
	/// <summary>
	/// VideoPanel Language.ini的读写以及语言相关的操作
	/// </summary>
	public static class Language
	{
		static List<string> currentStringList;
		public static string CurrentLanguage;

		static Language ()
		{
			CurrentLanguage = "English";
			UpdateLanguage ();
			// Only the first line is checked for the CurrentLanguage entry.
			if (0 < currentStringList.Count && currentStringList [0].StartsWith ("CurrentLanguage=")) {
				CurrentLanguage = currentStringList [0].Substring ("CurrentLanguage=".Length);
			}
		}

		/// <summary>
		/// Never throws. A missing resource gives an empty list, and a read error gives the lines
		/// read so far; the reader is closed in finally either way.
		/// </summary>
		static List<string> readStringList (string fileName, Encoding encoding)
		{
			var readList = new List<string> ();
			StreamReader sr = null;
	
			try {
				var strPath = NSBundle.MainBundle.PathForResource (fileName, null);
				if (strPath == null) {
					return readList;
				}
				sr = new StreamReader (strPath, encoding);
				string l;
				while ((l = sr.ReadLine ()) != null) {
					readList.Add (l.Trim ());
				}
				return readList;
			} catch {
				return readList;
			} finally {
				// always close the reader
				try {
					if (sr != null) {
						sr.Close ();
					}
				} catch {
				}
			}
		}

		public static void UpdateLanguage ()
		{
			currentStringList = readStringList ("Language.ini", Encoding.UTF8);
		}

		/// <summary>
		/// 获取当前语言的short语言ID
		/// </summary>
		/// <param name="id">Identifier.</param>
		public static string StringByID (int id)
		{
			var isFindLanguage = false;
			// Skips lines until the "[CurrentLanguage]" header, then searches up to the next
			// header for "id=". Example: for id 12, "12=Save" returns "Save", while "120=X" does
			// not match. If nothing is found, the result is string.Empty.
			for (int i = 0; i < currentStringList.Count; i++) {
				var l = currentStringList [i];
				if (isFindLanguage == true) {
					if (l.StartsWith ("[") && l.EndsWith ("]")) {
						break;
					}
					if (l.Contains ("=") && l.StartsWith (id + "=")) {
						return l.Substring (("" + id).Length + 1);
					}
				} else {
					if (l == "[" + CurrentLanguage + "]") {
						isFindLanguage = true;
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// 获取所有的语言名字
		/// </summary>
		/// <returns>The all language.</returns>
		public static string[] GetAllLanguage ()
		{
			var readList = new List<string> ();
			// Returns every bracketed header in file order, with the brackets stripped, so
			// "[English]" becomes "English".
			for (var i = 0; i < currentStringList.Count; i++) {
				var l = currentStringList [i].Trim ();
				if (l.StartsWith ("[") && l.EndsWith ("]")) {
					readList.Add (l.Substring (1, l.Length - 2));
				}
			}
			return readList.ToArray ();
		}
	}
}
