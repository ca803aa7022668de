/*
 * Data for a challenge: ordered steps, each naming a skill and a difficulty, plus presentation
 * text, a round limit and follow-up choices. Challenge.GetCopy deep-copies every step through
 * ChallengeStep.GetCopy. A running copy can therefore mark steps passed or bypassed without
 * touching the template it came from, and IsDone reads those flags to decide completion.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class ChallengeStep  {
	public string description;
	public string desc;
	public string skill;
	public int difficulty;
	public bool passed = false; // has been completed successfully
	public bool bypassed = false; // another hero used a skill to do this instead

	public int attack_power;
	public string attack_tactics = "random";
	public string alternate_skill; 
	public int alternate_difficulty; 
	public string alternate_attempt_text;

	public ChallengeStep GetCopy() {
		ChallengeStep c = new ChallengeStep();
		c.description = description; // this one is the text to print for the player.
		c.desc = desc; // diagnostic description.
		c.skill = skill;
		c.difficulty = difficulty;
		c.passed = passed;
		c.bypassed = bypassed;
		
		c.attack_power = attack_power;
		c.attack_tactics = attack_tactics;
		c.alternate_skill = alternate_skill;
		c.alternate_difficulty = alternate_difficulty;
		c.alternate_attempt_text = alternate_attempt_text;
		return c;
	}
	
}

[Serializable]
public class Challenge {
	public string source_id = string.Empty;
	public string name;
	public string background_image;
	public string music = string.Empty;
	public string description = string.Empty;
	public string outro_text = string.Empty;
	public int rounds = -1; // -1 means unlimited.
	public bool any_order;
	public string tags_csv = string.Empty;
	public int difficulty = 1;
	
	public List<ChallengeStep> steps;
	/// <summary>
	/// Cache for IsDone. Once set it stays true, and GetCopy does not carry it over, so each copy
	/// starts at false.
	/// </summary>
	private bool is_done = false;
	public List<string> choices;
	public int silver = 0;
	
	/// <summary>
	/// A step counts as finished when either flag is set, and with no steps the loop never runs so
	/// the result is true. The first true result is cached, so flags cleared afterwards are not
	/// seen.
	/// </summary>
	public bool IsDone() {
		// returns TRUE if all steps have been bypassed or passed.
		if (is_done) { return true; }
		foreach (ChallengeStep step in steps) {
			if (!step.passed && !step.bypassed) {
				return false;
			}
		}
		is_done = true;
		return true;
	}

	public Challenge GetCopy() {
		Challenge c = new Challenge();
		c.source_id = source_id;
		c.name = name;
		c.background_image = background_image;
		c.music = music;
		c.description = description;
		c.outro_text = outro_text;
		c.rounds = rounds;
		c.any_order = any_order;
		c.tags_csv = tags_csv;
		c.difficulty = difficulty;
		
		// Builds new step objects rather than sharing references, so progress made on the copy
		// stays off the source.
		c.steps = new List<ChallengeStep>();
		foreach(ChallengeStep step in steps) {
			// Copy the step
			c.steps.Add (step.GetCopy());
		}
		
		c.choices = new List<string>();
		foreach(string l in choices) {
			c.choices.Add (l);
		}
		c.silver = silver;
		return c;
	}
}
