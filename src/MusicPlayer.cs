/*
 * Plays one named background track at a time on this object's AudioSource. Play maps a song name
 * to a clip and starts it at once if the source is silent, or else queues it. Update then fades
 * the current track out over timer_max seconds and swaps in the queued clip at full volume.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{

    //Public variables
    public bool music_on = true;
    public AudioClip music_title;
	public AudioClip music_town;
    public AudioClip music_happy;
    public AudioClip music_adventure;
    public AudioClip music_battle;
    public AudioClip music_tavern;
    public AudioClip music_sad;

    //Private variables
    AudioSource source;
    AudioClip incoming_song = null;
    string last_song_played = string.Empty;
    float timer = 0;
    /// <summary>
    /// Fade length in seconds; after 0.5 s the volume is Lerp(1,0,0.25) = 0.75.
    /// </summary>
    float timer_max = 2.0f;

	public void Awake ()
    {
        source = GetComponent<AudioSource>();
	}
	
	public void Update ()
    {
        if (incoming_song != null)
        {
            timer += Time.deltaTime;
            // The timer is not reset here; Play resets it when it queues the next song.
            if(timer >= timer_max)
            {
                source.clip = incoming_song;
                incoming_song = null;
                source.volume = 1;
                source.Play();
            } else
            {
                source.volume = Mathf.Lerp(1,0,(timer / timer_max));
            }
        }
	}

    public void Play(string song)
    {
        if (music_on == false) { return; }
        // Asking again for the song already playing does nothing, so repeated calls don't restart
        // it.
        if ((song != string.Empty) && (song == last_song_played) && (source.isPlaying)) { return; }

        source.volume = 1;

        switch (song)
        {
            case "title":
                incoming_song = music_title;
                break;
			case "town":
				incoming_song = music_town;
				break;
			case "happy":
                incoming_song = music_happy;
                break;
            case "adventure":
                incoming_song = music_adventure;
                break;
            case "battle":
                incoming_song = music_battle;
                break;
            case "tavern":
                incoming_song = music_tavern;
                break;
            case "sad":
                incoming_song = music_sad;
                break;
            // An unknown name or an empty string stops playback, and the silent branch below then
            // assigns a null clip.
            default:
				source.Stop ();
				incoming_song = null;
				break;
		}

        if (source.isPlaying == false)
        {
            source.clip = incoming_song;
            incoming_song = null;
            source.Play();
            last_song_played = song;
        } else
        {
            last_song_played = song;
            timer = 0;
        }
    }
}
