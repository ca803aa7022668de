using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NarrationBox : MonoBehaviour {
	private List<string> lines;
	private Text text;
	public int max_pixel_height;
	/// <summary>
	/// The visible text is trimmed by pixel height in UpdateText.
	/// </summary>
	public int max_lines = 12;
	public int max_chars_per_line = 30;
	private float delay = 0.5f;

	void Awake() {
		lines = new List<string>();
		text = GetComponent<Text>();
		text.text = string.Empty;
	}

	public void Say(string s) {
		List<string> new_lines = new List<string>();

		// split string into shorter lines
		int tries = 0;
		// Text is split at fixed character counts, not at word boundaries; each chunk becomes a line
		// of its own.
		while (s.Length > max_chars_per_line) {
			new_lines.Add (s.Substring(0, max_chars_per_line));
			s = s.Substring(max_chars_per_line, s.Length - max_chars_per_line);
			tries++;
			// Caps splitting at 21 chunks; any text left over is kept as the final line.
			if (tries > 20) {
				Debug.LogError ("Eek! Infinite loop!");
				break;
			}
		}

		// we still have at least one line left.
		if (s.Length > 0) {
			new_lines.Add (s);
		}

		// add the new lines
		foreach (string l in new_lines) {
			lines.Add (l + "\n");
		}

		// Each call schedules its own update, so several lines said together all appear after the
		// delay.
		Invoke ("UpdateText", delay);
	}

	public void Say(Hero h, string s) {
		// replace tokens with correct pronouns
		if (!h.male) {
			// "$he" is replaced before "$his", so "$his" becomes "shes" for female heroes.
			s = s.Replace("$he","she").Replace("$him", "her").Replace("$his", "her");
		} else {
			// For male heroes only the '$' marker is stripped, leaving "he", "him" and "his".
			s = s.Replace("$","");
		}

		// forward the remaining string to the base function
		Say (s);
	}

	void UpdateText() {
		while (true) {
			// build the string
			string new_string = string.Empty;
			foreach(string l in lines) {
				new_string += l;
			}
			text.text = new_string;
			
			// maybe remove lines until it's short enough.
			if (text.preferredHeight <= max_pixel_height) {
				break;
			} else {
				if (lines.Count > 0) {
					lines.RemoveAt(0);
				} else {
					break;
				}
			}
		}
	}

	
	public void Clear() {
		lines = new List<string>();
		text.text = string.Empty;
	}
}
