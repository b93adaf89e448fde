/*
 * Carries a cloud-save conflict: both sides' metadata, the remote key-value save data, and the
 * three choices ResolveMismatch can apply.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;

namespace BrataRen.MergeDragons
{
    public class GGCloudSaveMismatch
    {
        public enum Action
        {
            LoadFromRemote,
            OverrideRemoteWithLocal,
            KeepLocalAndDisconnect
        }

        public GGSaveMetaData localMetadata;
        public GGSaveMetaData remoteMetadata;

        public Dictionary<string, string> remoteData;
    }
}
