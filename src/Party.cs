/*
 * Tracks the adventuring group: who is in it, whose turn it is, silver, fame, and which quests and
 * challenges are done. LoadAllCharacters builds every Hero from the Characters XML resource and
 * puts main characters straight into the party. During a challenge, StartRound clears each hero's
 * per-round flags. Together with CycleToNextHero, it moves active_hero to the next hero who is
 * neither knocked out nor done acting.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Object = System.Object;

[Serializable]
public class Party {
	/// <summary>
	/// heroes is the current party; all_characters holds every loaded character, party members
	/// included.
	/// </summary>
	public List<Hero> heroes;
	public List<Hero> all_characters;
	/// <summary>
	/// Index into heroes of the hero whose turn it is.
	/// </summary>
	public int active_hero = 0;
	public int quest_progress = 0;
	public int quests_completed = 0;
	public int silver = 0;
	public int fame = 0;
	public List<string> available_quests;
	public List<string> completed_quests;
	public List<string> completed_challenge_names;
	public List<string> chapter_texts_seen;
	public bool just_returned = true;


	public Party() {
		available_quests = new List<string>();
		completed_quests = new List<string>();
		completed_challenge_names = new List<string>();
		chapter_texts_seen = new List<string>();
		heroes = new List<Hero>();
		all_characters = new List<Hero>();
	}

	/// <summary>
	/// Loads a TextAsset by its Resources path and parses it, so the asset must exist and hold
	/// well-formed XML.
	/// </summary>
	private XmlDocument LoadXML(string filename) {
		// For *BUILDS*, XML files have to be in a Resources folder.
		
		string xmlStr;
		TextAsset xml_text_resource = (TextAsset)Resources.Load(filename);
		xmlStr = xml_text_resource.text;
		
		// Create a new XmlDocument and load the XML string
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(xmlStr);
		return xmlDoc;
	}
	
	// convenience function useful for loading category values
	private int XMLGetInt(XmlNode node) {
		// An empty element reads as 0. Any other text goes to int.Parse, which throws on
		// non-numeric content.
		string node_value = node.InnerXml;
		if (node_value == string.Empty) {
			return 0;
		}
		return int.Parse (node_value);
	}

	public void LoadAllCharacters() {
		//now read the xml document
		XmlDocument xmldoc = LoadXML("Characters");
		XmlNode docelement = xmldoc.DocumentElement;
		XmlNodeList nodelist = docelement.SelectNodes("character");

		//iterate through the nodelist using foreach-loop for ex.:
		foreach (XmlNode node in nodelist) {
			// Every character element needs a name attribute and role, race, sex, mood, talent,
			// description, self_description and tavern_skill children. An element with an empty
			// name is skipped.
			var character_id = node.Attributes.GetNamedItem("name").Value;
			if (character_id == string.Empty) {
				continue;
			}

			XmlNode role_node = node.SelectSingleNode("role");
			string role_text = role_node.InnerXml;
			
			XmlNode race_node = node.SelectSingleNode("race");
			string race = race_node.InnerXml;

			XmlNode sex_node = node.SelectSingleNode("sex");
			string sex_text = sex_node.InnerXml;
			
			XmlNode mood_node = node.SelectSingleNode("mood");
			string mood = mood_node.InnerXml;

			XmlNode talent_node = node.SelectSingleNode("talent");
			string talent = talent_node.InnerXml;
			
			XmlNode description_node = node.SelectSingleNode("description");
			string description = description_node.InnerXml;

			XmlNode self_description_node = node.SelectSingleNode("self_description");
			string self_description = self_description_node.InnerXml;

			Hero h = new Hero(character_id, role_text, race, mood, 
			                  talent, description, self_description);
			h.description = description;
			h.self_description = self_description;
			// Any sex text other than "male", in any letter case, sets male to false.
			h.male = sex_text.ToLower() == "male";

			// Main characters start out in the party.
			if (role_text == "main") {
				AddToParty(h);
			}

			XmlNode tavern_skill_node = node.SelectSingleNode("tavern_skill");
			string tavern_skill = tavern_skill_node.InnerXml;
			// Only "teach" and "rumor" set a tavern skill; anything else leaves the enum's default
			// value.
			switch (tavern_skill) {
			case "teach": 
				h.tavern_skill = TAVERN_SKILL.TEACH;
				break;
			case "rumor":
				h.tavern_skill = TAVERN_SKILL.RUMOR;
				break;
			default:
				break;
			}

			all_characters.Add(h);
		}
	}

	public void AddToParty(Hero h) {
		heroes.Add(h);
		h.in_party = true;
	}

	public void RemoveFromParty(Hero h) {
		heroes.Remove(h);
		h.in_party = false;
	}

	public bool StartRound() {
		// returns FALSE if all heroes are now KO'ed or have already acted.
		foreach (Hero h in heroes) {
			// Clearing helper drops last round's assistance before anyone acts again.
			h.has_acted = false;
			h.helper = null;
		}
		active_hero = 0;
		return CycleToNextHero();
	}

	/// <summary>
	/// Scans at most heroes.Count slots starting at active_hero, wrapping to 0, and leaves
	/// active_hero on the first hero able to act. Example with three heroes where hero 1 has acted
	/// and active_hero is 1: hero 1 fails, backup drops to 2, then hero 2 qualifies. The list must
	/// be non-empty and active_hero must be inside it.
	/// </summary>
	public bool CycleToNextHero() {
		// returns false if no heroes are available.
		int backup = heroes.Count;
		while (true) {
			Hero h = heroes[active_hero];
			if (!h.ko && !h.has_acted) {
				// found one!
				return true;
			}
			backup--;
			if (backup == 0) {
				// couldn't find anyone that can act.
				return false;
			}
			active_hero++;
			if (active_hero == heroes.Count) {
				active_hero = 0;
			}
		}
	}

	public void GetMoney(int n) {
		silver += n;
	}
	
	/// <summary>
	/// All or nothing: when silver is short, nothing is deducted.
	/// </summary>
	public bool LoseMoney(int n) {
		if (n > silver) {
			return false;
		} else {
			silver -= n;
			return true;
		}
	}

	public void GetFame(int n) {
		fame += n;
	}
	
	public void ResetMoods() {
		foreach (Hero h in heroes) {
			h.mood = h.default_mood;
			h.mood_good = true;
		}
	}

	public void MarkQuestAsCompleted(string name) {
		// Duplicates are not checked, and removing a name that is not available does nothing.
		completed_quests.Add(name);
		available_quests.Remove(name);
	}

	public bool HasQuestBeenDone(Quest q) {
		return this.completed_quests.Contains(q.name);
	}

	public void MarkChallengeAsCompleted(string challenge_name) {
		completed_challenge_names.Add(challenge_name);
	}

	public bool HasChallengeBeenDone(Challenge c) {
		// Lookup is by name, so challenges that share a name count as one.
		return completed_challenge_names.Contains(c.name);
	}

}
