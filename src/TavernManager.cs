using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Basic overview:
///
/// Most of this works with a state system. Players:
/// 1. Select a hero (only their tales will be shown).
/// 2. Select if they want to brag or relax or talk to a guest.
/// 3. If the original hero, pick a tale and who to tell it to. Tell the tale.
/// 4. If the relax option, all heroes reduce their stress. But it costs silver.
/// 5. If the guest option, talk to the guest.
/// 
/// When we're done: stop bragging, go back to state #1 and let the player pick again.
/// </summary>
public class TavernManager : MonoBehaviour {

	// ------
	// INITIALIZATION OF VARIABLES
	// ------

	public List<string> bartender_comments;
	
	// private - so other scripts can't use these values

	GameManager gm;
	QuestBook quest_book;
	Quest quest;
	public Party party; // public for debug purposes
	SoundPlayer sound;
	MusicPlayer music;
	List<Hero> tavern_guests;
	TAVERN_STATE state;
	GameObject prefab_hero_display;
	public GameObject[] hero_displays;
	NarrationBox narrator;
	public Sprite mood_bg_good;
	public Sprite mood_bg_bad;
	public Button prefab_button;
	public GameObject panel_tales;
	Transform tf_tales_holder;
	public GameObject panel_tavern_guests;
	public GameObject prefab_tavern_guest_display;
	public GameObject panel_boast_list;
	Transform tf_boast_holder;
	public GameObject panel_tavern_actions;
	public Text money_counter;
	public Text fame_counter;
	ModalWindow modal_window;

	/// <summary>
	/// -1 means no guest selected. TalkToGuest sets it, and ConfirmRecruit uses it as an index into
	/// tavern_guests.
	/// </summary>
	int current_guest_being_talked_to = -1;

	/// <summary>
	/// Starts true so the first Update builds the whole UI.
	/// </summary>
	bool ui_dirty = true;

	// ------
	// END OF INITIALIZATION OF VARIABLES
	// ------

	/// <summary>
	/// Sets up the tavern by setting up the narration text and shuffling the possible guests
	/// into allowed guests (the current party members aren't allowed - duh - but also you
	/// might've bought some guests (like the monk and the moon hedgehog) in the shop.
	/// 
	/// The bartender says something that may be chat or may be how to play.
	/// </summary>
	void Start () {
		gm = GameObject.Find("Game Manager").GetComponent<GameManager>();
		party = gm.party;
		narrator = GameObject.Find("Narration Text").GetComponent<NarrationBox>();
		sound = GameObject.Find("Sound Player").GetComponent<SoundPlayer>();
		music = GameObject.Find("Music Player").GetComponent<MusicPlayer>();

		// Child index 2 depends on the panel hierarchy: the third child holds the buttons.
		// Reordering the children breaks this lookup.
		tf_tales_holder = panel_tales.transform.GetChild(2);
		tf_boast_holder = panel_boast_list.transform.GetChild(2);
		// GameObject.Find skips inactive objects, so Modal Canvas has to be active when the scene
		// starts; it is hidden right after.
		modal_window = GameObject.Find("Modal Canvas").GetComponent<ModalWindow>();

		// modal_window may or may not be there at this point
		modal_window.gameObject.SetActive(false);

		narrator.Clear();
		music.Play("tavern");
		string s = "The Fat Deer Tavern was open late for adventurers returning with too much silver and not enough alcohol.";
		// Zero fame is taken as a first visit and shows the how-to-play notes. Any other fame
		// picks one bartender remark, so bartender_comments must not be empty.
		if (party.fame != 0) {
			s+= " " + bartender_comments[Random.Range(0,bartender_comments.Count)];
			narrator.Say(s);
		} else {
			narrator.Say(s);
			narrator.Say("[Note: On this unfinished tavern screen, you spend tales from adventuring. Click on a party member to see what tales they currently have, then click on a target's name. If their mood is compatible with the boaster's (Brave vs. Calm, Careful vs. Cheerful) you'll get fame and reduce your stress! You don't have other party members? Click on one of the guests to see if they'll join you.]");
			narrator.Say("[What if you want to improve your skills? Click on one of your tales, then click on the portrait (not name) of a tavern guest who's a teacher. In this demo, only Ratatosk and Peat qualify. You'll have a chance to raise whatever skill you used to earn that tale.]");
			narrator.Say("[You can also pay 1 SP to hang out and relax, which reduces everypony's stress and randomly changes party members' moods, making it easier to spend more tales by boasting.]");
		} // closes if/else - show intro text if no fame (i.e. haven't played yet)

		// everybody's mood in the party starts off good
		foreach (Hero h in party.heroes) h.mood_good = true;
		
		// UpdateTavernGuestUI's sibling UpdateTavernUI indexes party.heroes with this, so the
		// party needs at least one hero.
		party.active_hero = 0; // if -1, show no tales and you can't do anything

		// Guests must be picked before the first UI rebuild, which reads tavern_guests.
		PickTavernGuests(); // pick which guests show up

		ui_dirty = true;
	} // closes Start()

