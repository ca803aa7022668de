/*
 * Plays the "sad" track through the persistent Music Player object on start; GetGoing returns to
 * the Title scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOver : MonoBehaviour {
	private MusicPlayer music;

	// Use this for initialization
	void Start () {
		music = GameObject.Find("Music Player").GetComponent<MusicPlayer>();
		music.Play ("sad");
	}
	
	public void GetGoing() {
		SceneManager.LoadScene("Title");
	}
}
