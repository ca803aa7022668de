/*
 * Plays the tavern scene through Play. Each test starts a seed-1 game, adds recruits, sets fame
 * and silver, enters the tavern and clicks hero, tale and guest buttons. It checks narration,
 * labels, modal dialogs and sounds for boasting, mood pairing, teaching, recruiting, relaxing and
 * leaving. Party fields are edited directly between clicks, and the next screen is expected to
 * reflect them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TavernTests
{
    /// <summary>
    /// Line breaks are removed so a phrase still matches when the narration text splits it across
    /// lines.
    /// </summary>
    static string Narration => Play.Find<Text>("Narration Text").text.Replace("\n", "");

    /// <summary>
    /// A new game with the named characters recruited, entered into the tavern; with seed 1 the guests
    /// are those of the other four: Thistle, Ratatosk, Peat and Bramble.
    /// </summary>
    static Party Tavern(int fame, int silver, params string[] recruits)
    {
        Party party = Play.NewGame(1);
        foreach (string name in recruits) party.AddToParty(party.all_characters.First(h => h.name == name));
        party.fame = fame;
        // Adds 3 extra silver because entering the tavern costs 3, as the town test checks, which
        // leaves the requested amount inside.
        party.GetMoney(3 + silver);
        Play.Click("Tavern");
        Assert.Equal("Tavern", Play.Scene);
        return party;
    }

    static Tale GiveTale(Hero h, string skill = "Hiking")
    {
        // Each tale clears a challenge in the given skill and is worth 3, the fame gained and
        // stress lost in the boasting test.
        Tale t = new Tale(TALE_TYPE.CLEARED_CHALLENGE, skill, 3);
        h.tales.Add(t);
        return t;
    }

    [Fact]
    public void TheTavernGreetsAndShowsItsGuestsSilverAndFame()
    {
        Tavern(0, 2);
        Assert.Contains("making it easier to spend more tales by boasting.]", Narration);
        Assert.Contains("Silver: 2\nFame: 0", Play.Texts);
        Assert.Equal(new[] { "Juniper", "Thistle", "Ratatosk", "Peat", "Bramble", "Relax", "Leave" }, Play.Labels);
        Assert.Equal("tavern", Play.Find<AudioSource>("Music Player").clip.name);

        // At fame 4 the greeting is one of the bartender comments, not the boasting note shown at
        // fame 0.
        Tavern(4, 0);
        TavernManager tavern = Play.Find<TavernManager>("TavernManager");
        Assert.Contains(tavern.bartender_comments, c => Narration.Contains(c));
        Assert.DoesNotContain("[Note:", Narration);
    }

    [Fact]
    public void BoastingToAPairedMoodOrTheInnkeeperSpendsTheTaleForFame()
    {
        Party party = Tavern(0, 0, "Sorrel", "Thistle");
        Hero juniper = party.heroes[0];
        GiveTale(juniper);
        juniper.stress = 5;
        Play.Clicks("Sorrel", "Juniper", "Cleared challenge: Hiking");
        Assert.Equal(new[] { "Sorrel", "Thistle", "Innkeeper", "(Cancel)" }, Play.Labels.Take(4));
        // Sorrel's mood doesn't pair with Juniper's, so the boast fails and the tale is kept.
        Play.Click("Sorrel");
        Assert.Contains("Juniper bragged, but Sorrel wasn't impressed.", Narration);
        Assert.Single(juniper.tales);

        Play.Clicks("Cleared challenge: Hiking", "(Cancel)");
        Assert.Contains("Juniper chattered about the latest adventure.", Narration);
        Assert.Single(juniper.tales);

        Play.Clicks("Juniper", "Cleared challenge: Hiking", "Thistle");
        // Thistle's mood pairs, so the tale is spent: stress goes from 5 to 2, and both Juniper's
        // fame and the party's fame reach 3.
        Assert.Contains("Juniper boasted about clearing a challenge. (-3 Stress, +3 Fame.)", Narration);
        Assert.Empty(juniper.tales);
        Assert.Equal(3, juniper.fame);
        Assert.Equal(3, party.fame);
        Assert.Equal(2, juniper.stress);
        Assert.DoesNotContain("Cleared challenge: Hiking", Play.Labels);

        GiveTale(party.heroes[1], "Logic");
        // The Innkeeper takes the tale with no mood check, and its 3 fame brings the party to 6.
        Play.Clicks("Sorrel", "Cleared challenge: Logic", "Innkeeper");
        Assert.Equal(6, party.fame);
        Assert.Empty(party.heroes[1].tales);
        Assert.Equal("Fame: 6", Play.Find<Text>("Fame").text);
    }

    [Fact]
    public void MoodsPairBraveWithCarefulAndCalmWithCheerfulOnly()
    {
        Party party = Tavern(0, 0, "Sorrel");
        Hero juniper = party.heroes[0], sorrel = party.heroes[1];
        (MOOD, MOOD, bool)[] cases = {
            (MOOD.CALM, MOOD.CHEERFUL, true), (MOOD.CHEERFUL, MOOD.CALM, true), (MOOD.CAREFUL, MOOD.BRAVE, true),
            (MOOD.BRAVE, MOOD.BRAVE, false), (MOOD.CALM, MOOD.CAREFUL, false) };
        // Each case gives Juniper a fresh tale and sets both moods; the tale disappears only when
        // the moods pair. Clearing afterwards makes every case start with exactly one tale.
        foreach ((MOOD boaster, MOOD audience, bool pairs) in cases)
        {
            GiveTale(juniper);
            juniper.mood = boaster;
            sorrel.mood = audience;
            Play.Clicks("Juniper", "Cleared challenge: Hiking", "Sorrel");
            Assert.Equal(pairs, juniper.tales.Count == 0);
            juniper.tales.Clear();
        }
    }

    [Fact]
    public void ATeachingGuestOffersToRaiseTheTalesSkill()
    {
        Party party = Tavern(0, 0);
        Hero juniper = party.heroes[0];
        GiveTale(juniper);
        Play.Clicks("Juniper", "Cleared challenge: Hiking", "Ratatosk");
        // A teaching guest asks before the tale is spent; 97% is the chance for a hero with one
        // skill point.
        Assert.Equal("Spend this tale to raise your skill at Hiking? (97% success chance.)", Play.Find<Text>("Message").text);
        Assert.Equal("Ratatosk", Play.Find<Image>("Modal Image").sprite.name);
        Play.Click("No");
        Assert.Null(GameObject.Find("Modal Canvas"));
        Assert.Single(juniper.tales);
        Play.Click("Thistle");
        Assert.Contains("Juniper looked at Thistle", Narration);
        Play.Click("No");
        // Thistle doesn't teach and doesn't pair, so the tale only earns chatter and stays.
        Play.Clicks("Juniper", "Cleared challenge: Hiking", "Thistle");
        Assert.Contains("Juniper chattered about the latest adventure.", Narration);
        Assert.Single(juniper.tales);
        Play.Click("Thistle");
        Assert.Contains("Want me to join up with your group?", Play.Find<Text>("Message").text);
        Play.Click("No");

        // Peat teaches; with seed 1 the roll succeeds, Hiking reaches 2, the tale is spent and the
        // win sound plays.
        Play.Clicks("Juniper", "Cleared challenge: Hiking", "Peat", "Yes");
        Assert.Equal(2, juniper.GetSkill("Hiking"));
        Assert.Empty(juniper.tales);
        Assert.Equal("win", Play.Find<AudioSource>("Sound Player").playedOneShots.Last().name);
        // Standard error is captured while Peat is clicked without a tale, to check that no error
        // is logged.
        TextWriter stderr = Console.Error, log = new StringWriter();
        Console.SetError(log);
        Play.Click("Peat");
        Console.SetError(stderr);
        Assert.DoesNotContain("Error", log.ToString());
        Assert.Contains("Juniper looked at Peat", Narration);

        // Thirty-six more levels push the raise chance to 0, so the next lesson must fail.
        foreach (string s in new[] { "Charm", "Cooking", "Farming", "Flying", "Magic", "Logic" })
            for (int i = 0; i < 6; i++) juniper.RaiseSkill(s);
        GiveTale(juniper);
        GiveTale(juniper, "Charm");
        Play.Clicks("Juniper", "Cleared challenge: Hiking", "Peat", "Yes");
        Assert.Contains("Juniper had a tough time learning more", Narration);
        Assert.Equal(2, juniper.GetSkill("Hiking"));
        // The failed lesson still uses up the Hiking tale, leaving only the Charm tale.
        Assert.Equal("Charm", juniper.tales.Single().skill);
        Assert.Equal(new[] { "Cleared challenge: Charm" }, Play.Labels.Where(l => l.StartsWith("Cleared")));
        Assert.Equal("lose", Play.Find<AudioSource>("Sound Player").playedOneShots.Last().name);

        GiveTale(juniper, "Magic");
        // Magic is already at 6, so the lesson is refused and the Magic tale stays beside the
        // Charm tale.
        Play.Clicks("Juniper", "Cleared challenge: Magic", "Peat", "Yes");
        Assert.Contains("Junipers skill was already elite.", Narration);
        Assert.Equal(2, juniper.tales.Count);
    }

    [Fact]
    public void RecruitingNeedsFameForEachHeroAndRoomInTheParty()
    {
        Party party = Tavern(0, 0);
        Play.Click("Thistle");
        Assert.Contains("Want me to join up with your group?", Play.Find<Text>("Message").text);
        Play.Click("Yes");
        Assert.Equal(new[] { "Juniper", "Thistle" }, party.heroes.Select(h => h.name));
        Assert.Equal(new[] { "Juniper", "Thistle", "Ratatosk", "Peat", "Bramble", "Relax", "Leave" }, Play.Labels);

        Play.Click("Bramble");
        // With two heroes, Bramble needs fame 8: at fame 0 only the note shows and no dialog
        // opens.
        Assert.Contains("(Need 8 more fame.)", Narration);
        Assert.Null(GameObject.Find("Modal Canvas"));
        party.fame = 8;
        Play.Clicks("Bramble", "No");
        Assert.Equal(2, party.heroes.Count);
        Play.Clicks("Bramble", "Yes");
        Assert.Equal(3, party.heroes.Count);

        party.AddToParty(party.all_characters.First(h => h.name == "Sorrel"));
        party.fame = 100;
        Play.Click("Peat");
        // Peat's shipped role keeps him from joining. Setting him to RECRUITABLE reaches the size
        // check, and with four heroes there is no room.
        Assert.Contains("was too busy to say much.", Narration);
        party.all_characters.First(h => h.name == "Peat").role = CHARACTER_ROLE.RECRUITABLE;
        Play.Click("Peat");
        Assert.Contains("But we had no room for another hero in the party right now.", Narration);
        Assert.Equal(4, party.heroes.Count);
    }

    [Fact]
    public void RelaxCostsASilverAndEasesEveryonesStress()
    {
        Party party = Tavern(0, 1, "Sorrel");
        party.heroes[0].stress = 3;
        party.heroes[1].stress = 1;
        Play.Click("Relax");
        Assert.Equal(0, party.silver);
        // Relax spends the 1 silver; stress goes from 3 to 2 and from 1 to 0.
        Assert.Equal(new[] { 2, 0 }, party.heroes.Select(h => h.stress));
        Play.Click("Relax");
        Assert.Contains("We were out of money", Narration);
        // With no silver left, relaxing is refused and stress stays unchanged.
        Assert.Equal(new[] { 2, 0 }, party.heroes.Select(h => h.stress));
    }

    [Fact]
    public void LeaveGoesBackToTownAfterTheNarration()
    {
        Tavern(0, 0);
        // Screen.Click does not settle, so frames can be stepped to read the parting narration
        // before Town loads.
        Screen.Click("Leave");
        for (int i = 0; i < 10; i++) EngineLoop.Frame();
        Assert.Contains("We headed out at last.", Narration);
        Screen.Settle();
        Assert.Equal("Town", Play.Scene);
    }
}