	/// <summary>
	/// Figure out which guest heroes will be allowed.
	/// 
	/// Step 1: Put any possible guests in a "free" list.
	/// Step 2: Loop 4 times, picking from there if present.
	/// 
	/// The player will choose between them.
	/// </summary>
	void PickTavernGuests () {
		int n = 0;
		List<Hero> potential_guests = new List<Hero>();
		// Created before the early return, so tavern_guests is an empty list, not null, when
		// nobody is free.
		tavern_guests = new List<Hero>();

		Debug.Log(party.all_characters.Count);

		// Only characters outside the party can appear as guests.
		foreach (Hero h in party.all_characters) {
			if (!h.in_party) potential_guests.Add(h);
		}

		Debug.Log("# potential guests: " + potential_guests.Count);

		// Should never happen, but a "safety" on the following "while" loop:
		if (potential_guests.Count == 0) return;

		// Picks without replacement, so no guest appears twice. After the nth guest the loop stops
		// with chance n×10%. With a large enough pool that gives one guest 10%, two 18%, three
		// 21.6% and four 50.4%.
		while (n<4) {
			int r = Random.Range(0,potential_guests.Count);
			Hero h = potential_guests[r];
			potential_guests.RemoveAt(r);
			tavern_guests.Add(h);
			n++;
			Debug.Log("Added: " + h.name);

			// Chance of exactly 1 at first, then +10% for each extra guest.
			if (Random.Range(0,100)<n*10) break;
			if (potential_guests.Count == 0) break;
		} // closes while not at 4

		Debug.Log(tavern_guests.Count);
	} // closes PickTavernGuests()

	/// <summary>
	/// See which tavern guests are present and what kind of skills they have.
	/// </summary>
	void UpdateTavernGuestUI () {
		// Destroy takes effect at the end of the frame, so old displays are gone before the new
		// ones render.
		DestroyChoiceButtons(panel_tavern_guests);
		if (tavern_guests.Count == 0) return;

		for (int n=0; n<tavern_guests.Count; n++) {
			Hero h = tavern_guests[n];
			GameObject e = GameObject.Instantiate(prefab_tavern_guest_display, transform.position, transform.rotation);
			e.transform.SetParent(panel_tavern_guests.transform);

			// All UI interactive elements of Tavern Guest prefab:
			Transform tg = e.transform.GetChild(0);
			Image img_hero = tg.GetChild(0).GetComponent<Image>();
			Transform game_obj_for_others = tg.GetChild(1);
			Text name = game_obj_for_others.GetChild(1).GetComponent<Text>();
			name.text = h.name;
			img_hero.sprite = gm.portraits[h.name];
			Button b = e.transform.GetChild(1).GetComponent<Button>();

			// temp gives each listener its own copy. The for loop shares one n, so capturing n
			// would hand every button its final value.
			int temp = n;
			b.onClick.AddListener( () => {
				TalkToGuest(temp);
			} );
		} // closes for n
	} // closes UpdateTavernGuestUI

