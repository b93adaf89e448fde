/*
 * Fetches images by URL and looks for them in three places: an in-memory Texture2D cache keyed by
 * URL, image files in a folder under the persistent data path named by the URL's last path
 * segment, and the network through a download with timed retries. GetImage checks the cache, then
 * the disk, then starts a download coroutine; its success callback writes the file, fills the
 * cache and calls the caller back. A last-used time per URL, stored as JSON through the
 * persistency service, is stamped whenever a texture enters or leaves the cache. On construction,
 * every file whose URL has gone unused for more than 96 hours is deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using Newtonsoft.Json;
using UnityEngine;

public class CRMImageDownloader
{
    private const string PERSISTENCY_KEY__LAST_USAGE = "crm_images_last_usages";
    private const int MAX_ATTEMPT = 3;
    
    private const string IMAGE_FOLDER_PATH = "/CRMImages/";
    private const int IMAGE_COOLDOWN_HOURS = 96;

    private IPersistencyService persistencyService;
    
    /// <summary>
    /// This cache owns the textures it holds. RemoveFromCache and duplicate inserts destroy them
    /// with GameObject.Destroy, so a texture should not be used after its URL is removed.
    /// </summary>
    private readonly Dictionary<string, Texture2D> textureCache = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Keyed by image file name, not by URL. GetImage resets the count to 0 before each fresh
    /// lookup, and DownloadImage increments it once per try; the count sets both the retry limit
    /// and the backoff delay.
    /// </summary>
    private Dictionary<string, int> downloadAttempts = new Dictionary<string, int>();
    /// <summary>
    /// Keyed by full URL with UTC times. Entries are loaded from persisted JSON at construction and
    /// are written back only by RemoveFromCache.
    /// </summary>
    private Dictionary<string, DateTime> lastUsages;

    public CRMImageDownloader(IPersistencyService persistencyService)
    {
        this.persistencyService = persistencyService;
        // The load must run before the cleanup, because DeleteUnusedTextures decides what to
        // delete from these stored times.
        lastUsages = LoadLastUsageDictionary();
        DeleteUnusedTextures();
    }

    public void GetImage(string url, Action<Texture2D> success)
    {
        // On a cache hit the callback runs synchronously, before GetImage returns. On the download
        // path it runs on a later frame, and if the disk load or every download try fails it is
        // never called.
        if (textureCache.ContainsKey(url))
        {
            success?.Invoke(textureCache[url]);
        }
        else
        {
            var imageName = GetImageNameFromURL(url);
            var path = GetImagePath(imageName);

            if (!downloadAttempts.ContainsKey(imageName))
            {
                downloadAttempts.Add(imageName, 0);
            }
            else
            {
                downloadAttempts[imageName] = 0;
            }
            
            if (GGFileHandler.Exists(path))
            {
                var texture = LoadImageFromDisk(path);

                if (texture != null)
                {
                    AddToCache(url, texture);
                    success?.Invoke(texture);
                }
            }
            else
            {
                Action<Texture2D> onSuccess = (texture) =>
                {
                    var name = GetImageNameFromURL(url);
                    SaveImageToDisk(GetImagePath(name), texture);
                    AddToCache(url, texture);
                    success?.Invoke(texture);
                };

                // The coroutine is attached through SceneAttachment, so GetImage returns before
                // any network work finishes.
                SceneAttachment.AttachCoroutine(DownloadImage(url, onSuccess));
            }
        }
    }

    public void RemoveFromCache(string imageURL)
    {
        if (textureCache.ContainsKey(imageURL))
        {
            var texture = textureCache[imageURL];
            GameObject.Destroy(texture);
            textureCache.Remove(imageURL);
            // Stamping the removal time here starts the 96-hour countdown from when the image was
            // last released, not from when it was first fetched.
            if (lastUsages.ContainsKey(imageURL))
            {
                lastUsages[imageURL] = DateTime.UtcNow;
            }
            else
            {
                lastUsages.Add(imageURL,DateTime.UtcNow);
            }
            PersistLastUsageDictionary();
        }
    }
    
    private void AddToCache(string url, Texture2D texture2D)
    {
        // If the URL is already cached, the existing texture is kept and the new one is destroyed;
        // the usage time below is refreshed either way.
        if (!textureCache.ContainsKey(url))
        {
            textureCache.Add(url, texture2D);
        }
        else
        {
            GameObject.Destroy(texture2D);
        }
        
        if (lastUsages.ContainsKey(url))
        {
            lastUsages[url] = DateTime.UtcNow;
        }
        else
        {
            lastUsages.Add(url,DateTime.UtcNow);
        }
    }

    private Dictionary<string, DateTime> LoadLastUsageDictionary()
    {
        var loadedDict = persistencyService.GetString(PERSISTENCY_KEY__LAST_USAGE, string.Empty);
        return string.IsNullOrEmpty(loadedDict) ? new Dictionary<string, DateTime>() : JsonConvert.DeserializeObject<Dictionary<string,DateTime>>(loadedDict);
    }

    private void PersistLastUsageDictionary()
    {
        var serializedDic = JsonConvert.SerializeObject(lastUsages);
        persistencyService.SetString(PERSISTENCY_KEY__LAST_USAGE,serializedDic,true);
    }

    private void DeleteUnusedTextures()
    {
        var keysToDelete = new List<string>();
        
        // Keys are gathered first and removed after the loop, because removing from a Dictionary
        // while enumerating it throws InvalidOperationException. For example, an entry last used
        // 100 hours ago is over 96, so its file is deleted and the entry dropped; one used 90
        // hours ago is kept.
        foreach (var dic in lastUsages)
        {
            if ((DateTime.UtcNow - dic.Value).TotalHours > IMAGE_COOLDOWN_HOURS)
            {
                var imageName = GetImageNameFromURL(dic.Key);
                DeleteImageFromDisk(GetImagePath(imageName));
                keysToDelete.Add(dic.Key);
            }
        }

        foreach (var key in keysToDelete)
        {
            lastUsages.Remove(key);
        }
        
        keysToDelete.Clear();
    }

    #region Helpers

    private string GetImageNameFromURL(string url)
    {
        // Takes the text after the last '/', so a URL ending in folder/b.png gives b.png. Two URLs
        // with the same final segment map to the same file on disk.
        var splitted = url.Split('/');

        return splitted[splitted.Length - 1];
    }

    private string GetImageFolder()
    {
        return $"{Application.persistentDataPath}{IMAGE_FOLDER_PATH}";
    }

    private string GetImagePath(string fileName)
    {
        return $"{GetImageFolder()}{fileName}";
    }

    private void SaveImageToDisk(string path, Texture2D texture2D)
    {
        var exists = GGFileHandler.ExistsFolder(GetImageFolder());

        if (!exists)
        {
            GGFileHandler.CreateFolder(GetImageFolder());
        }
        
        var imageExtension = GetExtensionOfImage(path);
        
        Debug.Log("Image extension" + imageExtension);
        
        // Any extension other than png or jpg writes nothing, so no file exists for that image and
        // the next GetImage for it downloads it again.
        switch (imageExtension)
        {
            case ImageExtension.PNG:
                GGFileHandler.Write(path, texture2D.EncodeToPNG());
                break;
            case ImageExtension.JPG:
                GGFileHandler.Write(path, texture2D.EncodeToJPG());
                break;
            case ImageExtension.UNKNOWN:
                return;
        }
    }

    private ImageExtension GetExtensionOfImage(string path)
    {
        var imageName = GetImageNameFromURL(path);
        // Compares the text after the last '.' case-insensitively, so PNG and png match but jpeg
        // gives UNKNOWN. A name with no dot is compared as a whole.
        var splitted = imageName.Split('.');
        var lastIndexArray = splitted[splitted.Length - 1];
        
        if (lastIndexArray.ToLower().Equals("png"))
        {
            return ImageExtension.PNG;
        }

        if (lastIndexArray.ToLower().Equals("jpg"))
        {
            return ImageExtension.JPG;
        }

        return ImageExtension.UNKNOWN;
    }

    private void DeleteImageFromDisk(string path)
    {
        if (GGFileHandler.Exists(path))
        {
            GGFileHandler.Delete(path);
        }
    }

    private Texture2D LoadImageFromDisk(string path)
    {
        if (GGFileHandler.Exists(path))
        {
            var imageInBytes = GGFileHandler.Read(path);

            if (imageInBytes == null)
            {
                return null;
            }
            
            // The 1x1 size is only a placeholder; LoadImage replaces the size and pixels with
            // those decoded from the bytes.
            var texture2D = new Texture2D(1, 1);
            texture2D.LoadImage(imageInBytes);

            return texture2D;
        }

        return null;
    }
    
    private IEnumerator DownloadImage(string url, Action<Texture2D> onComplete)
    {
        var imageName = GetImageNameFromURL(url);
        // The increment happens before the request, so the first try counts as 1.
        downloadAttempts[imageName]++;
        
        WWW www = new WWW(url);

        // The timeout adds up Time.deltaTime each frame, so the limit is about 15 seconds of
        // scaled game time.
        float timeoutTimer = 0f;
        bool isTimeoutError = false;
        while (!www.isDone)
        {
            if (timeoutTimer > 15f)
            {
                isTimeoutError = true;
                break;
            }

            timeoutTimer += Time.deltaTime;
            yield return null;
        }

        if (!string.IsNullOrEmpty(www.error) || isTimeoutError)
        {
            Debug.LogFormat("Cannot download offer image! Reason: {0}", isTimeoutError ? "Timeout" : www.error);

            // Backoff example: after failed try 1 it waits (1+1)^2 = 4 seconds, after try 2 it
            // waits 9, and after try 3 it waits 16. When try 4 fails the count is 4, above
            // MAX_ATTEMPT of 3, so it stops after four tries in all and never calls onComplete.
            if (downloadAttempts[imageName] <= MAX_ATTEMPT)
            {
                float timer = 0;
                while (timer < Mathf.Pow(downloadAttempts[imageName] + 1, 2))
                {
                    timer += Time.deltaTime;
                    yield return null;
                }
                
                // The retry runs as a new coroutine, so this one falls through and disposes its
                // own request.
                SceneAttachment.AttachCoroutine(DownloadImage(url, onComplete));
            }
        }
        else
        {
            var texture = new Texture2D(1, 1);
            www.LoadImageIntoTexture(texture);
            onComplete?.Invoke(texture);
        }

        www.Dispose();
    }
    #endregion
}
