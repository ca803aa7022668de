using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Runs the game through the example's scenes, as the program joins them.</summary>
public static class Play
{
    static bool registered;

    /// <summary>Loads Title with a fresh save folder and the random numbers seeded.</summary>
    public static void Title(int seed = 1)
    {
        if (!registered)
        {
            registered = true;
            Scenes.Register();
        }
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid());
        Random.InitState(seed);
        SceneManager.LoadScene("Title");
        Screen.Settle();
        Assert.Equal("Title", Scene);
    }

    public static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>Clicks the button of that label and runs frames until nothing is pending.</summary>
    public static void Click(string label)
    {
        if (!Screen.Click(label)) Assert.Fail("no button " + label + " in " + Screen.Show());
        Screen.Settle();
    }

    public static void Clicks(params string[] labels)
    {
        foreach (string label in labels) Click(label);
    }

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static GameManager Game => Find<GameManager>("Game Manager");
    public static QuestBook Book => Find<QuestBook>("Quest Book");

    public static string[] Labels => Screen.Buttons().Select(Screen.Label).ToArray();

    public static string Texts => string.Join("\n", EngineLoop.ActiveObjects().Select(g => g.GetComponent<Text>()).Where(t => t != null).Select(t => t.text));

    /// <summary>A new game, from Title to Town.</summary>
    public static Party NewGame(int seed = 1)
    {
        Title(seed);
        Clicks("Start", "Go");
        Assert.Equal("Town", Scene);
        return Game.party;
    }
}
