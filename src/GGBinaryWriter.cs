/////////////////////////////////////////////////////////////////////////////
// Module   : GGBinaryWriter.cs
//
// Summary:
//		Wrapper for the C# BinaryWriter.
//
//		Allows you to save data in a slightly more convenient way.

using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Useful and efficient way to save your save files in binary format.
/// </summary>
public class GGBinaryWriter : IDisposable
{
	public BinaryWriter writer;

	public GGBinaryWriter (string path)
	{
		// FileMode.Create truncates any existing file at the path.
		writer = new BinaryWriter (File.Open (path, FileMode.Create));
	}

	public GGBinaryWriter (BinaryWriter writer)
	{
		this.writer = writer;
	}

	/// <summary>
	/// Closing the writer also closes the stream beneath it, including one passed in by a caller.
	/// </summary>
	public void Dispose ()
	{
		writer.Close ();
		writer = null;
	}

	public void Write(List<string> data)
	{
		// Writes one type byte and then an Int32 count, matching what GGBinaryReader.ReadList
		// expects. For example, two strings give 0, then 2, then the two strings.
		Write ((sbyte)0);

		Write ( data.Count );
		foreach (var str in data)
		{
			Write ( str );
		}
	}

	/// <summary>
	/// Writes x, y, z in the same order that GGBinaryReader.Read&lt;Vector3&gt; reads them.
	/// </summary>
	public void Write(Vector3 data)
	{
		Write (data.x);
		Write (data.y);
		Write (data.z);
	}
	
	public void Write(sbyte data)
	{
		writer.Write (data);
	}

	public void Write(string data)
	{
		writer.Write( data );
	}

	public void Write( float data )
	{
		writer.Write( data );
	}

	public void Write( long data )
	{
		writer.Write( data );
	}

	public void Write( ulong data )
	{
		writer.Write ( data );
	}

	public void Write( int data )
	{
		writer.Write( data );
	}

	public void Write( bool data )
	{
		writer.Write( data );
	}

	/// <summary>
	/// Only flushes the writer. The sequential argument is not used.
	/// </summary>
	public void Save(bool sequential)
	{
		writer.Flush();
	}
}