	/// <summary>
	/// Displays the heroes and their stuff, plus the top info for Silver and Fame.
	/// </summary>
	void UpdatePartyUI () {
		money_counter.text = "Silver: " + party.silver.ToString();
		fame_counter.text = "Fame: " + party.fame.ToString();

		// Every display is hidden, then one is shown per hero, so hero_displays needs as many
		// entries as the largest party (four).
		foreach (GameObject g in hero_displays) g.SetActive(false);
		for (int n=0; n<party.heroes.Count; n++) {
			GameObject ui_hero = hero_displays[n];
			ui_hero.SetActive(true); // inactive = does not show
			// Child indices follow the hero display prefab layout.
			Transform portrait_panel = ui_hero.transform.GetChild(1);
			Image img_hero_bg = portrait_panel.GetComponent<Image>();
			Image img_hero = portrait_panel.GetChild(0).GetComponent<Image>();
			Transform game_obj_for_others = portrait_panel.GetChild(1);
			GameObject active_hero = game_obj_for_others.GetChild(0).gameObject;
			Text name = game_obj_for_others.GetChild(1).GetComponent<Text>();
			Text skills = ui_hero.transform.GetChild(0).GetComponent<Text>();
			Transform health = ui_hero.transform.GetChild(2);
			Transform stress = ui_hero.transform.GetChild(3);
			Slider health_slider = health.GetComponent<Slider>();
			Slider stress_slider = stress.GetComponent<Slider>();
			Text health_readout = health.GetChild(3).GetComponent<Text>();
			Text stress_readout = stress.GetChild(3).GetComponent<Text>();

			Hero h = party.heroes[n];
			name.text = h.name;
			skills.text = h.ListSkills() + "\n" + h.ShowMood();
			img_hero.sprite = gm.portraits[h.name];
			img_hero_bg.sprite = h.mood_good ? mood_bg_good : mood_bg_bad;
			active_hero.SetActive(n == party.active_hero);
			// maxValue is set before value because a Slider clamps value to its current range.
			health_slider.maxValue = h.health_max;
			stress_slider.maxValue = h.stress_max;
			health_slider.value = h.health;
			stress_slider.value = h.stress;
			health_readout.text = "Health: " + h.health.ToString() + "/" + h.health_max.ToString();
			stress_readout.text = "Stress: " + h.stress.ToString() + "/" + h.stress_max.ToString();
		} // closes for
	} // closes UpdatePartyUI()

	void DestroyChoiceButtons (GameObject panel) {
		// Remove previous buttons.
		List<GameObject> to_delete = new List<GameObject>();
		// Children are collected first so the transform's child list isn't changed while it is
		// being enumerated.
		foreach (Transform t in panel.transform) {
			to_delete.Add(t.gameObject);
		} // closes foreach
		foreach(GameObject s in to_delete) Destroy(s);
	} // closes DestroyChoiceButtons()

	void UpdateTavernUI () {
		panel_tales.SetActive(true);
		DestroyChoiceButtons(tf_tales_holder.gameObject);

		// active_hero must be a valid index here; -1 would throw.
		Hero h = party.heroes[party.active_hero];
		int n = h.tales.Count;
		
		for (int i=0; i<n; i++) {
			Tale t = h.tales[i];
			Button b = MakeButtonForTale(tf_tales_holder.gameObject, t);
			// Tale indices go stale once a tale is spent; the handlers that spend one set ui_dirty
			// so these buttons are rebuilt.
			int temp = i;
			b.onClick.AddListener( () => { StartBoasting(temp); } );
		} // closes for tales
	} // closes UpdateTavernUI()

	void UpdateUI () {
		UpdatePartyUI();
		UpdateTavernUI();
		UpdateTavernGuestUI();
	} // closes UpdateUI()

	// Update is called once per frame
	void Update () {
		if (ui_dirty) {
			// At most one rebuild per frame, however many handlers set the flag.
			ui_dirty = false;
			UpdateUI();
		} // closes if ui_dirty
	} // closes Update


	/// <summary>
	/// Handles the list of heroes to take tales from for a boast.
	/// </summary>
	public void SelectHero (int n) {
		// n must index party.heroes; the tale list is rebuilt from it on the next frame.
		party.active_hero = n;
		panel_tales.SetActive(true);
		panel_tavern_actions.SetActive(true);
		panel_boast_list.SetActive(false);
		ui_dirty = true;
	} // closes SelectHero()

