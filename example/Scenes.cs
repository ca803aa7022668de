// Builds each scene's objects when it loads and sets the fields that the scripts read, as the
// editor would have set them.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The order of registration is the build order: a Scene's buildIndex is its place in this list, so
/// Title is 0 and GameOver is 7. SceneManager.LoadScene logs an error for any name left out.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene("Title", Title);
        EngineLoop.RegisterScene("Town", Town);
        EngineLoop.RegisterScene("Story", Story);
        EngineLoop.RegisterScene("Tavern", Tavern);
        EngineLoop.RegisterScene("QuestSplashScreen", QuestSplashScreen);
        EngineLoop.RegisterScene("Adventure", Adventure);
        EngineLoop.RegisterScene("QuestOutroScreen", QuestOutroScreen);
        EngineLoop.RegisterScene("GameOver", GameOver);
    }

    /// <summary>
    /// Each new GameObject starts as a root of the loaded hierarchy, and SetParent moves it under
    /// the parent. An object built inactive hides itself, and everything later placed under it,
    /// from Screen.Show and Screen.Buttons.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform);
        if (!active) g.SetActive(false);
        return g;
    }

    /// <summary>
    /// Every Text gets an object of its own, so Screen.Show prints it as a separate line unless
    /// that object or its parent carries a Button.
    /// </summary>
    static Text Txt(string name, GameObject parent = null, string text = "")
    {
        Text t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// The label is both the object's name and its child Text, so Screen.Label reads it back and
    /// typing it clicks the button; a null action leaves onClick empty.
    /// </summary>
    static Button Btn(string label, GameObject parent, UnityAction click, bool active = true)
    {
        Button b = Obj(label, parent, active).AddComponent<Button>();
        Txt("Text", b.gameObject, label);
        if (click != null) b.onClick.AddListener(click);
        return b;
    }

    /// <summary>
    /// A clip carries only its name, which is what Screen.Show prints after Music: and Sounds:.
    /// </summary>
    static AudioClip Clip(string name) => new AudioClip { name = name };

    static List<Image> Portraits()
    {
        List<Image> images = new List<Image>();
        for (int i = 1; i <= 4; i++) images.Add(Obj("Hero " + i).AddComponent<Image>());
        return images;
    }

    static void Title()
    {
        // Of all the builders, only Title makes these objects; no later scene builds them again.
        Obj("Game Manager").AddComponent<GameManager>();
        Obj("Quest Book").AddComponent<QuestBook>();
        GameObject sound_player = Obj("Sound Player");
        sound_player.AddComponent<AudioSource>();
        // These fields are in place before the script's Awake even though they are set after
        // AddComponent, because Awake waits until the builder returns.
        SoundPlayer sound = sound_player.AddComponent<SoundPlayer>();
        sound.pick_move = Clip("click");
        sound.hero_hurt = Clip("hero hurt");
        sound.foe_hurt = Clip("foe hurt");
        sound.echo = Clip("echo");
        sound.win = Clip("win");
        sound.lose = Clip("lose");
        sound.heal = Clip("heal");
        sound.story = Clip("story");
        GameObject globals = Obj("Globals");
        globals.AddComponent<Globals>();
        // Music Player hangs under Globals instead of being a root of its own.
        GameObject music_player = Obj("Music Player", globals);
        music_player.AddComponent<AudioSource>();
        MusicPlayer music = music_player.AddComponent<MusicPlayer>();
        music.music_title = Clip("title");
        music.music_town = Clip("town");
        music.music_happy = Clip("happy");
        music.music_adventure = Clip("adventure");
        music.music_battle = Clip("battle");
        music.music_tavern = Clip("tavern");
        music.music_sad = Clip("sad");

        Obj("Cube").AddComponent<TitleCubeSpin>();
        TitleScreen title = Obj("TitleScreen").AddComponent<TitleScreen>();
        // The about panel starts inactive, so its text stays off the screen until the panel is
        // activated.
        title.panel_about = Obj("panel_about", null, false);
        Txt("About Text", title.panel_about, "Lead a party of heroes on quests, then spend their tales in the tavern. Click anywhere to close.");
        Btn("Start", null, title.StartGame);
        Btn("Load", null, title.Load);
        Btn("About", null, title.About);
    }

    static void Story()
    {
        StoryChapter chapter = Obj("StoryChapter").AddComponent<StoryChapter>();
        // The chapter's Text starts empty, and Screen.Show skips an empty Text, so nothing shows
        // until StoryChapter fills it.
        chapter.text = Txt("Chapter Text");
        Btn("Go", null, chapter.Go);
    }

    static void Town()
    {
        TownManager town = Obj("TownManager").AddComponent<TownManager>();
        Obj("Quests Panel");
        Txt("Party Info Text");
        // This is the quest template. Its Start object has a Button but no Text, so Screen.Label
        // falls back to the first Text under the quest, which is Name; a copy is therefore clicked
        // by typing the quest's name, as the tests do with The Lost Lamb.
        GameObject quest = Obj("prefab_quest");
        Txt("Name", quest);
        Txt("Description", quest);
        Txt("Difficulty", quest);
        Obj("Start", quest).AddComponent<Button>();
        // MakePrefab takes the template out of the roots, so the template itself is never shown or
        // awoken and only its copies appear.
        town.prefab_quest = EngineLoop.MakePrefab(quest);
        Btn("Tavern", null, town.GoToTavern);
        Btn("Healer", null, town.GoToHealer);
        Btn("Save", null, town.Save);
        Btn("Load", null, town.Load);
        Btn("Quit", null, town.Quit);
    }

    static void QuestSplashScreen()
    {
        QuestSplashScreen splash = Obj("QuestSplashScreen").AddComponent<QuestSplashScreen>();
        splash.hero_images = Portraits();
        splash.quest_title = Txt("Quest Title");
        Btn("Go", null, splash.GetGoing);
        Btn("Cancel", null, splash.Cancel);
    }

    static void QuestOutroScreen()
    {
        QuestOutroScreen outro = Obj("QuestOutroScreen").AddComponent<QuestOutroScreen>();
        outro.hero_images = Portraits();
        outro.quest_title = Txt("Quest Title", null, "Quest complete!");
        outro.narration = Txt("Narration");
        Btn("Forward", null, outro.GetGoing);
    }

    static void GameOver()
    {
        GameOver game_over = Obj("GameOver").AddComponent<GameOver>();
        Btn("Title", null, game_over.GetGoing);
    }

    /// <summary>
    /// The Button is added after MakePrefab, on an object already out of the roots. Instantiate of
    /// this component returns the Button at the same component index on the new copy.
    /// </summary>
    static Button PrefabButton()
    {
        GameObject button = Obj("Button");
        Txt("Text", button);
        return EngineLoop.MakePrefab(button).AddComponent<Button>();
    }

    static NarrationBox Narration()
    {
        Text text = Txt("Narration Text");
        NarrationBox narration = text.gameObject.AddComponent<NarrationBox>();
        // At Text.preferredHeight's 16 pixels a line, 240 leaves room for 15 lines, the count the
        // narration test expects after old lines are dropped.
        narration.max_pixel_height = 240;
        return narration;
    }

    /// <summary>
    /// Child 0 the skills and mood; child 1 the mood background with the portrait and a holder of the
    /// active-hero marker and the name; children 2 and 3 the health and stress bars with their texts.
    /// </summary>
    static GameObject[] HeroDisplays(System.Action<int> select = null)
    {
        GameObject[] displays = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // The array and the names follow the same index, so Hero Display 1 is element 0.
            GameObject display = displays[i] = Obj("Hero Display " + (i + 1));
            Txt("Info", display);
            GameObject mood = Obj("Mood", display);
            mood.AddComponent<Image>();
            Obj("Portrait", mood).AddComponent<Image>();
            GameObject holder = Obj("Holder", mood);
            Txt("Active Marker", holder, "->");
            Text name = Txt("Name", holder);
            // The loop variable is copied because a for loop's variable is shared by every lambda;
            // without n, each name would call select(4).
            int n = i;
            // Only the tavern passes select, so only there does a hero's name become a button, and
            // Screen.Label then reads that name.
            if (select != null) name.gameObject.AddComponent<Button>().onClick.AddListener(() => select(n));
            // Health is built before Stress, which makes them children 2 and 3 as the summary
            // says. Each Readout is the line the screen shows, such as Health: 10/10.
            foreach (string bar in new[] { "Health", "Stress" })
            {
                GameObject slider = Obj(bar, display);
                slider.AddComponent<Slider>();
                Obj("Background", slider);
                Obj("Fill Area", slider);
                Obj("Handle Slide Area", slider);
                Txt("Readout", slider);
            }
        }
        return displays;
    }

    static void Adventure()
    {
        AdventureManager adventure = Obj("AdventureManager").AddComponent<AdventureManager>();
        adventure.background = Obj("Background").AddComponent<Image>();
        adventure.backgrounds = new List<Sprite>();
        for (int i = 0; i < 3; i++) adventure.backgrounds.Add(new Sprite { name = "background " + i });
        adventure.mood_bg_good = new Sprite { name = "good mood" };
        adventure.mood_bg_bad = new Sprite { name = "bad mood" };
        GameObject challenge = Obj("Challenge Panel");
        Txt("Title", challenge);
        Txt("Description", challenge);
        Txt("Rounds", challenge);
        Obj("Challenge Steps Holder");
        adventure.hero_displays = HeroDisplays();
        Narration();

        GameObject step = Obj("Challenge Step");
        step.AddComponent<Toggle>();
        // Toggle and Text share the step's object, so Screen.Show prints the step with [x] or [ ]
        // in front, which the tests check for a cleared step.
        step.AddComponent<Text>();
        adventure.prefab_challenge_step = EngineLoop.MakePrefab(step);
        adventure.prefab_button = PrefabButton();

        adventure.panel_actions = Obj("panel_actions");
        // Act and Strive call the same method and differ only in the flag; the tests show that
        // striving adds +2 to the roll.
        Btn("Act", adventure.panel_actions, () => adventure.ActButtonPressed(false));
        Btn("Strive", adventure.panel_actions, () => adventure.ActButtonPressed(true));
        Btn("Help", adventure.panel_actions, adventure.HelpButtonPressed);
        Btn("Rest", adventure.panel_actions, adventure.RestButtonPressed);
        Btn("Wait", adventure.panel_actions, adventure.WaitButtonPressed);
        Btn("Rally", adventure.panel_actions, adventure.RallyButtonPressed);
        adventure.panel_list = Obj("panel_list");
        // The choice panel and the three end buttons below start inactive, so none of them is
        // listed until it is activated.
        adventure.panel_next_challenge_choice = Obj("panel_next_challenge_choice", null, false);
        Txt("Prompt", adventure.panel_next_challenge_choice, "Which way now?");
        Obj("Choices", adventure.panel_next_challenge_choice);
        adventure.button_victory = Btn("Victory!", null, adventure.GoToQuestVictoryScreen, false).gameObject;
        adventure.button_nextchallenge = Btn("Next Challenge", null, () => adventure.StartChallenge(""), false).gameObject;
        adventure.button_failure = Btn("Defeat", null, adventure.GoToQuestFailureScreen, false).gameObject;
    }

    static void Tavern()
    {
        TavernManager tavern = Obj("TavernManager").AddComponent<TavernManager>();
        tavern.bartender_comments = new List<string> {
            "The barkeep polished a mug and asked how the roads were.",
            "\"Heroes again? Mind the furniture this time.\"",
            "The barkeep slid a bowl of oats down the counter." };
        tavern.mood_bg_good = new Sprite { name = "good mood" };
        tavern.mood_bg_bad = new Sprite { name = "bad mood" };
        tavern.money_counter = Txt("Silver");
        tavern.fame_counter = Txt("Fame");
        // The boast list comes first, so that a hero's name typed while boasting picks the audience.
        tavern.panel_boast_list = Obj("panel_boast_list", null, false);
        Txt("Title", tavern.panel_boast_list, "Boast to:");
        Txt("Hint", tavern.panel_boast_list, "Who hears the tale?");
        Obj("Boast Buttons", tavern.panel_boast_list);
        tavern.panel_tales = Obj("panel_tales");
        Txt("Title", tavern.panel_tales, "Tales:");
        Txt("Hint", tavern.panel_tales, "Click a tale to boast of it.");
        Obj("Tale Buttons", tavern.panel_tales);
        // Passing SelectHero turns each display's name into a button that calls it with that
        // display's index, 0 to 3.
        tavern.hero_displays = HeroDisplays(tavern.SelectHero);
        Narration();
        tavern.prefab_button = PrefabButton();

        tavern.panel_tavern_guests = Obj("panel_tavern_guests");
        GameObject guest = Obj("Tavern Guest");
        GameObject look = Obj("Guest", guest);
        Obj("Portrait", look).AddComponent<Image>();
        GameObject info = Obj("Info", look);
        Obj("Frame", info);
        Txt("Name", info);
        Obj("Talk", guest).AddComponent<Button>();
        // Neither the Talk button nor its parent has a Text, so its label is the first Text found
        // under Tavern Guest, which is the guest's Name.
        tavern.prefab_tavern_guest_display = EngineLoop.MakePrefab(guest);

        tavern.panel_tavern_actions = Obj("panel_tavern_actions");
        Btn("Relax", tavern.panel_tavern_actions, tavern.Relax);
        Btn("Leave", tavern.panel_tavern_actions, tavern.LeaveButtonPressed);

        // ModalWindow sits on the window's root; its Yes and No buttons get no listener here.
        GameObject modal = Obj("Modal Canvas");
        modal.AddComponent<ModalWindow>();
        Obj("Shade", modal);
        GameObject window = Obj("Window", modal);
        Obj("Background", window);
        Obj("Frame", window);
        Obj("Modal Image", window).AddComponent<Image>();
        Txt("Message", window);
        Btn("Yes", window, null);
        Btn("No", window, null);
    }
}
