using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The sync manager the game runs: it sends each packed command to the save server over HTTP and
	/// loads the game state from it. A command waits for the server's answer, so a synchronous flush
	/// sees its result at once. When the server can't be reached the answer never comes and the
	/// manager's timeouts take over; while disconnected, commands fail at once with TIMEOUT.
	/// </summary>
	public class GGHttpSyncManager : GGSyncManager
	{
		private const float RECONNECT_INTERVAL = 1f;

		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

		private readonly string url;
		private readonly MonoBehaviour host;
		private bool connected;

		/// <summary>
		/// url is the save server's address; host runs the reconnect attempts.
		/// </summary>
		public GGHttpSyncManager(string url, MonoBehaviour host)
		{
			this.url = url;
			this.host = host;
		}

		protected override void DoStart()
		{
			LoadGameState(null);
		}

		/// <summary>
		/// Tries the server again every second until it answers.
		/// </summary>
		protected override void DoReconnect()
		{
			host.StartCoroutine(reconnect());
		}

		private IEnumerator reconnect()
		{
			while (post("/load", new JObject()) == null)
			{
				yield return new WaitForSeconds(RECONNECT_INTERVAL);
			}
			connected = true;
			_isConnected = true;
			OnReconnectEvent?.Invoke();
		}

		protected override void ExecuteSyncCommand(ISyncCommand serverAction, Action<ResponseStatus, ErrorStatus> callback)
		{
			if (!connected)
			{
				callback(new ResponseStatus { returnCode = ReturnCode.TIMEOUT }, new ErrorStatus { code = "TIMEOUT", message = "Not connected to the save server" });
				return;
			}
			JObject answer = post("/sync", new JObject { ["command"] = JObject.Parse(JsonConvert.SerializeObject(serverAction, new StringEnumConverter())) });
			if (answer == null)
			{
				connected = false;
				return;
			}
			if ((string)answer["status"] == "ok")
			{
				callback(new ResponseStatus { returnCode = ReturnCode.Success, response = answer.ToString(Formatting.None) }, new ErrorStatus());
			}
			else
			{
				callback(new ResponseStatus { returnCode = ReturnCode.ERROR, response = answer.ToString(Formatting.None) }, new ErrorStatus { code = (string)answer["code"], message = (string)answer["message"] });
			}
		}

		/// <summary>
		/// Replaces the game state with the files the server holds; false when it can't be reached.
		/// </summary>
		public override void LoadGameState(Action<bool> callback)
		{
			JObject answer = post("/load", new JObject());
			connected = answer != null;
			if (!connected)
			{
				callback?.Invoke(false);
				return;
			}
			ClearAllData();
			JObject files = (JObject)answer["files"];
			var action = new GGSyncAction(SyncType.Offline);
			foreach (JProperty file in files.Properties())
			{
				action.Add(new SyncAction_ReplaceFile(file.Name, new GGSyncObject((string)file.Value)));
			}
			callback?.Invoke(files.Count == 0 || ApplyActionToGameState(action));
		}

		public override void QueryAllData()
		{
			LoadGameState(null);
		}

		/// <summary>
		/// Posts to the save server for this user and waits for the answer; null when none comes.
		/// </summary>
		private JObject post(string path, JObject body)
		{
			body["userId"] = GGServices.GetUserService().GetUserID();
			try
			{
				var request = new HttpRequestMessage(HttpMethod.Post, url + path) { Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json") };
				using (HttpResponseMessage response = client.Send(request))
				using (var reader = new StreamReader(response.Content.ReadAsStream()))
				{
					return JObject.Parse(reader.ReadToEnd());
				}
			}
			catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is IOException)
			{
				Debug.LogWarning("[GGSyncManager] The save server can't be reached: " + e.Message);
				return null;
			}
		}
	}
}
