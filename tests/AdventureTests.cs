/*
 * Plays the adventure scene through its buttons, clicking labels in order as a user would, and
 * checks the narration, the screen's texts and buttons, the music and the party's state. Each test
 * starts a new game from Play.NewGame with a seed, then sets skills, stress or mood directly on
 * the party before or between clicks. Quest raises the main hero's skills and QuestWithBramble
 * adds a second hero. Narration reads the narration box with its line breaks removed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdventureTests
{
    /// <summary>
    /// Line breaks are removed because the box splits long lines at 30 characters, which could cut
    /// an asserted phrase in two.
    /// </summary>
    static string Narration => Play.Find<Text>("Narration Text").text.Replace("\n", "");

    /// <summary>A new game with the main hero's skills raised to 6, at the start of the first quest.</summary>
    static Party Quest(int seed, params string[] skills)
    {
        Party party = Play.NewGame(seed);
        foreach (string skill in skills)
            for (int i = 0; i < 6; i++) party.heroes[0].RaiseSkill(skill);
        return party;
    }

    static Party QuestWithBramble(int seed)
    {
        Party party = Play.NewGame(seed);
        // Bramble joins as heroes[1], behind the main hero Juniper.
        party.AddToParty(party.all_characters.First(h => h.name == "Bramble"));
        return party;
    }

    [Fact]
    public void AQuestWonThroughItsChallengesPaysAtTheOutro()
    {
        // All five skills are raised because the route through the three challenges needs one
        // check of each.
        Party party = Quest(1, "Pathfinding", "Animals", "Fighting", "Hiking", "Repair");
        Play.Clicks("The Lost Lamb", "Go");
        Assert.Contains("Windy Meadow\nHoofprints and wool lead across the meadow.\nNo Time Limit\n", Play.Texts);
        Assert.Contains("[ ] Follow the tracks through the tall grass. (Pathfinding 8)", Screen.Show());
        Assert.Contains("Brave\n->\nJuniper\nHealth: 10/10\nStress: 0/10", Play.Texts);
        Play.Clicks("Strive", "Tracks (Pathfinding 8)");
        Assert.Contains("+6 +1 (Brave) +2 (Striving). Success!", Narration);
        Assert.Contains("[x] Follow the tracks", Screen.Show());
        Play.Clicks("Strive", "Dog (Animals 8)", "Next Challenge");
        Assert.Contains("Dark Woods", Play.Texts);
        Assert.Contains("Rounds Left: 4", Play.Texts);
        Assert.Equal("battle", Play.Find<AudioSource>("Music Player").clip.name);
        Play.Clicks("Strive", "Wolf (Fighting 10)", "Strive", "Path (Hiking 9)");
        // After Dark Woods the next challenge is picked from two routes, and fording the river
        // leads to Rushing River.
        Assert.Equal(new[] { "Ford the river", "cliff" }, Play.Labels);
        Play.Clicks("Ford the river", "Strive", "Raft (Repair 9)");
        Assert.Contains("Rushing River", Play.Texts);
        Play.Click("Victory!");
        Assert.Equal("QuestOutroScreen", Play.Scene);
        Assert.StartsWith("Party's silver: 0 + 9 = 9 SP", Play.Find<Text>("Narration").text);
        Assert.Equal(1, party.quests_completed);
        Assert.Equal(3, party.heroes[0].tales.Count(t => t.tale_type == TALE_TYPE.CLEARED_CHALLENGE));
        Assert.Equal(new[] { "Windy Meadow", "Dark Woods", "Rushing River" }, party.completed_challenge_names);
        Play.Click("Forward");
        Assert.Equal("Story", Play.Scene);
        Assert.False(Play.Find<AudioSource>("Music Player").isPlaying);
    }

    [Fact]
    public void RunningOutOfRoundsLosesTheQuestWhileAttackersStrike()
    {
        Party party = Quest(1, "Pathfinding", "Animals");
        Play.Clicks("The Lost Lamb", "Go", "Strive", "Tracks (Pathfinding 8)", "Strive", "Dog (Animals 8)", "Next Challenge");
        // Three rests take the rounds left from 4 to 1, and the fourth ends the quest in GameOver.
        // The hero, who started at 10 health, is left with between 2 and 6.
        Play.Clicks("Rest", "Rest", "Rest");
        Assert.Contains("Last round! Hurry!", Narration);
        Assert.Contains("Rounds Left: 1", Play.Texts);
        Play.Click("Rest");
        Assert.Equal("GameOver", Play.Scene);
        Assert.InRange(party.heroes[0].health, 2, 6);

        // Title, Start and Go begin a new game, so the skills are raised again on Play.Game.party
        // instead of the lost party. The same route then pays the same 9 silver.
        Play.Clicks("Title", "Start", "Go");
        foreach (string skill in new[] { "Pathfinding", "Animals", "Fighting", "Hiking", "Repair" })
            for (int i = 0; i < 6; i++) Play.Game.party.heroes[0].RaiseSkill(skill);
        Play.Clicks("The Lost Lamb", "Go", "Strive", "Tracks (Pathfinding 8)", "Strive", "Dog (Animals 8)", "Next Challenge",
            "Strive", "Wolf (Fighting 10)", "Strive", "Path (Hiking 9)", "Ford the river", "Strive", "Raft (Repair 9)", "Victory!");
        Assert.StartsWith("Party's silver: 0 + 9 = 9 SP", Play.Find<Text>("Narration").text);
    }

    [Fact]
    public void StrivingFailureCostsFourStressAndAPartyKnockedOutLoses()
    {
        Party party = Play.NewGame(18);
        // Stress of 6 plus 4 for the failed strive reaches 10, which knocks out the only hero and
        // ends the game.
        party.heroes[0].stress = 6;
        Play.Clicks("The Lost Lamb", "Go", "Strive", "Dog (Animals 8)");
        Assert.Equal(10, party.heroes[0].stress);
        Assert.True(party.heroes[0].ko);
        Assert.Equal("GameOver", Play.Scene);
    }

    [Fact]
    public void MoodGivesABonusOrAPenaltyOnItsOwnSkillsOnly()
    {
        Party party = Play.NewGame(1);
        Play.Clicks("The Lost Lamb", "Go", "Act", "Tracks (Pathfinding 8)");
        // Brave gives +1 to Pathfinding. Below, a bad Cheerful mood shows as Manic with -1 to
        // Animals, and a good Calm mood adds nothing to Pathfinding.
        Assert.Matches(@"Roll: \d+\+0 \+1 \(Brave\)\.", Narration);
        party.heroes[0].mood = MOOD.CHEERFUL;
        party.heroes[0].mood_good = false;
        Play.Clicks("Act", "Dog (Animals 8)");
        Assert.Matches(@"Roll: \d+\+0 -1 \(Manic\)\.", Narration);
        party.heroes[0].mood = MOOD.CALM;
        party.heroes[0].mood_good = true;
        Play.Clicks("Act", "Tracks (Pathfinding 8)");
        Assert.Matches(@"Pathfinding against ""Tracks""\. Roll: \d+\+0\.", Narration);
    }

    [Fact]
    public void AFailureStressesTheHeroAndTheHelperWhoseBonusMayStillSolveIt()
    {
        // With Bramble as heroes[1], Help offers only Bramble and Cancel. Juniper then helps
        // Bramble's act, and the failure adds 2 stress to Bramble and 1 to the helper Juniper.
        Party party = QuestWithBramble(18);
        Play.Clicks("The Lost Lamb", "Go", "Help");
        Assert.Equal(new[] { "Bramble", "(Cancel)" }, Play.Labels);
        Play.Clicks("Bramble", "Act", "Tracks (Pathfinding 8)");
        Assert.Contains("Juniper helps.", Narration);
        Assert.Equal(2, party.heroes[1].stress);
        Assert.Equal(1, party.heroes[0].stress);

        party = QuestWithBramble(1);
        // Three Pathfinding raises give Juniper's help enough bonus to turn the failure into a
        // success. Juniper earns a HELPED tale, Bramble's friendship with Juniper rises to 1, and
        // Bramble takes no stress.
        for (int i = 0; i < 3; i++) party.heroes[0].RaiseSkill("Pathfinding");
        Play.Clicks("The Lost Lamb", "Go", "Help", "Bramble", "Act", "Tracks (Pathfinding 8)");
        Assert.Contains("Not enough, but Juniper helped solve it!", Narration);
        Assert.Equal(TALE_TYPE.HELPED, party.heroes[0].tales.Single().tale_type);
        Assert.Equal(1, party.heroes[1].friendships["Juniper"]);
        Assert.Equal(0, party.heroes[1].stress);
    }

    [Fact]
    public void CancelWaitRallyAndRest()
    {
        Party party = QuestWithBramble(1);
        // Cancelling the step choice returns to the six action buttons.
        Play.Clicks("The Lost Lamb", "Go", "Act", "(Cancel)");
        Assert.Equal(new[] { "Act", "Strive", "Help", "Rest", "Wait", "Rally" }, Play.Labels);
        Play.Click("Wait");
        Assert.Equal(1, party.active_hero);
        Assert.EndsWith("Bramble's turn.", Narration);
        Play.Clicks("Rally", "Juniper");
        Assert.Contains("Bramble rallied Juniper for -", Narration);
        Assert.True(party.heroes[1].has_acted);
        party.heroes[0].stress = 5;
        Play.Click("Rest");
        // Rest lowers stress by 2, from 5 to 3, and because both heroes have now acted the turn
        // ends.
        Assert.Equal(3, party.heroes[0].stress);
        Assert.Contains("Everyone has acted. End of turn.", Narration);
    }

    [Fact]
    public void NarrationSplitsLongLinesAndDropsTheOldestToFit()
    {
        Play.NewGame();
        Play.Clicks("The Lost Lamb", "Go");
        NarrationBox narrator = Play.Find<NarrationBox>("Narration Text");
        narrator.Clear();
        narrator.Say(new string('a', 30) + new string('b', 30) + "cc");
        Screen.Settle();
        // The 62 characters split into lines of 30, 30 and 2, each ending in a newline.
        Assert.Equal(new string('a', 30) + "\n" + new string('b', 30) + "\ncc\n", Play.Find<Text>("Narration Text").text);
        for (int i = 0; i < 20; i++) narrator.Say("line " + i);
        Screen.Settle();
        string[] lines = Play.Find<Text>("Narration Text").text.TrimEnd('\n').Split('\n');
        Assert.Equal(15, lines.Length);
        Assert.Equal("line 5", lines[0]);
        Assert.Equal("line 19", lines[14]);
    }
}
