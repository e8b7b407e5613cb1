using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays through the example's scene and commands, with its own data folder, and reads
/// what the game prints.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string folder = Directory.CreateTempSubdirectory("game-test").FullName;
    readonly StringWriter log = new StringWriter();
    Host host;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
        Console.SetOut(log);
        Star.Xp = 1;
    }

    public void Dispose()
    {
        Engine.UnloadScene();
        Directory.Delete(folder, true);
    }

    protected void Start(string platform = "pc") => host = new Host(platform);

    protected void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            host.Run(command);
        }
    }

    protected void Hit(int times)
    {
        for (int i = 0; i < times; i++)
        {
            Run("touch Racket");
        }
    }

    /// <summary>
    /// A first game: the menu slides out, the tutorial shows and its OK starts play.
    /// </summary>
    protected void Play() => Run("click Btn_Play", "wait 2.5", "click Btn_TutorialOK");

    protected int Count(string text) => log.ToString().Split(text).Length - 1;

    protected static GameObject Object(string name) => Engine.Objects.First(o => o.name == name);

    protected static T Get<T>(string name) => Object(name).GetComponent<T>();

    protected static string Shown(string name) => Get<Text>(name).text;

    protected static void SaveLocal(int highScore, int coins, string name = null) => PlayerPrefs.SetString("GameData",
        JsonConvert.SerializeObject(new GameData { HighScore = highScore, Coins = coins, PlayerName = name, isNameSet = name != null }));

    protected static GameData Local() => JsonConvert.DeserializeObject<GameData>(PlayerPrefs.GetString("GameData"));

    protected GameData Online()
    {
        GameData data = null;
        PlayFabClientAPI.GetUserData(new GetUserDataRequest(), r => data = JsonConvert.DeserializeObject<GameData>(r.Data["GameData"].Value), null);
        Run("wait 0.1");
        return data;
    }

    /// <summary>
    /// The leaderboard's rows as a player reads them: number, name, score and platform icon.
    /// </summary>
    protected static string[] Rows() => Engine.Objects.Where(o => o.name == "Tab" && o.transform.parent != null).Select(o => o.transform).Select(tab => string.Join(" ", new[]
    {
        tab.Find("Image_position").GetChild(0).GetComponent<Text>().text,
        tab.Find("name").GetComponent<Text>().text,
        tab.Find("score").GetComponent<Text>().text,
        tab.Find("GooglePlay").gameObject.activeSelf ? "GooglePlay" : null,
        tab.Find("GameCenter").gameObject.activeSelf ? "GameCenter" : null,
    }.Where(part => part != null))).ToArray();

    /// <summary>
    /// Fetches the leaderboard anew, as the game does after a login.
    /// </summary>
    protected string[] Leaderboard()
    {
        PlayFabManager.Instance.GetLeaderboard("HighScore");
        Run("wait 0.1");
        return Rows();
    }
}
