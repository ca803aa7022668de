/*
 * Keeps a single persistent Globals object alive across scenes and exposes a static table that
 * maps each of sixteen skill names to a mood.
 */
using UnityEngine;
using System.Collections.Generic;

public class Globals : MonoBehaviour {
	static private bool this_object_created = false;

	static public Dictionary<string,MOOD> skill_moods = new Dictionary<string, MOOD> {
		{ "Acrobatics", MOOD.BRAVE },
		{ "Alchemy", MOOD.CALM },
		{ "Animals", MOOD.CHEERFUL },
		{ "Charm", MOOD.CHEERFUL },
		{ "Cooking", MOOD.CAREFUL },
		{ "Farming", MOOD.CAREFUL },
		{ "Fighting", MOOD.BRAVE },
		{ "Flying", MOOD.BRAVE },
		{ "Hiking", MOOD.BRAVE },
		{ "Logic", MOOD.CALM },
		{ "Magic", MOOD.CALM },
		{ "Pathfinding", MOOD.BRAVE },
		{ "Rally", MOOD.CHEERFUL },
		{ "Repair", MOOD.CAREFUL },
		{ "Science", MOOD.CALM },
		{ "Stealth", MOOD.CAREFUL }
	};

	// Use this for initialization
	void Awake () {
		// The static flag survives scene loads, so any later Globals instance, such as one placed
		// in another scene, destroys itself.
		if (this_object_created) {
			Destroy(this.gameObject);
		} else {		
			this_object_created = true;
			
			// keeps this game object persistent across scene changes
			DontDestroyOnLoad(this.gameObject);
		}

	}
}
