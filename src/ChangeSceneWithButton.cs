/*
 * Loads a game scene by name from an asset bundle fetched through AssetbundleDownloader. The first
 * LoadScene picks a platform base URL, appends the bundle name matching the scene and passes a
 * callback. That callback runs the second LoadScene, which searches the bundle's scenes for that
 * name and opens it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;

public class ChangeSceneWithButton : MonoBehaviour
{
    public static ChangeSceneWithButton SSWBBB;
    public string uri;
    public System.Object LoadingScreen;

    void Start()
    {
        Debug.Log(Application.persistentDataPath);
    }    

    public void LoadScene(string sceneName)
    {
        
        // On platforms other than iPhone and Android, uri keeps whatever value it already held.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            uri = "https://staging.gameportal.example/assetbundle/ios/ios02/";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            uri = "https://staging.gameportal.example/assetbundle/android/android05/";
        }
        
        // Unknown scene names fall through every branch and load nothing; the callback is also
        // skipped if the bundle cannot be loaded.
        if(sceneName == "TickTackToe")
        {
            AssetbundleDownloader.instance.DownloadAsetBundle(uri+"ticktacktoe", (assetbundle) =>
            {
                LoadScene(assetbundle,sceneName);
            });
        }
        else if (sceneName == "snakegame")
        {
            AssetbundleDownloader.instance.DownloadAsetBundle(uri+"snakegame", (assetbundle) => 
            {
                LoadScene(assetbundle, sceneName); 
            });
        }
        else if (sceneName == "video")
        {
            AssetbundleDownloader.instance.DownloadAsetBundle(uri+"video", (assetbundle) =>
            {
                LoadScene(assetbundle, sceneName);
            });
        }
        else if(sceneName == "scrabbleblackwhite")
        {
            AssetbundleDownloader.instance.DownloadAsetBundle(uri+"scrabbleblackwhite", (assetbundle) =>
            {
                LoadScene(assetbundle, sceneName);
            });
        }
        else if (sceneName == "scrableintrovideo")
        {
            AssetbundleDownloader.instance.DownloadAsetBundle(uri+"scrableintrovideo", (assetbundle) =>
            {
                LoadScene(assetbundle, sceneName);
            });
        }
    }
    
    public void LoadScene(AssetBundle assetBundle, string sceneName)
    {
        foreach (string assetPath in assetBundle.GetAllScenePaths())
        {
            // Scene paths are compared by file name alone: Assets/Scenes/snakegame.unity becomes
            // snakegame.
            var path = Path.GetFileNameWithoutExtension(assetPath);
            Debug.Log(path);

            if (path == sceneName)
            {
                // No matching path means no scene change.
                SceneManager.LoadScene(path);
            }
        }
    }
}
