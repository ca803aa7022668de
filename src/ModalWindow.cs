/*
 * Shows a yes/no dialog with text and an image, found by fixed positions under the second child:
 * image at 2, text at 3, yes at 4, no at 5. Each open replaces both buttons' listeners, so only
 * the latest callbacks fire, and the buttons do not hide the window themselves.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalWindow : MonoBehaviour {
	
	private Text text;
	private Image image;
	private Button yes;
	private Button no;

	// Use this for initialization
	void Awake () {
		text = this.transform.GetChild(1).GetChild(3).GetComponent<Text>();
		image = this.transform.GetChild(1).GetChild(2).GetComponent<Image>();
		yes = this.transform.GetChild(1).GetChild(4).GetComponent<Button>();
		no = this.transform.GetChild(1).GetChild(5).GetComponent<Button>();
	}

	public void OpenModalWindow(UnityEngine.Events.UnityAction yes_function, UnityEngine.Events.UnityAction no_function, string modal_text, Sprite sprite) {
		gameObject.SetActive(true);
		text.text = modal_text;
		image.gameObject.SetActive(true);
		image.sprite = sprite;
		yes.onClick.RemoveAllListeners();
		no.onClick.RemoveAllListeners();
		yes.onClick.AddListener(yes_function);
		no.onClick.AddListener(no_function);

	}

	public void CloseModalWindow() {
		gameObject.SetActive(false);
	}
}
