using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityNative.Toasts.Example;

//Download asset bundles over HTTP from a given URL
public class AssetbundleDownloader : MonoBehaviour
{
    //Get dynamic scene loading completion callback
    Action<AssetBundle> mCallback;
    //Recode loaded aseet ,avoid duplicate downloads    
    static Dictionary<string, AssetBundle> loadedassets = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Last instance to wake wins; scene scripts reach the downloader through this field.
    /// </summary>
    public static AssetbundleDownloader instance = null;

    void Awake()
    {
        instance = this;
        // Kept across scene loads so a download in progress survives the scene change it triggers.
        DontDestroyOnLoad(this.gameObject);
    }

    //It will set the callback, execute the DownloadFile and release the callback once it has downloaded the asset.
    public void DownloadAsetBundle(string url, Action<AssetBundle> callback)
    {
        mCallback = callback;

        // The cache key is the file name without extension, so two URLs ending in the same name
        // share one entry.
        string filename = Path.GetFileNameWithoutExtension(url);

        // A bundle already loaded this session is reused, since Unity refuses to load the same
        // bundle twice.
        if (loadedassets.ContainsKey(filename))
        {
            mCallback(loadedassets[filename]);
            return;
        }
        // Falls back to the copy on disk from an earlier session before going to the network.
        AssetBundle assetBundle = LoadAsset(filename);

        if (assetBundle == null)
        {
            StartCoroutine(DownloadFile(url, filename, callback));
        }
        else
        {
            mCallback(assetBundle);
            // The Add comes after the callback, so a callback that throws leaves the bundle out of
            // the cache.
            loadedassets.Add(filename, assetBundle);
        }

    }

    public AssetBundle LoadAsset(string filename)
    {
        AssetBundle assetBundle = null;
        //Connect to file path 
        string path = Path.Combine(Application.persistentDataPath, filename);

        if (File.Exists(path))
        {
            assetBundle = AssetBundle.LoadFromFile(path);
        }
        return assetBundle;

    }

    //It will start a webrequest to download the asset and save it locally. 
    //It will load the asset from local file once it has been downloaded.
    //It will make the callback once finished.
    IEnumerator DownloadFile(string url, string filename, Action<AssetBundle> callback)
    {
        UnityWebRequest uwr = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET);
        string path = Path.Combine(Application.persistentDataPath, filename);
        // Streams the response straight to the cache path instead of holding it in memory.
        uwr.downloadHandler = new DownloadHandlerFile(path);
        yield return uwr.SendWebRequest();

        if (uwr.result != UnityWebRequest.Result.Success)
        {
            UnityNativeToastsHelper.ShowLongToast(uwr.error);
            UnityNativeToastsHelper.ShowLongToast("File not downloaded");
            Debug.LogError(uwr.error);
        }
        else
        {
            Debug.Log("File successfully downloaded and saved to " + path);
        }
        uwr.Dispose();

        // Runs even after a failed request; the callback fires only if a readable bundle ends up
        // on disk.
        AssetBundle assetBundle = LoadAsset(filename);
        if (assetBundle != null)
        {
            callback(assetBundle);
            loadedassets.Add(filename, assetBundle);
        }

    }
}
