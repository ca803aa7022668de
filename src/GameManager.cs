/*
 * Keeps a single game manager across scenes, holding the party, portrait sprites and a reference
 * to the quest book. Awake destroys any duplicate manager. Reset builds a fresh party and its
 * portraits and subscribes to scene loads. When build index 1 loads, the manager looks for chapter
 * texts whose quests are all finished and for quests that have become available. Other methods
 * handle town spending, starting quests, and saving or loading the party with BinaryFormatter.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class TempMoodEntry {
    public string skill;
    public MOOD mood;
}

public class GameManager : MonoBehaviour
{
    private QuestBook quest_book;
    public Party party;
    public Dictionary<string, Sprite> portraits;

    // --------------
    // Singleton code
    // --------------

    private static bool this_object_created = false;

    /// <summary>
    /// The static flag survives scene loads, so a second manager in a later scene destroys itself
    /// and the first one persists.
    /// </summary>
    void Awake () {
    if (this_object_created)
    {
        Destroy(this.gameObject);
        return;
    }
    this_object_created = true;
    DontDestroyOnLoad(this.gameObject);
	}

    // --------------
    // Start
    // --------------

    void Start()
    {
        int s = SceneManager.GetActiveScene().buildIndex;
        Debug.Log("Starting scene: " + s);
        // Reset runs here only when the game starts in a scene other than build index 0.
        if (s != 0)
        {
            Reset();
        }
    }

    public void Reset()
    {
        Debug.Log("RESET");
        // Create a new empty party
        party = new Party();
        party.LoadAllCharacters();

        portraits = new Dictionary<string, Sprite>();
        foreach (Hero h in party.all_characters)
        {
            portraits[h.name] = Resources.Load<Sprite>("Portraits/" + h.name);
        }

        quest_book = (GameObject.Find("Quest Book")).GetComponent<QuestBook>();
        // Removing the handler before adding it leaves one subscription even when Reset runs more
        // than once.
        SceneManager.sceneLoaded -= OnLevelLoaded;
        SceneManager.sceneLoaded += OnLevelLoaded;
    }

    // Run this when a level loads
    private void OnLevelLoaded(Scene s, LoadSceneMode mode)
    {
        // Check for a new quest
        int buildIndex = s.buildIndex;
        // Build index 1 is treated as the town; a fresh quest book is found there because the
        // scene's objects are new.
        if (buildIndex == 1)
        {
            Debug.Log("OnLevelWasLoaded (town)");
            quest_book = (GameObject.Find("Quest Book")).GetComponent<QuestBook>();
            Debug.Log("QB:");
            Debug.Log(quest_book.ToString());
            CheckForChapterTriggers();
            CheckForNewQuests();
        }
    }

    public void StartQuest(int i)
    {
        Debug.Log("StartQuest: " + i.ToString());
        // Fetch the quest in the available quests list
        Quest q = quest_book.FetchQuest(party.available_quests[i]);
        Debug.Log("QB: " + quest_book.ToString());
        Debug.Log("Starting quest: " + q.name + ", source_id: " + q.source_id);
        quest_book.StartQuest(q.name, q.source_id);
        SceneManager.LoadScene("QuestSplashScreen");
    }

    // Town stuff
    public void GoToTavern()
    {
        // The scene changes only when LoseMoney returns true.
        if (party.LoseMoney(3))
        {
            SceneManager.LoadScene("Tavern");
        }
    }

    public void GoToHealer()
    {
        if (party.LoseMoney(5))
        {
            for (int n = 0; n < party.heroes.Count; ++n)
            {
                Hero h = party.heroes[n];
                // After payment, every hero's health is set to its maximum.
                h.health = h.health_max;
            }
        }
    }

    public void SetUpOpeningChapterText()
    {
        quest_book.chapter_text = quest_book.chapter_texts["ch1"].text;
        party.chapter_texts_seen.Add("ch1");
    }

	// This method runs to see if the player has completed any quests and triggered a chapter opening yet.
    void CheckForChapterTriggers()
    {
        // The first unseen chapter whose required quests are all complete is shown, and the loop
        // stops there. An empty quests_to_finish qualifies at once.
        foreach (StoryText st in quest_book.chapter_texts.Values)
        {
            // skip if we've seen this text already
            if (party.chapter_texts_seen.Contains(st.name))
            {
                continue;
            }
            else
            {
                bool go_to_chapter_text = true;
                foreach (string quest_name in st.quests_to_finish)
                {
                    if (!party.completed_quests.Contains(quest_name))
                    {
                        go_to_chapter_text = false;
                        break;
                    }
                }
                if (go_to_chapter_text)
                {
                    Debug.Log("Showing chapter text: " + st.name);
                    quest_book.chapter_text = st.text;
                    party.chapter_texts_seen.Add(st.name);
                    SceneManager.LoadScene("Story");
                    break;
                }
            }
		}
    }

    void CheckForNewQuests()
    {
        Debug.Log("Checking for new quests.");
        foreach (string key in quest_book.quests.Keys)
        {
            // Already have or already completed? Skip.
            Quest q = quest_book.quests[key];
            // Quests already completed or already offered are never added twice.
            if (party.completed_quests.Contains(q.name) || party.available_quests.Contains(q.name))
            {
                continue;
            }
            // Fame requirement met?
            if (party.fame >= q.min_fame)
            {
                // Previous quests are all completed?
                var prev_quests = q.previous_quests;
                bool will_add = true;
                foreach (string pq in prev_quests)
                {
                    // Empty names in previous_quests are ignored, so a list holding only empty
                    // strings adds no requirement.
                    if (!pq.Equals(string.Empty) && !party.completed_quests.Contains(pq))
                    {
                        will_add = false;
                        break;
                    }
                }
                if (will_add)
                {
                    party.available_quests.Add(q.name);
                }
            }
        }
    }

    public void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream fs = File.Create(Application.persistentDataPath + "/save.dat");
        Debug.Log(Application.persistentDataPath);
        // Only the party is written; the quest book and portraits are not saved.
        bf.Serialize(fs, this.party);
        fs.Close();
        Debug.Log("Game saved.");
    }

    public void Load()
    {
        // Reset runs first to rebuild portraits and the scene hook; then the loaded party replaces
        // the fresh one.
        Reset();
        BinaryFormatter bf = new BinaryFormatter();
        using FileStream fs = File.Open(Application.persistentDataPath + "/save.dat", FileMode.Open);
        party = (Party)bf.Deserialize(fs);
        fs.Close();

        Debug.Log("Game loaded.");
        SceneManager.LoadScene("Town");
    }
}
