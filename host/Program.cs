// The start: plays the Unity player's part for the game's own classes. It registers the boot scenes,
// loads "menu", runs frames and reads a user's acts from standard input, one per line:
//   key <KeyCode> | click <Type>.<Method> [arg] | press <Button> | wait <seconds> | look | quit
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            Boot.RegisterScenes();
            SceneManager.LoadScene("menu");
            EngineLoop.RunFrames(5);
            string line;
            while ((line = Console.ReadLine()) != null)
                if (!Commands.Run(line)) break;
        }
    }
}
