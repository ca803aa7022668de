/*
 * Drives the title, story, town, quest splash, outro and game-over scenes through Play. It checks
 * buttons, texts, music, sounds and the scene each click leads to. Several tests edit the party,
 * then reload Town with SceneManager.LoadScene and Screen.Settle so the buttons are rebuilt from
 * the new state. Save and load use the fresh folder that Play.Title sets as persistentDataPath.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TitleTownTests
{
    [Fact]
    public void StartShowsTheOpeningChapterOnceThenTown()
    {
        Play.Title();
        Play.Click("Start");
        Assert.Equal("Story", Play.Scene);
        Assert.StartsWith("Chapter 1.", Play.Find<Text>("Chapter Text").text);
        Assert.Equal("story", Play.Find<AudioSource>("Sound Player").playedOneShots.Last().name);
        Play.Click("Go");
        Assert.Equal("Town", Play.Scene);
        Assert.Equal(new[] { "Juniper" }, Play.Game.party.heroes.Select(h => h.name));
        // The opening chapter is recorded as seen, so Start is expected to show it only once.
        Assert.Equal(new[] { "ch1" }, Play.Game.party.chapter_texts_seen);
    }

    [Fact]
    public void AboutOpensAndAClickClosesIt()
    {
        Play.Title();
        Play.Click("About");
        Assert.Contains("Click anywhere to close.", Play.Texts);
        // An empty label clicks a button with no text, which closes the About panel.
        Play.Click("");
        Assert.DoesNotContain("Click anywhere", Play.Texts);
    }

    [Fact]
    public void LoadWithNothingSavedStaysOnTitle()
    {
        Play.Title();
        Play.Click("Load");
        Assert.Equal("Title", Play.Scene);
    }

    [Fact]
    public void TownListsOpenQuestsAndThePartysSilver()
    {
        Play.NewGame();
        Assert.Contains("The Lost Lamb\nA lamb has wandered off past the meadow. Bring it home.\nDifficulty: 1", Play.Texts);
        Assert.Contains("Quests Completed: 0\nSilver: 0", Play.Texts);
        // The Bridge Toll needs The Lost Lamb first, so it isn't offered at the start.
        Assert.DoesNotContain("The Bridge Toll", Play.Labels);
        Assert.Equal("town", Play.Find<AudioSource>("Music Player").clip.name);
    }

    [Fact]
    public void QuestAvailabilityNeedsFameAndEveryPreviousQuest()
    {
        Party party = Play.NewGame();
        party.completed_quests.Add("The Lost Lamb");
        party.completed_quests.Add("The Bridge Toll");
        party.fame = 4;
        // At fame 4 The Hollow Tower stays hidden even with both earlier quests done; fame 5 shows
        // it.
        SceneManager.LoadScene("Town");
        Screen.Settle();
        Assert.DoesNotContain("The Hollow Tower", Play.Labels);
        party.fame = 5;
        SceneManager.LoadScene("Town");
        Screen.Settle();
        Assert.Contains("The Hollow Tower", Play.Labels);
    }

    [Fact]
    public void TavernAndHealerCostSilverAndAreRefusedWithoutIt()
    {
        Party party = Play.NewGame();
        party.heroes[0].health = 3;
        // With 0 silver both are refused: the scene stays Town and health stays 3.
        Play.Clicks("Healer", "Tavern");
        Assert.Equal("Town", Play.Scene);
        Assert.Equal(3, party.heroes[0].health);
        party.GetMoney(8);
        Play.Click("Healer");
        // With 8 silver, the healer takes 5, leaving 3, and restores health to 10; the tavern then
        // takes the last 3.
        Assert.Equal(10, party.heroes[0].health);
        Assert.Contains("Silver: 3", Play.Texts);
        Assert.Equal("heal", Play.Find<AudioSource>("Sound Player").playedOneShots.Last().name);
        Play.Click("Tavern");
        Assert.Equal("Tavern", Play.Scene);
        Assert.Equal(0, party.silver);
    }

    [Fact]
    public void SaveThenLoadGivesTheSamePartyBack()
    {
        Party party = Play.NewGame();
        party.GetMoney(7);
        party.completed_quests.Add("The Lost Lamb");
        // Save writes save.dat, and silver is then dropped to 0, so the load has to bring back 7.
        Play.Click("Save");
        Assert.True(File.Exists(Application.persistentDataPath + "/save.dat"));
        party.LoseMoney(7);
        Play.Click("Load");
        Party loaded = Play.Game.party;
        Assert.Equal(7, loaded.silver);
        Assert.Equal(new[] { "Juniper" }, loaded.heroes.Select(h => h.name));
        Play.Click("Go");
        // The loaded completed quest unlocks The Bridge Toll.
        Assert.Contains("The Bridge Toll", Play.Labels);

        string folder = Application.persistentDataPath;
        // Title makes a new folder, so the old one is put back to load the first save.
        Play.Title();
        Application.persistentDataPath = folder;
        Play.Clicks("Load", "Go");
        Assert.Equal("Town", Play.Scene);
        Assert.Equal(7, Play.Game.party.silver);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Play.NewGame();
        bool quit = false;
        // The flag is set by Application.quitting, which is raised when Quit ends the program.
        Application.quitting += () => quit = true;
        Play.Click("Quit");
        Assert.True(quit);
    }

    [Fact]
    public void AQuestShowsTheSplashThenCancelOrGo()
    {
        Play.NewGame();
        Play.Click("The Lost Lamb");
        Assert.Equal("QuestSplashScreen", Play.Scene);
        Assert.Equal("The Lost Lamb", Play.Find<Text>("Quest Title").text);
        Assert.Equal("Juniper", Play.Find<Image>("Hero 1").sprite.name);
        Assert.Null(GameObject.Find("Hero 2"));
        Play.Click("Cancel");
        Assert.Equal("Town", Play.Scene);
        Play.Clicks("The Lost Lamb", "Go");
        Assert.Equal("Adventure", Play.Scene);
    }

    [Fact]
    public void TheOutroCompletesTheQuestPaysAndOpensTheNextChapterOnce()
    {
        Party party = Play.NewGame();
        Play.Click("The Lost Lamb");
        party.heroes[0].tales.Add(new Tale(TALE_TYPE.HELPED, "Hiking", 2));
        // The outro is loaded directly with 9 silver pending and one tale, giving 0 + 9 = 9 and a
        // count of one tale for Juniper.
        Play.Book.pending_silver = 9;
        SceneManager.LoadScene("QuestOutroScreen");
        Screen.Settle();
        Assert.Equal("Party's silver: 0 + 9 = 9 SP\nTales Collected:\nJuniper: 1\n", Play.Find<Text>("Narration").text);
        Assert.Equal(new[] { "The Lost Lamb" }, party.completed_quests);
        Play.Click("Forward");
        Assert.Equal("Story", Play.Scene);
        Assert.StartsWith("Chapter 2.", Play.Find<Text>("Chapter Text").text);
        Play.Click("Go");
        Assert.Equal("Town", Play.Scene);
        // The completed Lost Lamb is gone from the list, and The Bridge Toll is offered.
        Assert.Equal(new[] { "The Bridge Toll", "Tavern", "Healer", "Save", "Load", "Quit" }, Play.Labels);
        Assert.Contains("Silver: 9", Play.Texts);
    }

    [Fact]
    public void GameOverLeadsToTitleWhereStartBeginsACleanGame()
    {
        Party party = Play.NewGame();
        party.GetMoney(4);
        SceneManager.LoadScene("GameOver");
        Screen.Settle();
        Assert.Equal("sad", Play.Find<AudioSource>("Music Player").clip.name);
        Play.Click("Title");
        Assert.Equal("Title", Play.Scene);
        // Returning to Title must not leave a second Game Manager or Music Player.
        Assert.Single(EngineLoop.ActiveObjects(), g => g.name == "Game Manager");
        Assert.Single(EngineLoop.ActiveObjects(), g => g.name == "Music Player");
        Play.Clicks("Start", "Go");
        // Start begins a new party with 0 silver, not the 4 added earlier.
        Assert.Equal(0, Play.Game.party.silver);
        Assert.Contains("The Lost Lamb", Play.Labels);
    }

    [Fact]
    public void TheTitleCubeSpins()
    {
        Play.Title();
        Quaternion before = GameObject.Find("Cube").transform.rotation;
        EngineLoop.Frame();
        Assert.NotEqual(before, GameObject.Find("Cube").transform.rotation);
    }

    [Fact]
    public void SceneFadeDarkensThenLoadsTheNamedScene()
    {
        Play.Title();
        GameObject g = new GameObject("Fade");
        Image image = g.AddComponent<Image>();
        image.color = new Color(0, 0, 0, 0);
        // This is a 1-second fade. After 6 frames the alpha is between 0.3 and 0.7 and Title is
        // still active; 8 more frames finish the fade and load GameOver.
        g.AddComponent<SceneFade>().FadeOutToScene("GameOver", 1);
        for (int i = 0; i < 6; i++) EngineLoop.Frame();
        Assert.InRange(image.color.a, 0.3f, 0.7f);
        Assert.Equal("Title", Play.Scene);
        for (int i = 0; i < 8; i++) EngineLoop.Frame();
        Assert.Equal("GameOver", Play.Scene);
    }

    [Fact]
    public void SaveLoadSavesOneHeroToSaveDat()
    {
        Play.Title();
        Hero hero = new Hero("Sorrel", "recruitable", "pegasus", "calm", "Logic");
        new GameObject("Saver").AddComponent<SaveLoad>().Save(hero);
        using FileStream f = File.OpenRead(Application.persistentDataPath + "/save.dat");
        // The file is read back with BinaryFormatter as a single Hero, and the Logic talent
        // returns at level 1.
        Hero read = (Hero)new BinaryFormatter().Deserialize(f);
        Assert.Equal("Sorrel", read.name);
        Assert.Equal(1, read.GetSkill("Logic"));
    }
}