	/// <summary>
	/// Handles the (fake) telling of the boast.
	/// </summary>
	public void StartBoasting (int tale_number) {
		// While in BOASTING, clicking a guest offers teaching instead of recruiting.
		SetState(TAVERN_STATE.BOASTING);

		panel_tales.SetActive(false);

		panel_tavern_actions.SetActive(false);
		panel_boast_list.SetActive(true);

		Hero h = party.heroes[party.active_hero];
		Tale t = h.tales[tale_number];
		// The chosen tale is kept on the hero so Boast or ConfirmLearnSkill can spend it after the
		// next click.
		h.last_tale_considered = t;

		// Make a list of other possible Heroes plus Player to hear the tale.
		DestroyChoiceButtons(tf_boast_holder.gameObject);

		// Make the list of names of PCs here, excluding the current hero.
		panel_boast_list.SetActive(true);
		for (int n=0; n<party.heroes.Count; n++) {
			// A hero can't be the audience for their own tale.
			if (n == party.active_hero) continue;
			int temp = n;
			Button b = MakeButtonForHero(tf_boast_holder.gameObject, n);
			b.onClick.AddListener( () => { Boast(temp); } );
		} // closes for n

		// Add the tavern keeper
		Button c = MakeButtonForHero(tf_boast_holder.gameObject, -1);
		// -1 stands for the innkeeper in both Boast and MakeButtonForHero.
		c.onClick.AddListener( () => { Boast(-1); } );

		// Add cancel
		MakeButtonForCancel(tf_boast_holder.gameObject);

	} // Closes StartBoasting()

	/// <summary>
	/// "Fakes" the boast with a bit of text and adjusts stress based on mood.
	/// </summary>
	public void Boast (int target_audience_number) {
		panel_boast_list.SetActive(false);
		Hero boaster = party.heroes[party.active_hero];
		Hero target = boaster; // default in case it's the player, which is tested next line
		Tale t = boaster.last_tale_considered;

		bool told_to_innkeeper = false;
		bool moods_same = false;
		
		// I accidentally broke the ability to tell stories where there wasn't someone to hear it,
		// this'll give you a shout-out contrary to the mood rules.
		if (target_audience_number == -1) { // bartender
			moods_same = true;
			told_to_innkeeper = true;
		} else { // told to a PC
			target = party.heroes[target_audience_number];
			// Only opposite pairs match: Brave with Careful, Calm with Cheerful. Equal moods never
			// match, and any other mood leaves moods_same false.
			switch(boaster.mood) {
				case MOOD.BRAVE: if (target.mood == MOOD.CAREFUL) moods_same=true; break;
				case MOOD.CAREFUL: if (target.mood == MOOD.BRAVE) moods_same=true; break;
				case MOOD.CALM: if (target.mood == MOOD.CHEERFUL) moods_same=true; break;
				case MOOD.CHEERFUL: if (target.mood == MOOD.CALM) moods_same=true; break;
			} // closes switch() on boaster.mood
		} // closes if/else telling to player or anyone else
		
		// The innkeeper always accepts but eases only 1 stress. A matching hero eases 3.
		if (moods_same) {
			// Show the story being told, give awe (fame) to boaster and fame.
			int stress_reduced = told_to_innkeeper ? 1 : 3;
			boaster.ReduceStress(stress_reduced);
			
			// Display the story part.
			string msg = boaster.name + " boasted about ";
			switch(t.tale_type) {
				case TALE_TYPE.HELPED: msg += "helping out at a key moment."; break;
				case TALE_TYPE.CRIT_SUCCESS: msg += "scoring a critical success."; break;
				case TALE_TYPE.CRIT_FAIL: msg += "failing amusingly."; break;
				case TALE_TYPE.CLEARED_CHALLENGE: msg += "clearing a challenge."; break;
			} // closes switch() on tale type
			msg += " (-" + stress_reduced.ToString() + " Stress, +" + t.awe.ToString() + " Fame.)";
			narrator.Say(msg);

			// Grant fame to the boaster here, and all PCs present (including boaster).
			boaster.GetFame(t.awe);
			// Recruiting checks the party's fame total, which this call raises.
			party.GetFame(t.awe); // will reward fame to all PCs present
			Debug.Log("Tale's awe: " + t.awe.ToString());

			// A tale is spent only on a successful boast. On a failed one, the hero keeps it and
			// last_tale_considered stays set.
			boaster.tales.Remove(t);
			boaster.last_tale_considered = null;

			// Check for mood change, which may stack.
			bool change_moods = boaster.MaybeChangeMood();
			// Mood changes are checked for the boaster and then for a hero audience, so both can
			// change in one boast.
			if (change_moods == true) narrator.Say(boaster.name + " felt " + boaster.GetMoodText() + ".");
			if (!told_to_innkeeper) {
				change_moods = target.MaybeChangeMood();
				if (change_moods == true) narrator.Say(target.name + " felt " + target.GetMoodText() + ".");
			} // closes if no need for innkeeper's comment

		} else { // boasting mood doesn't match audience mood.
			narrator.Say(boaster.name + " bragged, but " + target.name + " wasn't impressed.");
		} // hero's mood doesn't match

		// return to normal "pick a hero" stage.
		panel_tavern_actions.SetActive(true);
		panel_tales.SetActive(true);
		// Leaving BOASTING makes guest clicks go back to recruiting.
		SetState(TAVERN_STATE.PLAYER_TURN);
		ui_dirty = true;
		
	} // closes Boast

