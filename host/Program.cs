// The start: does Unity's part for the first scene. It holds no game logic.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main()
    {
        // The launch scene: one object holding SceneLaunchManager.
        new GameObject("SceneLaunchManager").AddComponent<SceneLaunchManager>();
        bool loaded = EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SceneHome", 10f);
        EngineLoop.Run(1f);
        foreach (string line in Debug.Entries)
            Console.WriteLine(line);
        Console.WriteLine("Scene loaded: " + SceneManager.GetActiveScene().name);
        return loaded && Debug.Errors.Count == 0 ? 0 : 1;
    }
}
