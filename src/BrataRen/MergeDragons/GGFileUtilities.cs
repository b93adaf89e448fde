/*
 * Path-string helpers for naming, extending and testing file paths.
 */
using System.IO;
using System;

namespace BrataRen.MergeDragons
{
	public static class GGFileUtilities
	{
		public static string GetFilename(string fullpath)
		{
			return Path.GetFileNameWithoutExtension(fullpath);
		}

		public static string AddExtension(string path, string extension)
		{
			return path + "." + extension;
		}
		
		/// <summary>
		/// Only the path's extension is lowercased, so extension must be passed lowercase and
		/// without the dot: "save.JSON" with "json" matches, but with "JSON" it does not.
		/// </summary>
		public static bool HasExtension(string fullPath, string extension)
		{
			return Path.GetExtension(fullPath).ToLower().Equals("." + extension);
		}

		public static bool HasSuffix(string fullPath, string suffix)
		{
			return Path.GetFileNameWithoutExtension(fullPath).EndsWith(suffix, StringComparison.Ordinal);
		}
	}
}
