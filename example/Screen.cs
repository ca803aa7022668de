// Shows the screen as text (the scene's name, the active texts, the music and sounds, the active
// buttons numbered) and clicks a button by its number or its label.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Screen
{
    /// <summary>Runs frames until nothing has been pending for two seconds of game time, so fades finish.</summary>
    public static void Settle()
    {
        float quiet_since = EngineLoop.time;
        do
        {
            EngineLoop.Frame();
            if (EngineLoop.Busy) quiet_since = EngineLoop.time;
        } while (EngineLoop.time - quiet_since < 2f);
    }

    public static List<Button> Buttons() => EngineLoop.ActiveObjects().Select(g => g.GetComponent<Button>()).Where(b => b != null).ToList();

    /// <summary>The button's own text, else the first text beside it.</summary>
    public static string Label(Button b)
    {
        Text t = b.GetComponentInChildren<Text>() ?? b.transform.parent?.GetComponentInChildren<Text>();
        return t != null ? t.text : b.name;
    }

    public static string Show()
    {
        StringBuilder s = new StringBuilder("\n== " + SceneManager.GetActiveScene().name + " ==\n");
        foreach (GameObject g in EngineLoop.ActiveObjects())
        {
            Text t = g.GetComponent<Text>();
            if (t == null || t.text == string.Empty || g.GetComponent<Button>() != null || g.transform.parent?.GetComponent<Button>() != null) continue;
            Toggle toggle = g.GetComponent<Toggle>();
            s.AppendLine((toggle == null ? "" : toggle.isOn ? "[x] " : "[ ] ") + t.text.TrimEnd('\n'));
        }
        foreach (AudioSource a in EngineLoop.ActiveObjects().Select(g => g.GetComponent<AudioSource>()).Where(a => a != null))
        {
            if (a.isPlaying) s.AppendLine("Music: " + a.clip.name);
            if (a.playedOneShots.Count > 0) s.AppendLine("Sounds: " + string.Join(", ", a.playedOneShots.Select(c => c.name)));
            a.playedOneShots.Clear();
        }
        List<Button> buttons = Buttons();
        for (int i = 0; i < buttons.Count; i++) s.AppendLine("  " + (i + 1) + ". " + Label(buttons[i]));
        return s.ToString();
    }

    /// <summary>Clicks the button of that number or label; an empty input clicks where there is no button.</summary>
    public static bool Click(string input)
    {
        List<Button> buttons = Buttons();
        Button b = int.TryParse(input, out int n) && n >= 1 && n <= buttons.Count ? buttons[n - 1]
            : buttons.FirstOrDefault(x => Label(x).ToLowerInvariant() == input.ToLowerInvariant());
        if (b == null && input != string.Empty) return false;
        EngineLoop.Click(b);
        return true;
    }
}
