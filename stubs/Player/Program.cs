// Stand-in for the engine's player: loads the scene (Scene.Build), lets its Awake run the start-up,
// then plays frames until the title screen is up, printing each text as it appears.
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Player <folder for persistentDataPath>");
            return 2;
        }
        Directory.CreateDirectory(args[0]);
        Application.persistentDataPath = Path.GetFullPath(args[0]);
        Frames.Reset();
        Scene scene = Scene.Build();
        HashSet<TextMeshProUGUI> shown = new HashSet<TextMeshProUGUI>();
        scene.Start();
        bool up = Frames.RunUntil(() =>
        {
            PrintNewTexts(scene.root, shown);
            return !scene.screenManager.fadingScreen.activeSelf && !scene.inputManager.IsInputDisabled();
        });
        PrintNewTexts(scene.root, shown);
        return up && Frames.errors.Count == 0 ? 0 : 1;
    }

    static void PrintNewTexts(GameObject root, HashSet<TextMeshProUGUI> shown)
    {
        foreach (TextMeshProUGUI text in root.GetComponentsInChildren<TextMeshProUGUI>())
        {
            if (text.color.a > 0 && !string.IsNullOrEmpty(text.text) && shown.Add(text))
            {
                Console.WriteLine(text.text);
            }
        }
    }
}
