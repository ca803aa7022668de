using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Shows the quest splash screen that says what's going to happen next.
/// </summary>
public class QuestSplashScreen : MonoBehaviour {

	public List<Image> hero_images;
	public Text quest_title;

	// Use this for initialization
	void Start () {

		GameManager gm = GameObject.Find("Game Manager").GetComponent<GameManager>();

		Party p = gm.party;
		
		// Start by turning on only the heroes who are actually in the party.
		for (int i=0; i<4; i++) hero_images[i].gameObject.SetActive(false);
		// The first loop hides four slots and this one shows one per party hero, so hero_images
		// needs at least four entries and at least as many as party.heroes.
		for (int i=0; i<p.heroes.Count; i++) {
			hero_images[i].gameObject.SetActive(true);
			// Portraits are looked up by hero name, so every party hero's name must be a key in
			// gm.portraits.
			hero_images[i].sprite = gm.portraits[p.heroes[i].name];
		} // closes for i
		// GameObject.Find only returns active objects, so an active Quest Book with a QuestBook
		// component must be in the scene.
		quest_title.text = GameObject.Find("Quest Book").GetComponent<QuestBook>().active_quest.name; 
			
	} // closes Start()
	
	// Update is called once per frame
	void Update () {
		
	}  // closes Update()

	/// <summary>
	/// Confirm button on the splash screen is pressed, head out on the adventure.
	/// </summary>
	public void GetGoing () {
		SceneManager.LoadScene("Adventure");
	}  // closes GetGoing()

	/// <summary>
	/// "No, let's head back to the tavern instead" button on splash screen is pressed.
	/// </summary>
	public void Cancel () {
		SceneManager.LoadScene("Town");
	} // closes Cancel()

} // closes class QuestSplashScreen
