/*
 * Keeps the name of the active save folder and the one before it in the GGServices database, as
 * names under Application.persistentDataPath. Change moves current into previous and stores the
 * new name, reducing a full path to its last folder name; FixPersistedSaveDirectoryFullPaths
 * applies the same reduction to values already stored as full paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BrataRen.MergeDragons
{
    public static class GGSaveDirectory
    {
        private const string SAVE_CURRENT_FOLDER_KEY = "gg_save_folder_path";
        private const string SAVE_PREVIOUS_FOLDER_KEY = "gg_save_previous_folder_path";

        public static string root
        {
            get { return Application.persistentDataPath; }
        }

        /// <summary>
        /// Returns an empty string when unset, unlike previous, which returns null.
        /// </summary>
        public static string current
        {
            get
            {
                string current = GGServices.GetDB().GetString(SAVE_CURRENT_FOLDER_KEY, null);
                if (current == null)
                {
                    return string.Empty;
                }

                return current;
            }
        }

        public static string previous
        {
            get { return GGServices.GetDB().GetString(SAVE_PREVIOUS_FOLDER_KEY, null); }
        }

        /// <summary>
        /// For example, a rooted input such as /data/files/save_42/ is normalized, loses its
        /// trailing separator and is stored as save_42; a relative name is stored as given.
        /// </summary>
        public static void Change(string newFolderFullPath)
        {
            if (IsFullPath(newFolderFullPath))
            {
                newFolderFullPath = ExtractSaveDirectoryNameFromFullPath(newFolderFullPath);
            }
            
            // Current must be read before it is overwritten on the next line. It is kept as the
            // name it is, empty when unset, so the previous folder stays a name under root.
            GGServices.GetDB().SetString(SAVE_PREVIOUS_FOLDER_KEY, current, false);
            GGServices.GetDB().SetString(SAVE_CURRENT_FOLDER_KEY, newFolderFullPath, false);
            GGServices.GetDB().PersistData();
        }

        /// <summary>
        /// Stores null rather than removing the key, so previous reads back as null; Clear removes
        /// both keys instead.
        /// </summary>
        public static void DeletePrevious()
        {
            GGServices.GetDB().SetString(SAVE_PREVIOUS_FOLDER_KEY, null, false);
            GGServices.GetDB().PersistData();
        }

        public static void Clear()
        {
            GGServices.GetDB().Remove(SAVE_PREVIOUS_FOLDER_KEY);
            GGServices.GetDB().Remove(SAVE_CURRENT_FOLDER_KEY);
            GGServices.GetDB().PersistData();
        }

        /// <summary>
        /// The suffix is the current UTC time as a Windows file time, a count of 100-nanosecond
        /// ticks.
        /// </summary>
        public static string GetNewName()
        {
            return string.Format("save_{0}", DateTime.UtcNow.ToFileTime());
        }

        public static void FixPersistedSaveDirectoryFullPaths()
        {
            string settingsFolder = GGServices.GetDB().GetString(SAVE_CURRENT_FOLDER_KEY, null);
            if (!String.IsNullOrEmpty(settingsFolder) && IsFullPath(settingsFolder))
            {
                GGServices.GetDB().SetString(SAVE_CURRENT_FOLDER_KEY, ExtractSaveDirectoryNameFromFullPath(settingsFolder), false);
                GGServices.GetDB().PersistData();
            }

            string previousSettingsFolder = GGServices.GetDB().GetString(SAVE_PREVIOUS_FOLDER_KEY, null);
            if (!String.IsNullOrEmpty(previousSettingsFolder) && IsFullPath(previousSettingsFolder))
            {
                GGServices.GetDB().SetString(SAVE_PREVIOUS_FOLDER_KEY, ExtractSaveDirectoryNameFromFullPath(previousSettingsFolder), false);
                GGServices.GetDB().PersistData();
            }
        }

        private static string ExtractSaveDirectoryNameFromFullPath(string fullPath)
        {
            // The trailing separator must go because Path.GetFileName returns an empty string for
            // a path that ends in one.
            string fullWithoutEndSeparator = Path.GetFullPath(fullPath).TrimEnd(Path.DirectorySeparatorChar);
            return Path.GetFileName(fullWithoutEndSeparator);
        }

        private static bool IsFullPath(string path)
        {
            return Path.IsPathRooted(path);
        }

        private static string CombinePaths(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        private static string GetFullPath(string folder)
        {
            return CombinePaths(root, folder);
        }
    }
}
