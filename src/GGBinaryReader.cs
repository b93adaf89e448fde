/////////////////////////////////////////////////////////////////////////////
// Module   : GGBinaryReader.cs
//
// Summary:
//		This class is a wrapper for BinaryReader so the code looks a little
//		simpler.
//
//		Added functionality for reading lists and vectors.

using System;
using UnityEngine;

using System.IO;
using System.Collections.Generic;

public class GGBinaryReader : IDisposable
{
	BinaryReader reader = null;

	public GGBinaryReader (string path)
	{
		// FileMode.Open requires the file to already exist. The stream is owned by this reader and
		// released in Dispose.
		reader = new BinaryReader (File.Open (path, FileMode.Open));
	}

	public GGBinaryReader (byte[] data)
	{
		reader = new BinaryReader (new MemoryStream(data));
	}

	/// <summary>
	/// Compares T against each supported type in turn and calls the matching BinaryReader method.
	/// The value is boxed to object so it can be cast back to T, and any other T throws
	/// NotImplementedException.
	/// </summary>
	public T Read<T>()
	{
		Type type = typeof (T);

		if (type == typeof (int))
			return (T)(object)reader.ReadInt32 ();
		else if (type == typeof (long))
			return (T)(object)reader.ReadInt64 ();
		else if (type == typeof (ulong))
			return (T)(object)reader.ReadUInt64 ();
		else if (type == typeof (float))
			return (T)(object)reader.ReadSingle ();
		else if (type == typeof (string))
			return (T)(object)reader.ReadString ();
		else if (type == typeof (bool))
			return (T)(object)reader.ReadBoolean ();
		else if (type == typeof (Vector3))
		{
			// Components are read in x, y, z order, which is the order
			// GGBinaryWriter.Write(Vector3) writes them.
			float x = reader.ReadSingle ();
			float y = reader.ReadSingle ();
			float z = reader.ReadSingle ();

			return (T)(object)new Vector3 (x, y, z);
		}
		else
			throw new NotImplementedException ("Cannot read type " + type + ". It's not yet implemented.");
	}

	public List<T> ReadList<T>()
	{
		List<T> list = new List<T>();

		// This byte is the marker that GGBinaryWriter.Write(List<string>) writes ahead of the
		// count. Reading it here makes the next four bytes line up as the element count.
		byte listType = reader.ReadByte ();

		int cnt = reader.ReadInt32 ();
		for (int i = 0; i < cnt; i++)
			list.Add (Read<T>());

		return list;
	}

	public void Dispose ()
	{
		reader.Close ();
		reader = null;
	}
}
