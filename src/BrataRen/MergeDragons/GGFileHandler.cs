/*
 * Wraps System.IO file and folder calls so that failures in write, read, delete, move and copy are
 * logged through Unity's Debug.LogException and turned into a false or null result instead of an
 * exception. The existence checks, folder creation and file listing call straight through, so
 * their exceptions still reach the caller.
 */
using System.IO;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// A simple class that wraps basic file operations.
	/// </summary>
	public static class GGFileHandler
	{
		public static bool Write(string path, byte[] data)
		{
			try
			{
				File.WriteAllBytes(path, data);
				return true;
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}

		/// <summary>
		/// Returns null when the read fails, so callers must check for null before using the bytes.
		/// </summary>
		public static byte[] Read(string path)
		{
			try
			{
				return File.ReadAllBytes(path);
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		public static bool Delete(string path)
		{
			try
			{
				File.Delete(path);
				return true;
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}

		public static bool DeleteFolder(string folder, bool recursive)
		{
			try
			{
				Directory.Delete(folder, recursive);
				return true;
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}
		
		/// <summary>
		/// File.Move does not overwrite, so an existing file at toPath makes this log and return
		/// false.
		/// </summary>
		public static bool Move(string fromPath, string toPath)
		{
			try
			{
				File.Move(fromPath, toPath);
				return true;
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}
		
		public static bool Copy(string fromPath, string toPath)
		{
			try
			{
				File.Copy(fromPath, toPath, true);
				return true;
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}

		public static bool Exists(string path)
		{
			return File.Exists(path);
		}

		public static bool ExistsFolder(string folder)
		{
			return Directory.Exists(folder);
		}
		
		public static void CreateFolder(string folder)
		{
			Directory.CreateDirectory(folder);
		}
		
		public static string[] GetAllFiles(string folder)
		{
			return Directory.GetFiles(folder);
		}
	}
}
