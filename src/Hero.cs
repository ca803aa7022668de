/*
 * Holds one pony's state: skills by name, mood, stress, health, fame, tales and friendships, built
 * from plain strings by the constructor. Stress drives mood: TakeStress can knock the hero out or
 * flip the mood into its bad variant, which GetMoodText then reports, and ResetMood restores the
 * default. Skill levels grow one step at a time through RaiseSkill, up to MAX_SKILL_LEVEL.
 * GetChanceToRaiseSkill shrinks as the total of all levels grows.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class Hero {
	public bool male = true;

	public string name;
	public bool in_party;

	public RACE race;
	public string talent = string.Empty;
	public int stress = 0;
	public int stress_max = 10;
	public MOOD default_mood = MOOD.BRAVE;
	public MOOD mood = MOOD.BRAVE;
	public bool mood_good = true;
	public bool striving = false;
	public CHARACTER_ROLE role = CHARACTER_ROLE.RECRUITABLE;
	public Dictionary<string,int> skills;

	public bool has_acted = false; // true after this hero takes an action in the current round.
	public bool ko = false;

	public Hero helper = null;

	// Display information
	public string description;
	public string self_description;

	public TAVERN_SKILL tavern_skill;

	public Tale last_tale_considered = null;

	public int fame = 0;
	public List<Tale> tales;

	public Dictionary<string,int> friendships;

	public const int MAX_SKILL_LEVEL = 6;



	public int health = 10;
	public int health_max = 10;

	/// <summary>
	/// Matching is case-insensitive. Unknown role text becomes TAVERN, unknown mood text CHEERFUL
	/// and unknown race text EARTHBOUND.
	/// </summary>
	public Hero(
		string name,
		string role,
		string race,
		string mood,
		string talent = "",
		string description = "a grey-coated pony of no great interest",
		string self_description = "I'm an ordinary pony.") {

		this.name = name;
		switch (role.ToLower()) {
			case "main":
				this.role = CHARACTER_ROLE.MAIN_CHARACTER;
				break;
			case "recruitable":
				this.role = CHARACTER_ROLE.RECRUITABLE;
				break;
			default:
				this.role = CHARACTER_ROLE.TAVERN;
				break;
		}

		skills = new Dictionary<string, int>();
		if (talent != string.Empty) {
			// normalize for consistent capitalization.
			talent = talent[0].ToString().ToUpper() + talent.Substring(1, talent.Length - 1).ToLower();
		}
		this.talent = talent;
		if (talent != string.Empty) {
			// The talent starts at level 1 through RaiseSkill.
			RaiseSkill (talent);
		}
		switch (mood.ToLower()) {
			case "brave":
				default_mood = MOOD.BRAVE;
				break;
			case "calm":
				default_mood = MOOD.CALM;
				break;
			case "careful":
				default_mood = MOOD.CAREFUL;
				break;
			default: // cheerful
				default_mood = MOOD.CHEERFUL;
				break;
		}
		this.mood = default_mood;
		switch (race.ToLower()) {
			case "pegasus":
				this.race = RACE.PEGASUS;
				break;
			case "unicorn":
				this.race = RACE.UNICORN;
				break;
			default:
				this.race = RACE.EARTHBOUND;
				break;
		}
		this.description = description;
		this.self_description = self_description;
		tales = new List<Tale>();
		friendships = new Dictionary<string, int> ();
	}

	public void ResetMood() {
		mood = default_mood;
		mood_good = true;
	}

	public int GetSkill(string skill) {
		if (skills.ContainsKey(skill)) {
			return skills[skill];
		}
		return 0;
	}

	/// <summary>
	/// Builds text such as "Magic 2, Logic 1", cutting the trailing comma and space; a hero with no
	/// skills gives an empty string.
	/// </summary>
	public string ListSkills() {
		string s = string.Empty;
		foreach (string skill in skills.Keys) {
			s += skill + " " + skills[skill].ToString() + ", ";
		}
		if (s.Length >= 2) {
			s = s.Substring(0, s.Length - 2);
		}
		return s;
	}

	public string ShowStatus() {
		if (ko) { return "\nKNOCKED OUT"; }
		string s = "\nHealth: " + health.ToString () + ", Stress: " + stress.ToString();
		if (stress >= 8) {
			s += " (Watch out!)";
		}
		return s;
	}

	public string ShowMood() {
		return GetMoodText ();
	}

	private string Say(string s) {
		return name + ": \"" + s + "\"";
	}

	/// <summary>
	/// Draws uniformly from the four moods, so about one time in four the draw repeats the current
	/// mood and nothing changes. mood_good is left as it is.
	/// </summary>
	public bool MaybeChangeMood() {
		MOOD[] moods = new MOOD[]{ MOOD.BRAVE, MOOD.CALM, MOOD.CAREFUL, MOOD.CHEERFUL };
		MOOD new_mood = moods[Random.Range(0, moods.Length)];
		if (new_mood != mood) {
			mood = new_mood;
			return true; // it changed
		}
		return false; // no change
	}
	
	public string GetMoodText() {
		switch (mood) {
			case MOOD.BRAVE:
				return mood_good ? "Brave" : "Reckless";
			case MOOD.CALM:
				return mood_good ? "Calm" : "Depressed";
			case MOOD.CAREFUL:
				return mood_good ? "Careful" : "Timid";
			case MOOD.CHEERFUL:
				return mood_good ? "Cheerful" : "Manic";
			default:
				Debug.LogError("Invalid mood. Your feelings are WRONG!");
				return "????";
		}
	}

	/// <summary>
	/// Stress is capped at stress_max. Reaching the cap sets ko and skips the flip check, and an
	/// empty return means nothing notable happened.
	/// </summary>
	public string TakeStress(int n, bool as_helper = false, bool allow_flip = true) {
		stress += n;
		if (stress >= stress_max) {
			stress = stress_max;
			ko = true;
			Debug.Log("Knocked out by stress!");
			return name + " fainted!";
		}

		// chance to "flip": go Manic/Depressed/etc.
		if (allow_flip && mood_good) {
			// Uses integer division. With stress_max 10 each stress point adds 10, so at stress 6
			// a draw from 0 to 99 below 60 flips the mood, a 60% chance.
			int chance_to_flip = stress * (100/stress_max);
			if (Random.Range(0, 100) < chance_to_flip) {
				Debug.Log("Flipped out!");
				mood_good = false;
				return name + " flipped moods to " + GetMoodText() + "!";
			}
		}

		// default
		return string.Empty;
	}
	
	/// <summary>
	/// Zero, including the default, means a standard reduction of 2. The result never drops below
	/// 0.
	/// </summary>
	public void ReduceStress(int n = 0) {
		if (n == 0) {
			n = 2;
		}
		stress -= n;
		if (stress < 0) {
			stress = 0;
		}
	}

	/// <summary>
	/// Health is not floored here; the result says whether the hero still has health above zero.
	/// </summary>
	public bool TakeDamage(int n) {
		health -= n;
		return health > 0;
	}

	/// <summary>
	/// Maps this hero's own level in the skill: 3 or more gives +2, 1 or 2 gives +1, and none gives
	/// 0.
	/// </summary>
	public int GetHelperBonus(Hero ally, string skill) {
		// when helping, you can give away only SOME of your advantages in a challenge.
		int ally_skill = GetSkill(skill);
		if (ally_skill >= 3) {
			return 2;
		}
		if (ally_skill >= 1) {
			return 1;
		}
		return 0;
	}


	/// <summary>
	/// Friendship is a count keyed by the ally's name, so each call adds one.
	/// </summary>
	public void Befriend(Hero ally) {
		Debug.Log(name + " befriended " + ally.name + ".");
		int friendship = 0;
		if (friendships.ContainsKey(ally.name)){
			friendship = friendships[ally.name]; 
		}
		friendships[ally.name] = friendship + 1;
	}

	public int GetRallyStrength(Hero ally) {
		return GetSkill("Rally");
	}

	public void GetFame(int n) {
		fame += n;
	}

	public void RaiseSkill(string skill) {
		// stats top out at 6, cannot go up
		int old_skill = GetSkill(skill);
		// A skill not yet learned goes from 0 to 1.
		skills[skill] = Mathf.Min(old_skill + 1, MAX_SKILL_LEVEL);
	}
	
	/// <summary>
	/// Each skill point costs 3 percent, clamped to 0 through 100. For example, 10 total points
	/// give 70, and 34 or more give 0.
	/// </summary>
	public int GetChanceToRaiseSkill() {
		int total_skill_points = 0;
		foreach(int skill_points in skills.Values) {
			total_skill_points += skill_points;
		}
		int chance_lost = total_skill_points * 3;
		chance_lost = Mathf.Min(100, Mathf.Max(0, chance_lost));
		return 100 - chance_lost;
	}

}
