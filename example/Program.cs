// Does the engine's part: registers the scenes, loads Title, then after each input runs frames until
// nothing is pending, shows the screen as text and clicks the button the user types.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        Scenes.Register();
        SceneManager.LoadScene("Title");
        Screen.Settle();
        while (!quit)
        {
            Console.Write(Screen.Show());
            Console.Write("> ");
            string line = Console.ReadLine();
            if (line == null || line.Trim() == "quit") break;
            if (!Screen.Click(line.Trim())) Console.WriteLine("There is no button '" + line.Trim() + "'.");
            Screen.Settle();
        }
    }
}
