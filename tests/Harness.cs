using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the app for a test: the game server stand-in on a free port with a copy of the
/// shipped answers (a test overwrites the ones its branch needs), a fresh persistentDataPath, and
/// the example's scenes, driven by the example's typed commands.
/// </summary>
public sealed class Harness : IDisposable
{
    public readonly StubServer Server;
    readonly string root;

    public Harness()
    {
        root = Path.Combine(Path.GetTempPath(), "ralravia-test-" + Guid.NewGuid().ToString("N"));
        var data = Path.Combine(root, "data");
        CopyFolder(StubServer.ShippedDataFolder, data);
        Server = new StubServer(data) { Quiet = true };
        Server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(root, "persistent"));
        Environment.SetEnvironmentVariable("NATIVE_CAMERA_PICTURE", null);
        Environment.SetEnvironmentVariable("NATIVE_GALLERY_PICTURE", null);
        EngineHost.Reset();
        // A new run of the app starts without the bundles an earlier run loaded.
        ((IDictionary)typeof(AssetbundleDownloader).GetField("loadedassets", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Scenes.Register();
    }

    public string DataFolder => Path.Combine(root, "data");

    /// <summary>Sets the server's answer for an endpoint under /restapi/api/v1/.</summary>
    public void Answer(string endpoint, string json) =>
        File.WriteAllText(Path.Combine(DataFolder, "restapi", "api", "v1", endpoint + ".json"), json);

    /// <summary>Boots the app: Boot, then Portal, until nothing is in flight.</summary>
    public void Start()
    {
        SceneManager.LoadScene("Boot");
        EngineHost.RunUntilIdle();
    }

    /// <summary>Boots with a saved token, as a returning user does.</summary>
    public void StartWithToken()
    {
        PlayerPrefs.SetString("bearertoken", "Bearer test-token");
        Start();
    }

    /// <summary>Boots with a saved token and enters the PIN, landing on the main page.</summary>
    public void StartAtMainPage()
    {
        StartWithToken();
        Run("set InputVrfPin 1234");
        Run("call LoginForm MPinvrkeypress");
    }

    public void Run(params string[] lines)
    {
        foreach (var line in lines) Commands.Run(line);
    }

    public GameObject Obj(string path) => Commands.Find(path);

    public bool Active(string path) => Obj(path).activeInHierarchy;

    /// <summary>The text an object shows (text, TextMeshPro or input field).</summary>
    public string Text(string path)
    {
        var go = Obj(path);
        if (go.GetComponent<TMP_InputField>() is TMP_InputField tmpInput) return tmpInput.text;
        if (go.GetComponent<InputField>() is InputField input) return input.text;
        if (go.GetComponent<TMP_Text>() is TMP_Text tmp) return tmp.text;
        return go.GetComponent<Text>().text;
    }

    public Sprite Sprite(string path) => Obj(path).GetComponent<Image>().sprite;

    public List<string> Output => EngineHost.Output;

    public List<string> Toasts => EngineHost.Output.Where(l => l.StartsWith("[toast] ")).Select(l => l.Substring(8).Trim()).ToList();

    public List<ReceivedRequest> Requests(string pathEnd) => Server.Requests.Where(r => r.Path.EndsWith(pathEnd)).ToList();

    public void Dispose()
    {
        EngineHost.Reset();
        Server.Stop();
        try { Directory.Delete(root, true); } catch (IOException) { }
    }

    static void CopyFolder(string from, string to)
    {
        foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(dir.Replace(from, to));
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            File.Copy(file, file.Replace(from, to));
    }
}
