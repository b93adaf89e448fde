namespace BrataRen.MergeDragons
{
	/// <summary>
	/// How an action reaches the server: not at all, queued for the next update, or flushed at once.
	/// </summary>
	public enum SyncType
	{
		Offline,
		Asynchronous,
		Synchronous
	}

	/// <summary>
	/// The commands the save server runs on a player's files.
	/// </summary>
	public enum SyncCommandType
	{
		Undefined,
		save,
		patch,
		unsafe_patch,
		clear_file,
		sequence
	}

	/// <summary>
	/// One command sent to the save server.
	/// </summary>
	public interface ISyncCommand
	{
		SyncCommandType ActionID { get; }
	}

	/// <summary>
	/// A file id and the file's data as JSON.
	/// </summary>
	public class GGKeyValuePair
	{
		public string key;
		public string value;
	}
}
