// The start: plays the engine's part for the start scene (Unity and its scenes are not here). It
// builds the scene's objects when "start" loads, delivers the player's tap and prints the screen.
using System;
using cn.bmob.api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "start")
            {
                StartSceneHost.Build();
            }
        };
        SceneManager.LoadScene("start");
        Engine.Frames(2);
        Console.WriteLine("version: " + StartSceneHost.VersionText());

        UnityEngine.Object.FindObjectOfType<StartScene>().OnClick();
        for (int i = 0; i < 600 && StartSceneHost.TipText() == null; i++)
        {
            Engine.Frame();
        }
        Engine.Frames(2);
        Console.WriteLine("version: " + StartSceneHost.VersionText());
        Console.WriteLine("tip: " + (StartSceneHost.TipText() ?? "(none)"));
    }
}

/// <summary>
/// What the start scene holds, with the values its inspector would set.
/// </summary>
public static class StartSceneHost
{
    public static void Build()
    {
        BuildGameManager();
        var start = new GameObject("StartScene");
        start.SetActive(false);
        var startScene = start.AddComponent<StartScene>();
        var ver = new GameObject("verText");
        ver.transform.SetParent(start.transform);
        startScene.verText = ver.AddComponent<Text>();
        start.SetActive(true);
        new GameObject("Tip").AddComponent<Tip>();
    }

    /// <summary>
    /// The GameManager the start scene holds (with BmobUnity beside it), kept across scenes: made once.
    /// </summary>
    public static void BuildGameManager()
    {
        if (SingleGameObject<GameManager>.Instance == null)
        {
            var gm = new GameObject("GameManager");
            gm.SetActive(false);
            gm.AddComponent<BmobUnity>();
            var manager = gm.AddComponent<GameManager>();
            manager.keyVersion = "1.0";
            manager.saveIndex = 1;
            manager.targetFrame = 30;
            gm.SetActive(true);
        }
    }

    public static string VersionText()
    {
        var startScene = UnityEngine.Object.FindObjectOfType<StartScene>();
        return startScene == null ? null : startScene.verText.text;
    }

    public static string TipText()
    {
        var tip = SingleGameObject<Tip>.Instance;
        return tip == null || tip.transform.childCount == 0 ? null : tip.transform.GetChild(0).GetComponent<Text>().text;
    }
}
