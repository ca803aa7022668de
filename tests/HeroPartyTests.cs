/*
 * Unit tests for Hero and Party rules, run without loading a scene: stress and mood flips, rest,
 * skill levels and raise chances, helper bonus, silver and turn order. Test parallelization is
 * turned off for the assembly, so tests that seed the shared Random or load scenes don't overlap.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HeroPartyTests
{
    static Hero NewHero(string name = "Tester", string talent = "") => new Hero(name, "recruitable", "unicorn", "calm", talent);

    [Fact]
    public void StressAtMaximumKnocksOutBelowItTheMoodMayFlip()
    {
        Hero h = NewHero();
        Assert.Equal(h.name + " fainted!", h.TakeStress(h.stress_max));
        Assert.True(h.ko);
        Assert.Equal(h.stress_max, h.stress);

        // Seeding makes the 200 draws repeatable; the range 70 to 130 allows for the expected 50%
        // flip chance at stress 5.
        Random.InitState(1);
        int flips = 0;
        for (int i = 0; i < 200; i++)
        {
            Hero calm = NewHero();
            string msg = calm.TakeStress(5);
            if (!calm.mood_good)
            {
                flips++;
                Assert.Equal("Tester flipped moods to Depressed!", msg);
            }
            Assert.False(calm.ko);
            Hero steady = NewHero();
            steady.TakeStress(9, allow_flip: false);
            Assert.True(steady.mood_good);
        }
        Assert.InRange(flips, 70, 130); // 50% at stress 5
    }

    [Fact]
    public void RestOfZeroTakesTwoAndStressStopsAtZero()
    {
        Hero h = NewHero();
        h.stress = 5;
        // A rest of 0 still removes 2, so 5 becomes 3; the next rest of 7 would reach -4 but is
        // expected to stop at 0.
        h.ReduceStress(0);
        Assert.Equal(3, h.stress);
        h.ReduceStress(7);
        Assert.Equal(0, h.stress);
    }

    [Fact]
    public void TalentIsNormalizedStartsAtOneAndSkillsStopAtSix()
    {
        Hero h = NewHero(talent: "aLCHEMY");
        Assert.Equal("Alchemy", h.talent);
        Assert.Equal(1, h.GetSkill("Alchemy"));
        Assert.Equal(0, h.GetSkill("Magic"));
        for (int i = 0; i < 10; i++) h.RaiseSkill("Alchemy");
        Assert.Equal(Hero.MAX_SKILL_LEVEL, h.GetSkill("Alchemy"));
        Assert.Equal("Alchemy 6", h.ListSkills());
    }

    [Fact]
    public void ChanceToRaiseSkillFallsThreeAPointDownToZero()
    {
        Hero h = NewHero(talent: "Logic");
        // Only the level-1 talent gives 97; adding 5 Magic and 4 Science levels makes 10 points
        // and 70, which is 100 minus 3 per point.
        Assert.Equal(97, h.GetChanceToRaiseSkill());
        for (int i = 0; i < 5; i++) h.RaiseSkill("Magic");
        for (int i = 0; i < 4; i++) h.RaiseSkill("Science");
        Assert.Equal(70, h.GetChanceToRaiseSkill());
        foreach (string s in new[] { "Charm", "Cooking", "Farming", "Flying", "Hiking" })
            for (int i = 0; i < 6; i++) h.RaiseSkill(s);
        // Thirty more levels make 40 points, and 100 - 120 = -20 is expected to be held at 0.
        Assert.Equal(0, h.GetChanceToRaiseSkill());
    }

    [Fact]
    public void HelperBonusIsTwoFromSkillThreeOneBelowAndNoneWithout()
    {
        Hero helper = NewHero(talent: "Magic");
        Hero ally = NewHero("Ally");
        // A level-1 talent gives a bonus of 1, level 3 gives 2, and a skill the helper lacks gives
        // 0.
        Assert.Equal(1, helper.GetHelperBonus(ally, "Magic"));
        helper.RaiseSkill("Magic");
        helper.RaiseSkill("Magic");
        Assert.Equal(2, helper.GetHelperBonus(ally, "Magic"));
        Assert.Equal(0, helper.GetHelperBonus(ally, "Charm"));
    }

    [Fact]
    public void LoseMoneyRefusesMoreThanThePartyHas()
    {
        Party p = new Party();
        p.GetMoney(4);
        Assert.False(p.LoseMoney(5));
        Assert.Equal(4, p.silver);
        Assert.True(p.LoseMoney(4));
        Assert.Equal(0, p.silver);
    }

    [Fact]
    public void CycleToNextHeroSkipsKnockedOutAndActedHeroesAndSaysWhenNoneIsLeft()
    {
        Party p = new Party();
        for (int i = 0; i < 3; i++) p.AddToParty(NewHero("H" + i));
        p.heroes[0].ko = true;
        // The knocked-out hero at index 0 is skipped, so index 1 becomes active.
        Assert.True(p.StartRound());
        Assert.Equal(1, p.active_hero);
        p.heroes[1].has_acted = true;
        Assert.True(p.CycleToNextHero());
        Assert.Equal(2, p.active_hero);
        p.heroes[2].has_acted = true;
        Assert.False(p.CycleToNextHero());
    }
}
