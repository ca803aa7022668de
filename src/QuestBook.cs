/*
 * Loads quests, challenges and story chapter texts once from XML resources, in a single object
 * that persists across scenes, and serves them by lookup. Quests are keyed by lowercased source_id
 * and name joined by a comma; challenges are keyed by lowercased id. StartQuest selects the active
 * quest and clears pending_silver. SetUpChallenge plays a fresh copy of a challenge template, so
 * templates stay unchanged between runs. The dictionaries must exist before the loaders fill them.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Object = System.Object;

public class QuestBook : MonoBehaviour {
	public List<Quest> quests_text;
	public List<Challenge> challenges_text;
	public Dictionary<string, Quest> quests;
	private Dictionary<string, Challenge> challenges; // lowercase id name as key
	public Quest active_quest;
	public Challenge active_challenge;
	/// <summary>
	/// Silver earned during the active quest. The outro screen pays it into the party, and
	/// StartQuest resets it.
	/// </summary>
	public int pending_silver;
	public Dictionary<string, StoryText> chapter_texts;
	public string chapter_text;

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

	private int XMLGetInt(XmlNode node) {
		string node_value = node.InnerXml;
		if (node_value == string.Empty) {
			return 0;
		}
		return int.Parse (node_value);
	}

	/// <summary>
	/// Static, so it survives scene loads: a second QuestBook destroys itself before loading
	/// anything.
	/// </summary>
	static bool this_object_created = false;
	
	void Awake(){
		if (this_object_created) {
			Destroy(this.gameObject);
		} else {	
			this_object_created = true;
			
			// keeps this game object persistent across scene changes
			DontDestroyOnLoad(this.gameObject);
			// LoadQuests only creates the empty dictionaries, so it must run first because
			// LoadQuestsNew writes into them.
			LoadQuests();
			LoadQuestsNew();
			LoadStoryChapterTexts();
		}
	}

	private void LoadStoryChapterTexts() {
		chapter_texts = new Dictionary<string, StoryText>();

		//now read the xml document
		XmlDocument xmldoc = LoadXML("Story");
		XmlNode docelement = xmldoc.DocumentElement;
		XmlNodeList nodelist = docelement.SelectNodes("text");
		
		//iterate through the nodelist using foreach-loop :
		foreach (XmlNode node in nodelist) {
			StoryText t = new StoryText();
			// Every text element needs an id attribute and a content child. An empty id skips the
			// element, and a repeated id replaces the earlier entry.
			t.name = node.Attributes.GetNamedItem("id").Value;
			if (t.name == string.Empty) {
				continue;
			}
			
			XmlNode content = node.SelectSingleNode("content");
			// Only leading newlines, tabs and carriage returns are stripped, so indentation spaces
			// stay.
			t.text = content.InnerXml.TrimStart(new char[]{'\n', '\t', '\r'});
			
			t.quests_to_finish = new List<string>();
			// Each trigger child adds a quest name to quests_to_finish and each quest child adds
			// one to quests_granted; either list may end up empty.
			XmlNodeList previous_quests = node.SelectNodes("trigger");
			foreach (XmlNode previous_node in previous_quests) {
				t.quests_to_finish.Add(previous_node.InnerXml);
			}
			
			t.quests_granted = new List<string>();
			XmlNodeList new_quests = node.SelectNodes("quest");
			foreach (XmlNode quest_node in new_quests) {
				t.quests_granted.Add(quest_node.InnerXml);
			}

			chapter_texts[t.name] = t;
		}

	}
	
	private void LoadQuestsNew() {
		//now read the xml document
		XmlDocument xmldoc = LoadXML("Quests");
		XmlNode docelement = xmldoc.DocumentElement;
		XmlNodeList nodelist = docelement.SelectNodes("quest");

		//iterate through the nodelist using foreach-loop :
		foreach(XmlNode node in nodelist) {
			// The id attribute is required and an empty id skips the element. The optional name
			// attribute falls back to the id.
			var quest_id = node.Attributes.GetNamedItem("id").Value;
			if (quest_id == string.Empty) {
				continue;
			}

			XmlNode name_node = node.Attributes.GetNamedItem("name");
			string quest_name = name_node != null ? name_node.Value : quest_id;

			Quest q = new Quest();
			q.name = quest_name;

			// The description, difficulty, min_fame and first_challenge children are required; an
			// empty difficulty or min_fame reads as 0.
			q.description = node.SelectSingleNode("description").InnerXml;
			q.difficulty = XMLGetInt(node.SelectSingleNode ("difficulty"));
			q.min_fame = XMLGetInt(node.SelectSingleNode ("min_fame"));

			XmlNode previous_node_list = node.SelectSingleNode("previous_quests");
			// Without a previous_quests container, a single previous_quest child is required. With
			// the container, any number of previous_quest children is allowed, including none.
			if (previous_node_list == null) {
				// load the old single-quest name.
				q.previous_quests.Add(node.SelectSingleNode ("previous_quest").InnerXml);
			} else {
				XmlNodeList previous_nodes = previous_node_list.SelectNodes("previous_quest");
				foreach (XmlNode previous_node in previous_nodes) {
					q.previous_quests.Add(previous_node.InnerXml);
				}
			}
			
			XmlNode first_challenge = node.SelectSingleNode("first_challenge");
			q.first_challenge = first_challenge.InnerXml;

			// source_id is not read from the XML, so the key is its initial value, a comma and the
			// lowercased name. Quests with the same name overwrite each other.
			var lookup_string = q.source_id.ToLower() + "," + q.name.ToLower();
			quests[lookup_string] = q;
		}
		Debug.Log ("# Quests loaded: " + quests.Count);

		//now read the xml document
		xmldoc = LoadXML("Challenges");
		docelement = xmldoc.DocumentElement;
		nodelist = docelement.SelectNodes("challenge");
		
		//iterate through the nodelist using foreach-loop :
		foreach (XmlNode node in nodelist) {
			var challenge_id = node.Attributes.GetNamedItem("id").Value;
			if (challenge_id == string.Empty) {
				continue;
			}
			
			XmlNode name_node = node.Attributes.GetNamedItem("name");
			// Unlike quests, challenges are stored under their id. The name, which
			// Party.HasChallengeBeenDone compares, falls back to the id.
			string challenge_name = name_node != null ? name_node.Value : challenge_id;

			Challenge c = new Challenge();
			c.name = challenge_name;
			c.description = node.SelectSingleNode("description").InnerXml;

			c.background_image = node.SelectSingleNode ("background_image").InnerXml;
			c.music = node.SelectSingleNode ("music").InnerXml;

			c.outro_text = node.SelectSingleNode ("outro_text").InnerXml;
			c.silver = XMLGetInt (node.SelectSingleNode("silver"));
			c.rounds = XMLGetInt (node.SelectSingleNode("rounds"));
			// An empty or 0 rounds element becomes -1, the unlimited marker.
			if (c.rounds == 0) { c.rounds = -1; }
			// Any text other than exactly "false", including an empty element, turns any_order on.
			c.any_order = node.SelectSingleNode("any_order").InnerXml != "false";
			c.tags_csv = node.SelectSingleNode("tags_csv").InnerXml;
			c.difficulty = XMLGetInt(node.SelectSingleNode ("difficulty"));

			c.steps = new List<ChallengeStep>();

			//iterate through the nodes in <steps>
			XmlNodeList steps_nodelist = node.SelectSingleNode("steps").SelectNodes("step");
			// Each step requires description, desc, skill, difficulty, attack_power and
			// attack_tactics children. The alternate_* fields are not read and keep their
			// defaults.
			foreach (XmlNode snode in steps_nodelist) {
				ChallengeStep cs = new ChallengeStep();
				cs.description = snode.SelectSingleNode("description").InnerXml;
				cs.desc = snode.SelectSingleNode("desc").InnerXml;
				cs.skill = snode.SelectSingleNode("skill").InnerXml;
				cs.difficulty = XMLGetInt(snode.SelectSingleNode("difficulty"));

				cs.attack_power = XMLGetInt(snode.SelectSingleNode("attack_power"));

				cs.attack_tactics = snode.SelectSingleNode("attack_tactics").InnerXml;

				c.steps.Add(cs);
			}

			//now iterate through the list of <choices>:
			c.choices = new List<string>();
			XmlNode choice_node_list = node.SelectSingleNode("choices");
			// A choices container takes precedence. Otherwise an optional single next element
			// gives one choice, and with neither the list stays empty.
			if (choice_node_list == null) {
				XmlNode next_challenge_node = node.SelectSingleNode("next");
				if (next_challenge_node != null) {
					c.choices.Add(next_challenge_node.InnerXml);
				}
			} else {
				XmlNodeList choice_nodes = choice_node_list.SelectNodes("choice");
				foreach (XmlNode choice_node in choice_nodes) {
					c.choices.Add (choice_node.InnerXml);
				}
			}

			var lookup_string = challenge_id.ToLower();
			challenges[lookup_string] = c;
		}
		Debug.Log ("# Challenges loaded: " + challenges.Count);
	}

	private void LoadQuests() {
		quests = new Dictionary<string, Quest>();
		challenges = new Dictionary<string, Challenge>();
	}
	
	/// <summary>
	/// Builds the same comma-joined lowercase key as the loader. An unknown quest makes the
	/// dictionary indexer throw KeyNotFoundException.
	/// </summary>
	public Quest FetchQuest(string name, string source = "") {
		var lookup_string = source.ToLower () + "," + name.ToLower ();
		return quests[lookup_string];
	}
	
	/// <summary>
	/// Unlike FetchQuest, a missing quest only logs an error and leaves active_quest and
	/// pending_silver as they were.
	/// </summary>
	public void StartQuest(string name, string source = "") {
		var lookup_string = source + "," + name;
		if (quests.ContainsKey (lookup_string.ToLower ())) {
			Debug.Log ("Active quest set: " + name);
			active_quest = quests[lookup_string.ToLower ()];
			pending_silver = 0;
		} else {
			Debug.LogError ("Couldn't find quest: " + source + ", " + name);
		}
	}

	/// <summary>
	/// Takes a challenge id, matched case-insensitively. The copy lets the active challenge record
	/// passed steps while the stored template stays fresh for the next run. An unknown id throws
	/// KeyNotFoundException.
	/// </summary>
	public void SetUpChallenge(string challenge_name) {
		var challenge_template = challenges[challenge_name.ToLower ()];
		Challenge c = challenge_template.GetCopy();

		Debug.Log ("Challenge loaded: " + challenge_name);
		active_challenge = c;
	}

}
