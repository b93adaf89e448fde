using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// A sync file, or an object inside one: named values (numbers, bools, strings, lists and nested
	/// objects) that read and write as one JSON object. A number key names the entry of its decimal
	/// text. Values keep their type: an int is not read as a float.
	/// </summary>
	public class GGSyncObject
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public GGSyncObject()
		{
		}

		public GGSyncObject(string json)
		{
			ReadFromJson(json);
		}

		public GGSyncObject(GGSyncObject other)
		{
			Copy(other);
		}

		/// <summary>
		/// Makes this a deep copy of other.
		/// </summary>
		public void Copy(GGSyncObject other)
		{
			values.Clear();
			foreach (KeyValuePair<string, object> entry in other.values)
			{
				values[entry.Key] = clone(entry.Value);
			}
		}

		public bool IsEmpty()
		{
			return values.Count == 0;
		}

		public void SetValue(string key, object value)
		{
			values[key] = value;
		}

		public void SetValue(int key, object value)
		{
			SetValue(key.ToString(), value);
		}

		/// <summary>
		/// Null when the key is missing.
		/// </summary>
		public object GetValue(string key)
		{
			object value;
			values.TryGetValue(key, out value);
			return value;
		}

		/// <summary>
		/// 0 when the key is missing.
		/// </summary>
		public int GetInt(string key)
		{
			object value = GetValue(key);
			return value == null ? 0 : (int)value;
		}

		public int GetInt(int key)
		{
			return GetInt(key.ToString());
		}

		/// <summary>
		/// A number read from JSON with a fraction counts as a float; an int does not.
		/// </summary>
		public float GetFloat(int key)
		{
			object value = GetValue(key.ToString());
			return value is double ? (float)(double)value : value == null ? 0f : (float)value;
		}

		public bool GetBool(int key)
		{
			object value = GetValue(key.ToString());
			return value != null && (bool)value;
		}

		/// <summary>
		/// The nested object as a T: itself when it is one, else a copy.
		/// </summary>
		public T GetSyncObject<T>(int key) where T : GGSyncObject, new()
		{
			GGSyncObject value = GetValue(key.ToString()) as GGSyncObject;
			if (value == null || value is T)
			{
				return (T)value;
			}
			T copy = new T();
			copy.Copy(value);
			return copy;
		}

		/// <summary>
		/// Merges the patch in: nested objects merge key by key, any other value replaces the one
		/// held.
		/// </summary>
		public void ApplyPatch(GGSyncObject patch)
		{
			foreach (KeyValuePair<string, object> entry in patch.values)
			{
				GGSyncObject held = GetValue(entry.Key) as GGSyncObject;
				if (held != null && entry.Value is GGSyncObject)
				{
					held.ApplyPatch((GGSyncObject)entry.Value);
				}
				else
				{
					values[entry.Key] = clone(entry.Value);
				}
			}
		}

		public string WriteToJson()
		{
			var text = new StringWriter();
			using (var writer = new JsonTextWriter(text))
			{
				write(writer, this);
			}
			return text.ToString();
		}

		/// <summary>
		/// Replaces the values with those of the JSON object.
		/// </summary>
		public void ReadFromJson(string json)
		{
			JObject root;
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
			{
				root = JObject.Load(reader);
			}
			values.Clear();
			foreach (JProperty property in root.Properties())
			{
				values[property.Name] = read(property.Value);
			}
		}

		private static object read(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var obj = new GGSyncObject();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						obj.values[property.Name] = read(property.Value);
					}
					return obj;
				case JTokenType.Array:
					return token.Select(read).ToList();
				case JTokenType.Integer:
					long number = (long)token;
					return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
				case JTokenType.Float:
					return (double)token;
				default:
					return ((JValue)token).Value;
			}
		}

		private static void write(JsonWriter writer, object value)
		{
			if (value is GGSyncObject)
			{
				writer.WriteStartObject();
				foreach (KeyValuePair<string, object> entry in ((GGSyncObject)value).values)
				{
					writer.WritePropertyName(entry.Key);
					write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IList)
			{
				writer.WriteStartArray();
				foreach (object item in (IList)value)
				{
					write(writer, item);
				}
				writer.WriteEndArray();
			}
			else
			{
				writer.WriteValue(value);
			}
		}

		private static object clone(object value)
		{
			if (value is GGSyncObject)
			{
				return new GGSyncObject((GGSyncObject)value);
			}
			return value is IList ? ((IList)value).Cast<object>().Select(clone).ToList() : value;
		}
	}

	/// <summary>
	/// Save data that is kept as a sync object.
	/// </summary>
	public interface ISyncObject
	{
		GGSyncObject Export();
		void Import(GGSyncObject syncData);
	}

	/// <summary>
	/// Save data that is kept in the binary save format.
	/// </summary>
	public interface IBinarySerialization
	{
		void Write(GGBinaryWriter w);
		void Read(GGBinaryReader r);
	}
}
