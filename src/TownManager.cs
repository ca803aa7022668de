/*
 * Runs the town screen. Start finds the game manager, quest book, audio players and UI objects by
 * scene name, then plays the town music. Update rebuilds the quest panel once whenever ui_dirty is
 * set: it clears old entries, shows completed quests and silver, and adds one entry per available
 * quest. Each entry's Start button tells the game manager which quest to start by its list index.
 * The other public methods pass button actions on to the game manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class TownManager : MonoBehaviour {
	GameManager gm;
	Party party;
	QuestBook quest_book;
	MusicPlayer music;
	SoundPlayer sound;

	public GameObject prefab_quest;
	public GameObject panel_quests;
	public Text party_info;

	/// <summary>
	/// Starts true so the first Update builds the panel.
	/// </summary>
	bool ui_dirty = true;
	void Start () {
		gm = GameObject.Find("Game Manager").GetComponent<GameManager> ();
		party = gm.party;
		quest_book = GameObject.Find("Quest Book").GetComponent<QuestBook> ();

		music = GameObject.Find("Music Player").GetComponent<MusicPlayer> ();
		sound = GameObject.Find("Sound Player").GetComponent<SoundPlayer> ();
		panel_quests = GameObject.Find ("Quests Panel");
		party_info = GameObject.Find ("Party Info Text").GetComponent<Text>();

		music.Play ("town");
	}

	void Update () {
		if (ui_dirty) {
			ui_dirty = false;
			UpdateAvailableQuests ();
		}
	}
		
	void UpdateAvailableQuests() {
		Debug.Log ("Upating available quests display.");

		// Children are copied to a list first, so the loop over the panel's transform does not
		// also destroy its entries.
		List<GameObject> children = new List<GameObject> ();
		foreach (Transform child in panel_quests.transform) {
			children.Add (child.gameObject);
		}
		foreach (GameObject child in children) {
			Destroy (child);
		}

		party_info.text = "Quests Completed: " + party.quests_completed;
		party_info.text += "\nSilver: " + party.silver;

		Debug.Log (" Number of available quests: " + party.available_quests.Count);
		for (int i = 0; i < party.available_quests.Count; i++) {
			Quest q = quest_book.FetchQuest (party.available_quests [i], string.Empty);
			GameObject c = Instantiate (prefab_quest, transform.position, transform.rotation);
			c.transform.SetParent (panel_quests.transform);
			c.transform.Find ("Name").GetComponent<Text> ().text = q.name;
			c.transform.Find ("Description").GetComponent<Text> ().text = q.description;
			c.transform.Find ("Difficulty").GetComponent<Text> ().text = "Difficulty: " + q.difficulty;

			GameObject start_quest = c.transform.Find ("Start").gameObject;
			start_quest.name = q.name;

			// Set start quest callbacks.
			Button d = start_quest.GetComponent<Button> ();
			// Each button captures its own copy of i. Capturing i itself would give every button
			// the loop's final value, which is 3 after showing three quests.
			int temp = i;
			d.onClick.AddListener (() => gm.StartQuest (temp));
		}
	}

	public void GoToTavern() {
		gm.GoToTavern ();
	}

	public void GoToHealer() {
		gm.GoToHealer ();
		// Marks the panel stale so the next Update redraws the party info and quests after
		// healing.
		ui_dirty = true;
		sound.Play ("heal");
	}

	public void Save() {
		gm.Save ();
	}

	public void Load() {		
		gm.Load ();
	}

	public void Quit() {
		Application.Quit ();
	}
}
