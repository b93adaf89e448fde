/*
 * Defines one serializable command type per sync command, each fixing its SyncCommandType through
 * ActionID. The four file commands carry their entries as a GGKeyValuePair array under the JSON
 * key "data", while the sequence command nests further commands by name under "items".
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
	public class ClearFileServerAction : ISyncCommand
	{
		public SyncCommandType ActionID
		{
			get { return SyncCommandType.clear_file; }
		}

		[JsonProperty(PropertyName = "data")]
		public GGKeyValuePair[] Data { get; set; }
	}
	
	public class SaveServerAction : ISyncCommand
	{
		public SyncCommandType ActionID
		{
			get { return SyncCommandType.save; }
		}

		[JsonProperty(PropertyName = "data")]
		public GGKeyValuePair[] Data { get; set; }
	}
	
	public class PatchServerAction : ISyncCommand
	{
		public SyncCommandType ActionID
		{
			get { return SyncCommandType.patch; }
		}

		[JsonProperty(PropertyName = "data")]
		public GGKeyValuePair[] Data { get; set; }
	}
	
	public class UnsafePatchServerAction : ISyncCommand
	{
		public SyncCommandType ActionID
		{
			get { return SyncCommandType.unsafe_patch; }
		}

		[JsonProperty(PropertyName = "data")]
		public GGKeyValuePair[] Data { get; set; }
	}
	
	public class SequenceServerAction : ISyncCommand
	{
		public SyncCommandType ActionID
		{
			get { return SyncCommandType.sequence; }
		}

		[JsonProperty(PropertyName = "items")]
		public System.Collections.Generic.Dictionary<string, ISyncCommand> Items { get; set; }
	}
}
