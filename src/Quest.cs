/*
 * Plain data for one quest: prerequisite quest names, a fame threshold, a length range and its
 * first challenge. previous_quests starts as an empty list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class Quest {
	public string source_id = string.Empty;
	public string name;
	public string description;
	public int difficulty;
	public int length_min = 1;
	public int length_max = 1;
	public int min_fame = 0;
	public List<string> previous_quests;
	public string first_challenge;

	public Quest() {
		previous_quests = new List<string>();
	}
	
}
