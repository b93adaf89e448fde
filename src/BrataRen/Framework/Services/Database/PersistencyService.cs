/*
 * Keeps every key as a string in one in-memory dictionary that is loaded from a JSON file when the
 * service is built. The typed getters parse that text and the setters store ToString text. The
 * file is rewritten whole by PersistData, by a set with flush, or on Destroy.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// The key-value store behind GGServices.GetDB(), kept as one JSON file under the
    /// persistent data path.
    /// </summary>
    public class PersistencyService : AbstractService, IPersistencyService
    {
        private readonly string filePath;
        private readonly Dictionary<string, string> values;

        public PersistencyService() : base(null)
        {
            filePath = Path.Combine(Application.persistentDataPath, "db.json");
            // Without a file the store starts empty; an existing file is read only here, so later
            // changes to the file are not seen.
            values = File.Exists(filePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(filePath))
                : new Dictionary<string, string>();
        }

        public bool HasKey(string i_key)
        {
            return values.ContainsKey(i_key);
        }

        public bool GetBool(string i_key, bool i_default = false)
        {
            bool value;
            // Stored text that does not parse gives the default; SetBool writes "True" or "False",
            // which bool.TryParse reads back.
            return values.ContainsKey(i_key) && bool.TryParse(values[i_key], out value) ? value : i_default;
        }

        public int GetInt(string i_key, int i_default = 0)
        {
            int value;
            // A value written by SetLong beyond int range, such as "5000000000", fails
            // int.TryParse and gives the default.
            return values.ContainsKey(i_key) && int.TryParse(values[i_key], out value) ? value : i_default;
        }

        public long GetLong(string i_key, long i_default = 0L)
        {
            long value;
            return values.ContainsKey(i_key) && long.TryParse(values[i_key], out value) ? value : i_default;
        }

        public string GetString(string i_key, string i_default = null)
        {
            string value;
            return values.TryGetValue(i_key, out value) ? value : i_default;
        }

        public void SetBool(string i_key, bool i_value, bool i_flush = false)
        {
            set(i_key, i_value.ToString(), i_flush);
        }

        public void SetInt(string i_key, int i_value, bool i_flush = false)
        {
            set(i_key, i_value.ToString(), i_flush);
        }

        public void SetLong(string i_key, long i_value, bool i_flush = false)
        {
            set(i_key, i_value.ToString(), i_flush);
        }

        public void SetString(string i_key, string i_value, bool i_flush = false)
        {
            set(i_key, i_value, i_flush);
        }

        public void Remove(string i_key)
        {
            // Removal changes only memory; the file keeps the key until the next PersistData,
            // flushed set or Destroy.
            values.Remove(i_key);
        }

        public void PersistData()
        {
            File.WriteAllText(filePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public override void Destroy()
        {
            // Writing here keeps the sets that were made without flush.
            PersistData();
        }

        private void set(string i_key, string i_value, bool i_flush)
        {
            values[i_key] = i_value;
            if (i_flush)
            {
                PersistData();
            }
        }
    }
}
