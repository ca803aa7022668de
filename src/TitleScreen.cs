using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreen : MonoBehaviour {

	GameManager gm;

	MusicPlayer music;

	public GameObject panel_about;

	// Use this for initialization
	void Start () {

		// Music Player and Game Manager are found by name and must be active in this scene.
		music = GameObject.Find("Music Player").GetComponent<MusicPlayer>();
		music.Play("title");
		gm = GameObject.Find("Game Manager").GetComponent<GameManager>();
	} // closes Start()

	void Update () {
		// Any left click while About is open closes it.
		if (Input.GetKeyDown(KeyCode.Mouse0) && panel_about.activeSelf) panel_about.SetActive(false);

	} // closes Update()

	public void About () {
		panel_about.SetActive(true);
	} // closes About()
	
	public void StartGame () {
		gm.Reset();
		gm.SetUpOpeningChapterText();
		music.Play("");
		// Reset and the opening chapter are set up before the Story scene loads.
		SceneManager.LoadScene("Story");
	} // closes StartGame()

	public void Load () {
		gm.Load();
	} // closes Load()

} // closes class Title Screen
