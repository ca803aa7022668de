using UnityEngine;

/// <summary>
/// Serializable so tales can be written out with a hero's tales list by BinaryFormatter.
/// </summary>
[System.Serializable]
public class Tale {

	/*
	Tales about fake adventuring event the party had and how awesome they were.

	Tale types:
	* Awesome:
		* Helped (low awe)
		* Critical success (high awe)
		* Cleared challenge (medium awe)
	* Non-Awesome:
		* Critical miss (higher fame than helped)

	They're tied to skills to make them easier to work with (learning tales
	will also teach you the skills used to gain them later).
	*/

	public TALE_TYPE tale_type;
	public int awe;
	public string skill;

	/// <summary>
	/// awe is the fame a successful boast grants, to both the boaster and the party.
	/// </summary>
	public Tale (TALE_TYPE tale_type, string skill, int awe) {
		this.tale_type = tale_type;
		this.skill = skill;
		this.awe = awe;
	} // closes Tale constructor

	/// <summary>
	/// Return type of tale as a human-readable string.
	/// </summary>
	public string GetText (bool conversational=false) {
		string s="";
		switch(tale_type) {
			case TALE_TYPE.CLEARED_CHALLENGE: s = "Cleared challenge: " + skill; break;
			case TALE_TYPE.CRIT_FAIL: s = "Crit Fail: " + skill; break;
			case TALE_TYPE.CRIT_SUCCESS: s = "Crit Success: " + skill; break;
			case TALE_TYPE.HELPED: s = "Helped: " + skill; break;
			// A tale type not listed here shows as "???" instead of throwing.
			default: s = "???"; break;
		} // closes switch
		return s;
	} // closes GetText

} // closes Tale
