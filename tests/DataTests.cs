/*
 * Checks that the shipped data files load. It covers the Party's starting roster and full
 * character list. After the Title scene loads, it covers the quest prerequisite chains and the
 * choices and round counts of two challenges, read through the scene's QuestBook.
 */
using System.Linq;
using Xunit;

public class DataTests
{
    [Fact]
    public void QuestBookAndPartyLoadTheShippedFiles()
    {
        Party party = new Party();
        party.LoadAllCharacters();
        Assert.Equal(new[] { "Juniper" }, party.heroes.Select(h => h.name));
        Assert.Contains(party.all_characters, h => h.name == "Peat" && h.tavern_skill == TAVERN_SKILL.TEACH);

        // Title loads a scene first, since Play.Book finds the QuestBook on a scene object.
        Play.Title();
        QuestBook book = Play.Book;
        Assert.Equal(new[] { "The Lost Lamb" }, book.FetchQuest("The Bridge Toll").previous_quests);
        Assert.Equal(new[] { "The Lost Lamb", "The Bridge Toll" }, book.FetchQuest("The Hollow Tower").previous_quests);
        book.SetUpChallenge("meadow");
        Assert.Equal(new[] { "woods" }, book.active_challenge.choices);
        Assert.Equal(-1, book.active_challenge.rounds);
        book.SetUpChallenge("Woods");
        Assert.Equal(new[] { "river / Ford the river", "cliff" }, book.active_challenge.choices);
        Assert.Equal(4, book.active_challenge.rounds);
        Assert.Equal(2, book.chapter_texts.Count);
    }
}
