using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons.DebugTools
{
    public struct GameData
    {
        /// <summary>
        /// We want to maintain the serialized file structure by renaming the properties accordingly
        /// </summary>
        [JsonProperty("save_data")]
        public string save;

        [JsonProperty("save_metadata")]
        public string metadata;

        /// <summary>
        /// Extracts the metadata.
        /// We don't want to deserialize the save itself, as it is too heavy.
        /// </summary>
        public GameMetadata GetMetadata()
        {
            if (string.IsNullOrEmpty(metadata))
            {
                // Missing metadata yields a default struct rather than null, so callers must check
                // its fields rather than the reference.
                return default;
            }

            try
            {
                var result = JsonConvert.DeserializeObject<GameMetadata>(metadata);

                return result;
            }
            catch
            {
                return default;
            }
        }
    }

}
