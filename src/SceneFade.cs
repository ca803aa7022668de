using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// A simple script to fade to black and then move to the next scene.
/// </summary>
public class SceneFade : MonoBehaviour {

	Image fade_black;

	bool fadeout;
	float delay, delay_max;
	string scene_name;

	// Use this for initialization
	void Start () {
		fade_black = GetComponent<Image>();
	}
	
	// Update is called once per frame
	void Update () {
		if (fadeout) {
			delay -= Time.deltaTime;
			// The scene loads on the first frame the timer goes below zero.
			if (delay < 0) {
				SceneManager.LoadScene(scene_name);
			} else {
				Color c = fade_black.color;
				// delay / delay_max falls from 1 to 0, so alpha rises from 0 to 1; with the
				// default 3 s, alpha is 0.5 after 1.5 s.
				c.a = Mathf.Lerp(1,0,delay / delay_max);
				fade_black.color = c;
			} // closes else
		} // closes if
	} // closes Update()

	/// <summary>
	/// Calling again restarts the timer and replaces the target scene.
	/// </summary>
	public void FadeOutToScene (string scene_name, float delay=3) {
		this.scene_name = scene_name;
		this.delay_max = delay;
		this.delay = delay;
		fadeout = true;
	} // closes FadeOutToScene()

} // closes class SceneFade