	/// <summary>
	/// Boasting has been cancelled, so back to Adventure Features panel and neutral.
	/// </summary>
	public void CancelBoast () {
		// The tale isn't spent; it stays in the hero's list.
		panel_boast_list.SetActive(false);
		panel_tavern_actions.SetActive(true);
		panel_tales.SetActive(true);
		narrator.Say(party.heroes[party.active_hero].name + " chattered about the latest adventure.");
		SetState(TAVERN_STATE.PLAYER_TURN);
	} // closes CancelBoast()
	
	/// <summary>
	/// Used for making the tale choice buttons for heroes.
	/// </summary>
	UnityEngine.UI.Button MakeButtonForTale (GameObject panel, Tale t) {
		UnityEngine.UI.Button b = GameObject.Instantiate(prefab_button,
			Vector3.zero,
			this.transform.rotation);
			b.transform.localPosition = Vector3.zero;
			b.name = "Button For Tale";

		string text = t.GetText(false);

		// Attach to the choice panel object
		b.transform.SetParent(panel.transform, false);
		b.GetComponentInChildren<Text>().text = text;

		return b;
	} // closes MakeButtonForTale()

	/// <summary>
	/// Used for making the selection buttons for party heroes.
	/// </summary>
	UnityEngine.UI.Button MakeButtonForHero (GameObject panel, int hero_number) {
		UnityEngine.UI.Button b = GameObject.Instantiate(prefab_button,
			this.transform.position,
			this.transform.rotation);

		if (hero_number != -1) {
			Hero h = party.heroes[hero_number];
			b.name = "Button For " + h.name;
			b.GetComponentInChildren<Text>().text = h.name;
		} else {
			b.name = "Innkeeper";
			b.GetComponentInChildren<Text>().text = "Innkeeper";
		} // closes if/else

		// Attach to the choice panel object
		b.transform.SetParent(panel.transform, false);

		return b;
	} // closes MakeButtonForHero()

	void MakeButtonForCancel (GameObject panel) {
		UnityEngine.UI.Button b = GameObject.Instantiate(prefab_button,
			this.transform.position,
			this.transform.rotation);

		b.name = "Cancel";
		b.GetComponentInChildren<Text>().text = "(Cancel)";
		
		// Attach to the choice panel object
		b.transform.SetParent(panel.transform, false);

		b.onClick.AddListener( () => { CancelBoast(); } );
	} // closes MakeButtonForCancel()

