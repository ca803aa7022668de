/*
 * Chapter text, the quests that trigger it and the quests it grants.
 */
using System.Collections.Generic;

public class StoryText {
	public string name;
	public string text;
	public List<string> quests_to_finish;
	public List<string> quests_granted;
}
