/*
 * Runs one quest in the adventure scene as a turn-based loop. Start finds the scene objects,
 * starts a default quest if none is active, sets up the first challenge and enters ROUND_START.
 * Update runs the entry action for each state change once, and redraws the party and challenge
 * panels whenever ui_dirty is set. Button handlers and methods delayed with Invoke drive the rest
 * of a round: heroes act, help, rally, rest or wait, and then HandleEnemyTurn and EndTurn run
 * before the next round. Passing every step leads to EndChallenge, which offers the next challenge
 * or ends the quest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AdventureManager : MonoBehaviour
{
    private GameManager gm;
    private QuestBook quest_book;
    private Quest quest;
    public Party party;
    private SoundPlayer sound;
    private MusicPlayer music;

    private GameObject prefab_hero_display;
    /// <summary>
    /// Indexed in step with party.heroes, so UpdatePartyUI needs at least as many displays as
    /// heroes, each with the same fixed child layout.
    /// </summary>
    public GameObject[] hero_displays;
    private GameObject challenge_panel;
    private GameObject challenge_steps_holder;
    public GameObject prefab_challenge_step;

    private NarrationBox narrator;

    public GameObject panel_actions;
    public GameObject panel_list;
    private GameObject choice_holder;
    public Button prefab_button;
    public GameObject panel_next_challenge_choice;
    public GameObject button_victory;
    public GameObject button_failure;
    public GameObject button_nextchallenge;

    // Backgrounds
    public Image background;
    public Sprite mood_bg_good;
    public Sprite mood_bg_bad;
    public List<Sprite> backgrounds;

    /// <summary>
    /// Only ROUND_START, HERO_CYCLE and HERO_PICKACTION have entry actions in Update; the other
    /// values do nothing there.
    /// </summary>
    private GAME_STATE state;
    private enum GAME_STATE
    {
        INTRO,
        ROUND_START,
        HERO_CYCLE,
        HERO_PICKACTION,
        HERO_PICKTARGET,
        DONE,
    }

    /// <summary>
    /// Any step that changes shown data sets this flag. Update clears it and redraws both panels in
    /// one pass, so several changes in one frame cost a single redraw.
    /// </summary>
    private bool ui_dirty = true;
    /// <summary>
    /// Starts true so the first Update runs the entry action of the state that Start set.
    /// </summary>
    private bool state_changed = true;


    void Start()
    {
        gm = GameObject.Find("Game Manager").GetComponent<GameManager>();
        party = gm.party;
        challenge_panel = GameObject.Find("Challenge Panel");
        challenge_steps_holder = GameObject.Find("Challenge Steps Holder");
        narrator = (GameObject.Find("Narration Text")).GetComponent<NarrationBox>();

        // The second child of the choice panel holds the branch buttons that EndChallenge clears
        // and refills.
        choice_holder = panel_next_challenge_choice.transform.GetChild(1).gameObject;

        quest_book = (GameObject.Find("Quest Book")).GetComponent<QuestBook>();
        sound = (GameObject.Find("Sound Player")).GetComponent<SoundPlayer>();
        music = (GameObject.Find("Music Player")).GetComponent<MusicPlayer>();

        // An empty quest name means no quest was picked before this scene loaded, so a test quest
        // is started to keep the scene playable.
        if (quest_book.active_quest.name == string.Empty)
        {
            Debug.Log("Unity is running in editor mode, directly from the adventure screen. Starting a default quest.");
            quest_book.StartQuest("Test", string.Empty);
        }
        else
        {
            Debug.Log("Starting an already specified quest.");
        }
        quest = quest_book.active_quest;

        Debug.Log("Starting a quest: " + quest.name);

        // Progress and moods are reset before the first challenge, so each quest starts from zero.
        party.quest_progress = 0;
        party.ResetMoods();

        panel_actions.SetActive(false);
        narrator.Clear();

        // The background and music lookups below read active_challenge, so the challenge must be
        // set up before them.
        quest_book.SetUpChallenge(quest_book.active_quest.first_challenge);
        string bg = quest_book.active_challenge.background_image;
        if (bg != string.Empty)
        {
            // The background field holds an index into the backgrounds list; for example, "2"
            // selects backgrounds[2]. A value that is not a number makes int.Parse throw.
            int bg_num = int.Parse(bg);
            background.sprite = backgrounds[bg_num];
        }
        string track = quest_book.active_challenge.music;
        if (track != string.Empty)
        {
            music.Play(track);
        }
        else
        {
            music.Play("adventure");
        }

        SetState(GAME_STATE.ROUND_START);
    }

    /// <summary>
    /// Rebuilds each hero card from party data using fixed child indices: 0 is the info text, 1 the
    /// portrait panel, 2 the health slider and 3 the stress slider.
    /// </summary>
    void UpdatePartyUI()
    {
        // Hiding every display first keeps slots beyond the current party size hidden when the
        // party is smaller.
        foreach (GameObject g in hero_displays)
        {
            g.SetActive(false);
        }
        for (int n = 0; n < party.heroes.Count; n++)
        {
            GameObject this_display = hero_displays[n];
            this_display.SetActive(true);

            Transform portrait_panel = this_display.transform.GetChild(1);
            Image background = portrait_panel.GetComponent<Image>();
            Image portrait = portrait_panel.GetChild(0).GetComponent<Image>();
            Transform active_panel = portrait_panel.GetChild(1);
            GameObject active_icon = active_panel.GetChild(0).gameObject;
            Text nametext = active_panel.GetChild(1).GetComponent<Text>();

            Text info = this_display.transform.GetChild(0).GetComponent<Text>();

            Transform health_panel = this_display.transform.GetChild(2);
            Transform stress_panel = this_display.transform.GetChild(3);
            Slider health_bar = health_panel.GetComponent<Slider>();
            Slider stress_bar = stress_panel.GetComponent<Slider>();
            Text health_text = health_panel.GetChild(3).GetComponent<Text>();
            Text stress_text = stress_panel.GetChild(3).GetComponent<Text>();

            Hero h = party.heroes[n];
            nametext.text = h.name;
            info.text = h.ListSkills() + "\n" + h.ShowMood();
            // The portraits dictionary is keyed by hero name and filled in GameManager.Reset; a
            // name with no entry makes the indexer throw.
            portrait.sprite = gm.portraits[h.name];

            background.sprite = h.mood_good ? mood_bg_good : mood_bg_bad;
            // Only the card of the hero whose turn it is shows the active icon.
            active_icon.SetActive(n == party.active_hero);

            health_bar.maxValue = h.health_max;
            stress_bar.maxValue = h.stress_max;

            health_bar.value = h.health;
            stress_bar.value = h.stress;

            health_text.text = "Health: " + h.health.ToString() + "/" + h.health_max.ToString();
            stress_text.text = "Stress: " + h.stress.ToString() + "/" + h.stress_max.ToString();
        }
    }

    /// <summary>
    /// The challenge panel children are 0 for the title, 1 for the description or outro text, and 2
    /// for the round counter.
    /// </summary>
    void UpdateChallengeUI()
    {
            challenge_panel.transform.GetChild(0).GetComponentInChildren<Text>().text = quest_book.active_challenge.name;
            if (quest_book.active_challenge.IsDone())
            {
                challenge_panel.transform.GetChild(1).GetComponent<Text>().text = quest_book.active_challenge.outro_text;
            }
            else
            {
                challenge_panel.transform.GetChild(1).GetComponent<Text>().text = quest_book.active_challenge.description;
            }
            int rounds = quest_book.active_challenge.rounds;
            // A value of -1 means no limit; EndTurn only counts rounds down when they are not -1.
            if (rounds == -1)
            {
                challenge_panel.transform.GetChild(2).GetComponent<Text>().text = "No Time Limit";
            }
            else
            {
                challenge_panel.transform.GetChild(2).GetComponent<Text>().text = "Rounds Left: " + quest_book.active_challenge.rounds.ToString();
            }

            // Step rows are rebuilt on every redraw, so the checkboxes always follow the current
            // passed and bypassed flags.
            DestroyChoiceButtons(challenge_steps_holder);
            foreach (ChallengeStep step in quest_book.active_challenge.steps)
            {
                GameObject challenge_step_display = Instantiate(prefab_challenge_step, transform.position, transform.rotation);
                challenge_step_display.GetComponentInChildren<Text>().text = step.description + " (" + step.skill + " " + step.difficulty.ToString() + ")";
                challenge_step_display.transform.SetParent(challenge_steps_holder.transform);
                // Mark passed ones
                Toggle checkbox = challenge_step_display.GetComponent<Toggle>();
                checkbox.isOn = step.passed || step.bypassed;
                // The checkbox only displays progress; players cannot toggle it.
                checkbox.interactable = false;
            }
    }

    void UpdateUI()
    {
        UpdatePartyUI();
        UpdateChallengeUI();
    }

    // Update is called once per frame
    void Update()
    {
        // Enter-state changes
        if (state_changed)
        {
            state_changed = false;
            // The flag is cleared before the switch, so each entry action runs once. A state set
            // inside an entry action runs on the next frame.
            switch (state)
            {
                case GAME_STATE.ROUND_START:
                    StateRoundStart();
                    break;

                case GAME_STATE.HERO_CYCLE:
                    StateHeroCycle();
                    break;

                case GAME_STATE.HERO_PICKACTION:
                    StateHeroPickAction();
                    break;
            }
        }

        // Update things like UI here
        if (ui_dirty)
        {
            ui_dirty = false;
            UpdateUI();
        }
    }

    /// <summary>
    /// Only records the new state; its entry action runs from Update, so handlers never re-enter
    /// state logic directly.
    /// </summary>
    void SetState(GAME_STATE s)
    {
        state = s;
        state_changed = true;
    }

    // -------------------
    // Game state changers
    // -------------------

    void StateRoundStart()
    {
        // When StartRound returns false the method stops here and sets no new state, so the loop
        // halts.
        bool alive = party.StartRound();
        if (!alive)
        {
            Debug.Log("Party has been defeated!");
            return;
        }
        ui_dirty = true;
        SetState(GAME_STATE.HERO_CYCLE);
    }

    void StateHeroCycle()
    {
        // StartChoiceForNextHero also calls this method directly, so a new turn is announced
        // without waiting a frame.
        narrator.Say(party.heroes[party.active_hero].name + "'s turn.");
        SetState(GAME_STATE.HERO_PICKACTION);
    }

    void StateHeroPickAction()
    {
        panel_actions.SetActive(true);
    }

    // -------------------
    // UI Buttons
    // -------------------

    public void ActButtonPressed(bool striving = false)
    {
        // Stored on the hero so AttackChallenge can add +2 to the roll and FailChallenge can raise
        // the stress taken from 2 to 4.
        party.heroes[party.active_hero].striving = striving;
        // Setup options
        DestroyChoiceButtons(panel_list);
        panel_actions.SetActive(false);
        panel_list.SetActive(true);

        // n counts every step, including skipped ones, so each button's index matches the step's
        // position in steps.
        int n = 0;
        foreach (ChallengeStep step in quest_book.active_challenge.steps)
        {
            if (!step.passed && !step.bypassed)
            {
                MakeButtonForChallengeStep(panel_list, n, step.desc, step.skill, step.difficulty);
            }
            ++n;
        }
        MakeButtonForCancel(panel_list);
    }

    public void HelpButtonPressed()
    {
        // Pick valid allies - after action, not already helping someone, isn't KO'd
        panel_actions.SetActive(false);
        panel_list.SetActive(true);
        DestroyChoiceButtons(panel_list);
        // Set up choice buttons
        
        for (int n = 0; n < party.heroes.Count; ++n)
        {
            Hero h = party.heroes[n];
            // A helper must be another hero who has not acted, is not already helping, and is not
            // knocked out.
            if (n == party.active_hero || h.has_acted || h.helper != null || h.ko)
            {
                continue;
            }
            // Copying n into a local made inside the loop gives each listener its own hero; a
            // for-loop variable is shared by every closure.
            int temp = n;
            Button b = MakeButtonForHero(panel_list, n);
            b.onClick.AddListener(() => { PickAllyToHelp(temp); });
        }
        
        MakeButtonForCancel(panel_list);
    }

    public void RestButtonPressed()
    {
        narrator.Say(party.heroes[party.active_hero].name + " takes a break.");
        // Resting counts as acting: StartChoiceForNextHero marks this hero as done.
        party.heroes[party.active_hero].ReduceStress(0);
        ui_dirty = true;
        StartChoiceForNextHero();
    }

    public void WaitButtonPressed()
    {
        // Moves the active index forward and wraps it; with 3 heroes, index 2 goes back to 0.
        // Passing false leaves has_acted unset for the waiting hero.
        party.active_hero += 1;
        if (party.active_hero == party.heroes.Count)
        {
            party.active_hero = 0;
        }
        StartChoiceForNextHero(false);
    }

    public void RallyButtonPressed()
    {
        // Pick any other ally who isn't KO'd
        // Set up choice buttons
        panel_actions.SetActive(false);
        panel_list.SetActive(true);
        DestroyChoiceButtons(panel_list);
        for (int n = 0; n < party.heroes.Count; ++n)
        {
            Hero h = party.heroes[n];
            // Unlike helping, rallying accepts allies who have already acted; only the hero itself
            // and knocked-out allies are excluded.
            if (n == party.active_hero || h.ko)
            {
                continue;
            }
            Button b = MakeButtonForHero(panel_list, n);
            int temp = n;
            b.onClick.AddListener(() => { PickAllyToRally(temp); });
        }
        
        MakeButtonForCancel(panel_list);
    }

    // -------------------------
    // Challenge Progress Methods
    // -------------------------

    void AttackChallenge(Hero hero, int which_step, string skill)
    {
        // Get the base skill points
        int skill_points = hero.GetSkill(skill);
        // +1 when the skill's mood matches the hero's mood and that mood is good, -1 when it
        // matches and is bad, otherwise 0.
        int mood_pts = 0;
        ChallengeStep cs = quest_book.active_challenge.steps[which_step];

        // Bonus/Penalty from mood
        MOOD skill_mood = Globals.skill_moods[skill];
        if (skill_mood == hero.mood)
        {
            if (hero.mood_good)
            {
                mood_pts = 1;
            }
            else
            {
                mood_pts = -1;
            }
        }
        // Print a narration
        narrator.Say(hero.name + " uses " + skill + " against \"" + quest_book.active_challenge.steps[which_step].desc + "\". ");
        // Roll the die!
        int roll = Roll(3);
        // Keeps the raw dice total so critical checks ignore the bonuses.
        int die_roll = roll;
        string result_text = "Roll: " + roll.ToString();
        roll += skill_points;
        result_text += "+" + skill_points;
        // Mood bonus
        roll += mood_pts;
        if (mood_pts > 0)
        {
            result_text += " +" + mood_pts.ToString() + " (" + hero.GetMoodText() + ")";
        }
        else if (mood_pts < 0)
        {
            result_text += " " + mood_pts.ToString() + " (" + hero.GetMoodText() + ")";
        }
        // Add striving bonus
        if (hero.striving)
        {
            result_text += " +2 (Striving)";
            roll += 2;
        }
        result_text += ".";
        // Check if we have a helper
        bool have_helper = hero.helper != null;
        if (have_helper)
        {
            // When called from PickChallengeStepToAttack, the hero at party.active_hero is this
            // same hero, so this is hero.helper.
            result_text += " " + party.heroes[party.active_hero].helper.name + " helps. ";
        }

        // Check pass or fail
        bool passed = false;
        if (roll >= cs.difficulty)
        {
            passed = true;
            result_text += " Success!";
        }
        else if (have_helper)
        {
            // Check the helper, is that enough?
            Hero h = party.heroes[party.active_hero].helper;
            // The helper bonus is added only after the plain total fails. For example, a total of
            // 13 plus a bonus of 2 meets difficulty 15.
            if (roll + h.GetHelperBonus(party.heroes[party.active_hero], skill) >= cs.difficulty)
            {
                passed = true;
                result_text += " Not enough, but " + h.name + " helped solve it!";
                AwardTale(h, TALE_TYPE.HELPED, skill, 1, "Helper bonus!");
                hero.Befriend(h);
            }
        }
        narrator.Say(result_text);

        if (passed)
        {
            cs.passed = true;
            ui_dirty = true;
            // Only dice totals of 17 or 18 count as a critical success.
            if (die_roll >= 17)
            {
                AwardTale(hero, TALE_TYPE.CRIT_SUCCESS, skill, 1, "Critical success!");
            }
            if (quest_book.active_challenge.IsDone())
            {
                narrator.Say("Challenge passed! You win.");
                if (quest_book.active_challenge.outro_text != string.Empty)
                {
                    challenge_panel.transform.GetChild(1).GetComponent<Text>().text = quest_book.active_challenge.outro_text;
                }
                AwardTale(hero, TALE_TYPE.CLEARED_CHALLENGE, skill, 1, "Cleared a challenge!");
                // Silver is added to a pending total instead of being paid out directly.
                quest_book.pending_silver += quest_book.active_challenge.silver;
                Debug.Log("PS: " + quest_book.pending_silver.ToString());
                sound.Play("victory");
                // Invoke calls EndChallenge by name after 2 seconds. The return skips the striving
                // reset and the turn advance, so no further hero turn starts.
                Invoke("EndChallenge", 2f);

                // Don't do end of turn stuff
                return;
            }
        }
        else
        {
            // Three dice reach 3 or less only when all of them show 1.
            if (die_roll <= 3)
            {
                AwardTale(hero, TALE_TYPE.CRIT_FAIL, skill, -1, "Critical failure!");
            }
            FailChallenge();
        }
        // Reset after a success here; on failure FailChallenge has already cleared it.
        hero.striving = false;
        StartChoiceForNextHero();
    }

    void AwardTale(Hero hero, TALE_TYPE tale_type, string skill, int awe = 1, string comment = "")
    {
        // The tale's awe is the given awe plus the challenge difficulty; for example, awe 1 with
        // difficulty 2 gives 3.
        Tale tale = new Tale(tale_type, skill, awe + quest_book.active_challenge.difficulty);
        Debug.Log("Tale awarded with awe: " + awe + quest_book.active_challenge.difficulty);
        hero.tales.Add(tale);
        if (comment != string.Empty)
        {
            narrator.Say("Tale awarded: " + comment);
        }
    }

    void FailChallenge()
    {
        // Hero takes stress
        // If Helper, the helper takes 1 stress
        Hero hero = party.heroes[party.active_hero];
        // Striving raises the hero's stress from 2 to 4 on failure.
        int stress_amt = (hero.striving) ? 4 : 2;
        hero.striving = false; // Reset this, even if it's unused after this point
        string hero_msg = hero.TakeStress(stress_amt, as_helper: false, allow_flip: true);
        if (hero_msg != string.Empty)
        {
            narrator.Say(hero_msg);
        }
        if (hero.helper != null)
        {
            // The helper shares the failure with 1 stress.
            string helper_msg = hero.helper.TakeStress(1, as_helper: true, allow_flip: true);
            if (helper_msg != string.Empty)
            {
                narrator.Say(helper_msg);
            }
        }
        ui_dirty = true;
    }

    // -------------------------
    // States of the game logic
    // -------------------------
    void StartChoiceForNextHero(bool has_acted = true)
    {
        // (This is so that we can avoid changing the hero turn during rest, etc., not the best solution but works for now)
        if (has_acted)
        {
            // Marks the current hero before cycling, so the next hero search can skip it.
            party.heroes[party.active_hero].has_acted = true;
        }
        
        ui_dirty = true;
        panel_actions.SetActive(false);
        panel_list.SetActive(false);

        // Set the next hero
        bool r = party.CycleToNextHero();
        // True means another hero can act and is announced at once; false ends the heroes' turn,
        // and the enemy phase runs after 1 second.
        if (r)
        {
            StateHeroCycle();
        }
        else
        {
            // No valid heroes left, end of turn
            narrator.Say("Everyone has acted. End of turn.");
            Invoke("HandleEnemyTurn", 1f);
            return;
        }
    }

    void HandleEnemyTurn()
    {
        Debug.Log("End of turn.");

        // Each step that is not passed, not bypassed and has nonzero attack_power strikes once per
        // turn.
        foreach (ChallengeStep cs in quest_book.active_challenge.steps)
        {
            string msg = string.Empty;
            if (cs.passed || cs.bypassed || cs.attack_power == 0)
            {
                // Do nothing
            }
            else
            {
                msg += cs.desc + " attacks ";
                Hero target;
                switch (cs.attack_tactics)
                {
                    default:
                        // Every tactic value falls to this default, which picks a random hero; the
                        // integer Random.Range excludes its upper bound, and knocked-out heroes
                        // are not filtered out.
                        target = party.heroes[Random.Range(0, party.heroes.Count)];
                        break;
                }
                msg += target.name;
                // Damage runs from 1 to attack_power inclusive; a power of 3 gives 1, 2 or 3.
                int damage_amt = Random.Range(1, cs.attack_power + 1);
                msg += " for " + damage_amt.ToString() + " damage!";
                // When TakeDamage returns false, the hero is marked knocked out here.
                bool alive = target.TakeDamage(damage_amt);
                if (!alive)
                {
                    msg += " " + target.name + " is knocked out!";
                    target.ko = true;
                }
                narrator.Say(msg);
            }
        }
        ui_dirty = true;
        // EndTurn runs 2 seconds later, after the attack messages.
        Invoke("EndTurn", 2f);
    }

    void EndTurn()
    {
        // first check if all heroes are knocked out
        // if so, display an end screen
        bool defeated = true;
        // The party counts as defeated only if every hero is knocked out; an empty party also
        // counts.
        foreach (Hero h in party.heroes)
        {
            if (!h.ko)
            {
                defeated = false;
                break;
            }
        }
        if (defeated)
        {
            narrator.Say("We were defeated...");
            panel_actions.SetActive(false);
            Invoke("GoToQuestFailureScreen", 3f);
            music.Play("sad");
            return;
        }
        // Update things like rounds left
        if (quest_book.active_challenge.rounds != -1)
        {
            quest_book.active_challenge.rounds--;
            if (quest_book.active_challenge.rounds == 0)
            {
                narrator.Say("We've failed the quest!");
                panel_actions.SetActive(false);
                Invoke("GoToQuestFailureScreen", 3f);
                music.Play("sad");
                // Transition to quest failure screen.
                return;
            }
            else if (quest_book.active_challenge.rounds == 1)
            {
                narrator.Say("Last round! Hurry!");
            }
        }
        
        ui_dirty = true;
        // Returns to ROUND_START, which closes the round loop.
        SetState(GAME_STATE.ROUND_START);
    }

    // --------------------------
    // UI Actions
    // -------------------

    public void PickChallengeStepToAttack(int n)
    {
        panel_list.SetActive(false);
        // The skill tested is always the one the step names.
        string skill = quest_book.active_challenge.steps[n].skill;
        AttackChallenge(party.heroes[party.active_hero], n, skill);
    }

    public void PickAllyToHelp(int n)
    {
        // The helper is stored on the ally being helped, pointing back at the active hero;
        // AttackChallenge reads it when that ally attacks.
        party.heroes[n].helper = party.heroes[party.active_hero];
        narrator.Say(party.heroes[party.active_hero].name + " will help " + party.heroes[n].name + ".");
        StartChoiceForNextHero();
    }

    public void PickAllyToRally(int n)
    {
        // Rally equals strength plus 1d6 minus the target's stress; for example, 3 + 4 - 2 = 5
        // removes 5 stress. A result of 0 or less does nothing.
        int rc = party.heroes[party.active_hero].GetRallyStrength(party.heroes[n]);
        int die = Roll(1);
        int rally = rc + die - party.heroes[n].stress;
        if (rally > 0)
        {
            party.heroes[n].ReduceStress(rally);
            narrator.Say(party.heroes[party.active_hero].name + " rallied " + party.heroes[n].name + " for -" + rally.ToString() + " stress.");
            // Chance for good mood
            if (!party.heroes[n].mood_good)
            {
                // A value from 0 to 99 below 50 gives a 50% chance to turn a bad mood good.
                int rnd = Random.Range(0, 100);
                if (rnd < 50)
                {
                    party.heroes[n].mood_good = true;
                }
            }
        }
        else
        {
            narrator.Say(party.heroes[party.active_hero].name + " tried to help, but it didn't work.");
        }
        StartChoiceForNextHero();
    }

	/// <summary>
	/// No choices ends the quest; one choice shows a single next button that calls StartChallenge
	/// with no name, so it uses choices[0]; more choices build one button each.
	/// </summary>
	public void EndChallenge() {
		party.quest_progress++;
		Debug.Log("End of challenge. # of choices: " + quest_book.active_challenge.choices.Count);
		
		List<string> choices = quest_book.active_challenge.choices;
		if (choices.Count == 0) {
			EndQuestWithVictory();
		} else if (choices.Count == 1) {
			button_nextchallenge.SetActive(true);
		} else {
			panel_next_challenge_choice.SetActive(true);

			DestroyChoiceButtons(choice_holder);
			foreach (string choice in quest_book.active_challenge.choices) {
				string target = choice;
				string text = choice;

				// A choice written as "target/text", such as "Cave / Enter the cave", gives target
				// "Cave" and label "Enter the cave". Only the first two parts are used.
				if (choice.Contains("/")) {
					string[] tokens = choice.Split('/');
					target = tokens[0].TrimEnd(' ');
					text = tokens[1].TrimStart(' ');
				}
				MakeButtonForChallengeChoice(choice_holder, target, text);
			}
		}

		// Records the challenge name on the party whichever branch ran above.
		party.MarkChallengeAsCompleted(quest_book.active_challenge.name);
	}

    public void EndQuestWithVictory()
    {
        Debug.Log("Quest victory!");
        narrator.Say("Quest complete!");
		party.quests_completed++;
		panel_list.SetActive(false);
		button_victory.SetActive(true);
    }

    public void StartChallenge(string challenge_name = "")
    {
		button_nextchallenge.SetActive(false);
		panel_next_challenge_choice.SetActive(false);
		// An empty name falls back to the first choice, which is what the single next-challenge
		// button relies on.
		if (challenge_name == string.Empty) {
			challenge_name = quest_book.active_challenge.choices[0];
		}
        quest_book.SetUpChallenge(challenge_name);

        // Music
        string track = quest_book.active_challenge.music;
        if (track != string.Empty)
        {
            music.Play(track);
        }
        else
        {
            music.Play("adventure");
        }
        narrator.Clear();
        // Start by resetting the narrator and starting a new round
        string bg = quest_book.active_challenge.background_image;
        if (bg != string.Empty)
        {
            int bg_num = int.Parse(bg);
            background.sprite = backgrounds[bg_num];
        }
        // Entering each new challenge adds 1 stress to every hero, passing false for both flags.
        for (int n = 0; n < party.heroes.Count; ++n)
        {
            party.heroes[n].TakeStress(1, false, false);
        }
        SetState(GAME_STATE.ROUND_START);
    }

    // -------------------------
    // Convenenience functions
    // -------------------------

    void DestroyChoiceButtons(GameObject panel)
    {
        // Clean up the old buttons
        List<GameObject> children = new List<GameObject>();
        // Children are collected before any is destroyed, so the loop never walks a hierarchy that
        // is changing.
        foreach (Transform trans in panel.transform)
        {
            children.Add(trans.gameObject);
        }
        foreach (GameObject chi in children)
        {
            Destroy(chi);
        }
    }

    /// <summary>
    /// Creates a label-only button with no listener.
    /// </summary>
    void MakeButtonForSkill(GameObject panel, string skill, int value)
    {
        Button b = Instantiate(prefab_button, transform.position, transform.rotation);
        b.name = "Button For " + skill;
        string button_text = skill + " " + value.ToString();
        // Passing false keeps the prefab's local layout relative to the panel instead of its world
        // position.
        b.transform.SetParent(panel.transform, false); // True means "world pos stays the same", not what I want but whatever.
        b.GetComponentInChildren<Text>().text = button_text;
    }

    void MakeButtonForChallengeStep(GameObject panel, int step_number, string desc, string skill, int difficulty)
    {
        Button b = Instantiate(prefab_button, transform.position, transform.rotation);
        b.name = "Button For " + skill;
        string button_text = desc + " (" + skill + " " + difficulty.ToString() + ")";
        b.transform.SetParent(panel.transform, false); // True means "world pos stays the same", not what I want but whatever.
        b.GetComponentInChildren<Text>().text = button_text;
        // step_number is a parameter captured per call, so each button attacks its own step.
        b.onClick.AddListener(() => { PickChallengeStepToAttack(step_number); });
    }

    Button MakeButtonForHero(GameObject panel, int hero_number)
    {
        Hero h = party.heroes[hero_number];
        Button b = Instantiate(prefab_button, transform.position, transform.rotation);
        b.name = "Button For " + h.name;
        b.GetComponentInChildren<Text>().text = h.name;
        b.transform.SetParent(panel.transform, false); // True means "world pos stays the same", not what I want but whatever.
        return b;
    }

    void MakeButtonForChallengeChoice(GameObject panel, string target, string text = "")
    {
        Button b = Instantiate(prefab_button, transform.position, transform.rotation);
        // An empty label falls back to the target name for both the object name and the button
        // text.
        b.name = (text == string.Empty)?target:text;
        b.GetComponentInChildren<Text>().text = (text == string.Empty)?target:text;
        b.transform.SetParent(panel.transform, false);
        b.onClick.AddListener(() => { StartChallenge(target); });
    }

    void MakeButtonForCancel(GameObject panel)
    {
        Button b = Instantiate(prefab_button, transform.position, transform.rotation);
        b.name = "Cancel";
        b.GetComponentInChildren<Text>().text = "(Cancel)";
        b.transform.SetParent(panel.transform, false);
        b.onClick.AddListener(() => { Cancel(); });
    }

    public void GoToQuestVictoryScreen()
    {
        SceneManager.LoadScene("QuestOutroScreen");
    }

    public void GoToQuestFailureScreen()
    {
        SceneManager.LoadScene("GameOver");
    }

    /// <summary>
    /// Returns to the action panel without advancing the turn.
    /// </summary>
    void Cancel()
    {
        panel_list.SetActive(false);
        panel_actions.SetActive(true);
    }

    /// <summary>
    /// Sums n six-sided dice; the integer Random.Range excludes 7, so each die gives 1 to 6.
    /// </summary>
    int Roll(int n_dice)
    {
        int total = 0;
        for (int n = 0; n < n_dice; ++n)
        {
            total += Random.Range(1, 7); // d6
        }
        return total;
    }
}