	/// <summary>
	/// Make everyone feel better, but it costs money. Randomly changes any hero's mood.
	/// </summary>
	public void Relax () {
		// When LoseMoney returns false, no stress or mood changes and the UI isn't refreshed.
		if (!party.LoseMoney(1)) {
			narrator.Say("We were out of money, so there was only so much relaxation we could do.");
			return;
		} // closes if no money

		string[] things_said_when_relaxing = { "We bought a round of drinks.",
			"We paid a bard to sing us a song.",
			"A round of snacks and conversation cheered us up.",
			"We played cards for a while.",
			"We debated the merits of wings versus horns.",
			"For a while we took our minds off the adventuring life and talked about family.",
			"We bantered about some of the old legends.",
			"We sat around with our hooves on the table until the barkeep got mad.",
		}; // closes things said when relaxing
		string thing_said_when_relaxing = things_said_when_relaxing[Random.Range(0,things_said_when_relaxing.Length)];
		narrator.Say(thing_said_when_relaxing);

		// Relax
		foreach (Hero h in party.heroes) h.ReduceStress(1);

		// Random mood change on one hero.
		Hero victim_of_cheering_up = party.heroes[Random.Range(0,party.heroes.Count)];
		bool mood_change = victim_of_cheering_up.MaybeChangeMood();
		if (mood_change == true) narrator.Say(victim_of_cheering_up.name + " felt " + victim_of_cheering_up.GetMoodText() + ".");
		ui_dirty = true;
	} // closes Relax()

	/// <summary>
	/// The player has decided to leave the tavern and go back to town, which leads off
	/// the next adventuring session.
	/// </summary>
	public void LeaveButtonPressed () {
		// Hiding the actions stops further presses during the delay.
		panel_tavern_actions.SetActive(false);
		narrator.Say("We headed out at last. Time for some more adventuring!");
		// Invoke finds the method by its name string, so renaming BackToTown breaks this with no
		// compile error.
		Invoke("BackToTown",3);
	} // closes LeaveButtonPressed()

	/// <summary>
	/// Triggers clicking the Leave button after the input delay (so you can read the narration).
	/// </summary>
	void BackToTown () {
		SceneManager.LoadScene("Town");
	} // closes BackToTown

	public void ConfirmLearnSkill() {
		Debug.Log("Confirm!");
		modal_window.CloseModalWindow();
		panel_tavern_actions.SetActive(true);
		panel_tales.SetActive(true);
		SetState(TAVERN_STATE.PLAYER_TURN);
		// Relies on active_hero and last_tale_considered still holding the values from
		// StartBoasting; only the modal comes in between.
		Hero h = party.heroes[party.active_hero];
		Tale t = h.last_tale_considered;
		string s = t.skill;
		int n = h.GetSkill(s);
		if (n==Hero.MAX_SKILL_LEVEL) {
			narrator.Say(h.name + "s skill was already elite.");
			return;
		} else {
			// Random.Range(0,100) gives 0 to 99. A 30% chance succeeds on 30 of 100 rolls, and 100
			// or more always succeeds.
			if (UnityEngine.Random.Range(0,100) < h.GetChanceToRaiseSkill()) {
				h.skills[s] = n+1;
				narrator.Say(h.name + "'s skill at " + s + " increased to " + (n+1).ToString() + "!");
				sound.Play("win");
				ui_dirty = true; // shows the updated skill list
			} else {
				narrator.Say(h.name + " had a tough time learning more, but at least got to relax a little.");
				sound.Play("lose");
				h.ReduceStress(1); // learning is stressful! but a little bit of a break from adventuring.
				ui_dirty = true; // removes the spent tale's button
			} // closes if/else failed to learn

		} // closes if/else skill is maxed already
		
		// Remove the tale either way.
		h.tales.Remove(t);
		h.last_tale_considered = null;

	} // closes ConfirmLearnSkill()

	public void CancelLearnSkill() {
		modal_window.CloseModalWindow();
		panel_tavern_actions.SetActive(true);
		panel_tales.SetActive(true);
		narrator.Say("\"No? All right, then.\"");
		SetState(TAVERN_STATE.PLAYER_TURN);
	} // closes CancelLearnSkill

	/// <summary>
	/// The player has clicked a confirmation button to agree to a new party member
	/// joining their adventures.
	/// </summary>
	public void ConfirmRecruit () {
		modal_window.CloseModalWindow();
		// The index was set in TalkToGuest just before the modal opened, and it must still point
		// at the same guest.
		Debug.Log("Recruited: " + tavern_guests[current_guest_being_talked_to].name);

		Hero h = tavern_guests[current_guest_being_talked_to];
		// in_party keeps this hero out of the guest pool the next time PickTavernGuests runs.
		h.in_party = true;
		party.heroes.Add(h);
		// Removing the guest shifts later indices; ui_dirty rebuilds the guest buttons so their
		// stored indices line up again.
		tavern_guests.RemoveAt(current_guest_being_talked_to);
		panel_tavern_actions.SetActive(true);
		ui_dirty = true; // shows the new portrait and removes them from the tavern guest list.

	} // closes ConfirmRecruit()

