/*
 * On start, shows the party's portraits, records the active quest as completed and pays pending
 * quest silver into the party. It then summarizes silver and each hero's tale count in the
 * narration text. GetGoing moves on to the Town scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml.Serialization;

public class QuestOutroScreen : MonoBehaviour {
	public List<Image> hero_images;
	public Text quest_title;
	public Text narration;


	private QuestBook quest_book;
	// Use this for initialization
	void Start () {

		GameManager gm = GameObject.Find ("Game Manager").GetComponent<GameManager>();
		Party party = gm.party;

		// All four portrait slots are hidden first, then one is shown per hero. The party must
		// therefore have at most four members, and hero_images needs at least four entries.
		for (int i = 0; i < 4; i ++) {
			hero_images[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < party.heroes.Count; i++) {
			hero_images[i].gameObject.SetActive(true);
			hero_images[i].sprite = gm.portraits[party.heroes[i].name];
		}
		
		quest_book = GameObject.Find ("Quest Book").GetComponent<QuestBook>();
		party.just_returned = true;

		party.MarkQuestAsCompleted(quest_book.active_quest.name);

		string s = "Party's silver: " + party.silver.ToString();
		// Example: 20 silver and 15 pending gives "Party's silver: 20 + 15 = 35 SP".
		// pending_silver is then zeroed so the reward is not added twice.
		party.silver += quest_book.pending_silver;
		s += " + " + quest_book.pending_silver.ToString() + " = " + party.silver.ToString() + " SP\n";
		quest_book.pending_silver = 0;
		
		s += "Tales Collected:\n";
		for (int i = 0; i < party.heroes.Count; i++) {
			s += party.heroes[i].name + ": " + party.heroes[i].tales.Count.ToString () + "\n";
		}

		narration.text = s;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	// for the FORWARD button
	public void GetGoing() {
		SceneManager.LoadScene ("Town");
	}
}
