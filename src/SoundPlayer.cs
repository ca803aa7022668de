using UnityEngine;
using UnityEngine.UI;


public class SoundPlayer : MonoBehaviour
{

  public bool sound_on = true;

  public AudioClip pick_move;    // single
  public AudioClip hero_hurt;  // single
  public AudioClip foe_hurt;     // single.
  public AudioClip echo;
  public AudioClip win;
  public AudioClip lose;
  public AudioClip heal;
  public AudioClip story;        // storytelling sounds.

  private AudioSource source;


  // -- Standard unity functions ------------------------

  // A singleton.
  static bool this_object_created = false;
  private void Awake()
  {
      // The flag is static, so it outlives scene loads; any later copy destroys itself and only
      // the first player stays.
      if (this_object_created) {
          // Delete any new copy so that this is the only one.
          Destroy(this.gameObject);
      } else {
          // First time we've created this object.
          this_object_created = true;
          DontDestroyOnLoad(this.gameObject);
      }
  }

  void Start () {
    // Needs an AudioSource on this object; Play called before Start runs would use a null source.
    source = this.GetComponent<AudioSource>();
  }

  public void Play (string sound) {
    if (! sound_on) {
      return;
    }
    // Names without a case, including an empty name, play nothing.
    switch (sound) {
    case "click":
      source.PlayOneShot(pick_move);
      break;
    case "echo":
      source.PlayOneShot(echo);
      break;
    case "heal":
      source.PlayOneShot(heal);
      break;
    case "victory":
    case "win":
      source.PlayOneShot(win);
      break;
    case "lose":
      source.PlayOneShot(lose);
      break;
    case "story":
      source.PlayOneShot(story);
      break;
    default: return;
    }
  }


}
