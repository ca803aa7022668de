using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// A nice simple class to get text for the new chapter and then go to the tavern.
/// </summary>
public class StoryChapter : MonoBehaviour {

	public Text text;

	QuestBook quest_book;
	MusicPlayer music;
	SoundPlayer sound;

	// Use this for initialization
	void Start () {
		// All three are found by name, and GameObject.Find only returns active objects, so each
		// must be active in this scene with its matching component.
		quest_book = GameObject.Find("Quest Book").GetComponent<QuestBook>();
		music = GameObject.Find("Music Player").GetComponent<MusicPlayer>();
		sound = GameObject.Find("Sound Player").GetComponent<SoundPlayer>();

		// The chapter text must already be set on the quest book before this scene starts.
		text.text = quest_book.chapter_text; 
		music.Play("");
		sound.Play("story");

	} // closes start
	
	public void Go () {
		Debug.Log("*** Ending the story scene.");
		SceneManager.LoadScene("Town");
	} // closes Go
	
} // closes class Story Chapter
