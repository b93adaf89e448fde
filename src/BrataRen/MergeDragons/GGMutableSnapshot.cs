/*
 * Holds a set of named files as GGSyncObjects. The set changes only through GGSyncAction.Execute,
 * which runs directly against the private dictionary, or through Clear.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class GGMutableSnapshot
	{
		static uint s_count = 1;
		
		private readonly Dictionary<string, GGSyncObject> _fileData = new Dictionary<string, GGSyncObject>();

		public Dictionary<string, GGSyncObject>.KeyCollection fileNames { get { return _fileData.Keys; } }

		public bool ConsumeAction(GGSyncAction syncAction)
		{
			return syncAction.Execute(_fileData);
		}
		
		public bool HasFile(string filename)
		{
			return _fileData.ContainsKey(filename);
		}
		
		/// <summary>
		/// A missing file yields a fresh empty object that is not stored, so edits to it leave the
		/// snapshot unchanged.
		/// </summary>
		public GGSyncObject GetFile(string filename)
		{
			GGSyncObject toReturn;
			if (_fileData.TryGetValue(filename, out toReturn))
			{
				return toReturn;
			}
			
			return new GGSyncObject();
		}
		
		public bool IsEmpty()
		{
			return _fileData.Count == 0;
		}

		public void Print()
		{
			// Nests each file under its name so the whole snapshot logs as one JSON document.
			GGSyncObject allFiles = new GGSyncObject();
			foreach (var file in _fileData)
			{
				allFiles.SetValue(file.Key, file.Value);
			}
			Debug.Log(allFiles.WriteToJson());
		}
		
		public void Clear()
		{
			_fileData.Clear();
		}
	}
}