	/// <summary>
	/// The player cancels recruiting a hero.
	/// </summary>
	public void CancelRecruit () {
		modal_window.CloseModalWindow();
		panel_tavern_actions.SetActive(true);
		narrator.Say("\"No? All right, then.\"");
	} // closes CancelRecruit()

	/// <summary>
	/// Talks to a tavern guest: while boasting, a teaching guest may offer to raise a skill;
	/// otherwise a recruitable guest may join the party, and anyone else is too busy.
	/// </summary>
	/// <param name="i">Index of the tavern guest.</param>
	public void TalkToGuest (int i) {
			Debug.Log("TalkToGuest");
		panel_boast_list.SetActive(false);
		Hero h = tavern_guests[i];
		current_guest_being_talked_to = i;
		
		// The active hero does the talking and, while boasting, owns the tale that may be spent.
		Hero player = party.heroes[party.active_hero];

			for (int n=0; n<tavern_guests.Count; n++) {
				Debug.Log(tavern_guests[n].name);
			}

		// Boasting: guests may teach the skill behind the tale.
		if (state == TAVERN_STATE.BOASTING) {
				Debug.Log("Tavern skill code");
			// Some NPCs are willing to teach skills
			if (h.tavern_skill == TAVERN_SKILL.TEACH) {
				Debug.Log("Teach!");
				Tale t = player.last_tale_considered;
				string msg2 = h.name + " listened to the tale. \"Sounds like you could learn about " + t.skill + " from that experience.";
				msg2 += "Want to study this skill with me?\"";
				narrator.Say(msg2);
				int chance_to_raise_skill = player.GetChanceToRaiseSkill();
				string msg = "Spend this tale to raise your skill at " + t.skill + "? (" + chance_to_raise_skill.ToString() + "% success chance.)";
				modal_window.OpenModalWindow(ConfirmLearnSkill,CancelLearnSkill,msg,gm.portraits[h.name]);

			} else CancelBoast(); //closes the tavern skill check; others can't teach, so the boast ends

		// All others: current options for recruitable heroes:
		} else if (h.role == CHARACTER_ROLE.RECRUITABLE) {

			string msg = player.name + " looked at " + h.name + ", " + h.description + ", sizing ";
			msg += h.male ? "him " : "her ";
			msg += "up as a possible recruit.";
			narrator.Say(msg);
			// Four is the party cap, matching the four hero slots in the UI.
			if (party.heroes.Count == 4) {
				narrator.Say("But we had no room for another hero in the party right now.");
				return;
			}

			// Needs 8 fame for each hero beyond the first: a party of 1 needs 0, of 2 needs 8, of
			// 3 needs 16.
			int fame_needed = 8 * (party.heroes.Count-1);
			if (party.fame >= fame_needed) {

				msg = h.name + " was " + h.description + ". \"You look interesting. " + h.self_description;
				msg += " Want me to join up with your group?";
				modal_window.OpenModalWindow(ConfirmRecruit,CancelRecruit,msg,gm.portraits[h.name]);
			} else {
				msg = h.name + " was " + h.description + ". \"You look like you've got all the companions you can handle right now.' (Need ";
				msg += (fame_needed-party.fame).ToString() + " more fame.)";				
				narrator.Say(msg);
			} // closes if/else party isn't full
			
		// Dialog with side NPC isn't implemented yet, so show this.
		} else {
			string msg = player.name + " looked at " + h.name + ", " + h.description + ". ";
			msg += h.male ? "He " : "She ";
			msg += "was too busy to say much.";
			narrator.Say(msg);
		}
	} // closes TalkToGuest()

	/// <summary>
	/// The only place state is written.
	/// </summary>
	void SetState (TAVERN_STATE s) {
		state = s;
	} // closes SetState()

} // closes class Tavern Manager
