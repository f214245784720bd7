using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// dotnet run --project example -- [--data DIR] [--seed N] [--storage DIR] [COMMAND ...]
// Commands come from the arguments, then from standard input, one a line (standard input is read when it is
// not a terminal, or when no command was given). At the end the app quits (OnApplicationQuit, prefs saved),
// unless it quit before (`quit`, Application.Quit): then no further command is read.
public static class Program
{
    static readonly string[] commands = { "frames", "seconds", "tap", "press", "move", "release", "key", "click", "pause", "resume", "quit", "show" };

    public static int Main(string[] args)
    {
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".program");
        string storage = null;
        int seed = 0;
        List<string> lines = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data")
                data = args[++i];
            else if (args[i] == "--seed")
                seed = int.Parse(args[++i]);
            else if (args[i] == "--storage")
                storage = args[++i];
            else if (Array.IndexOf(commands, args[i].Split(' ')[0]) >= 0 || lines.Count == 0)
                lines.Add(args[i]);
            else
                lines[lines.Count - 1] += " " + args[i];
        }

        Host.Start(Path.GetFullPath(data), seed);
        if (storage != null)
            Engine.storageRoots = storage;

        foreach (string line in lines)
            if (Run(line))
                break;
        if (!Engine.quit && (Console.IsInputRedirected || lines.Count == 0))
        {
            string line;
            while (!Engine.quit && (line = Console.ReadLine()) != null)
                Run(line);
        }
        if (!Engine.quit)
            Host.Command("quit");
        return 0;
    }

    static bool Run(string line)
    {
        Console.Write(Host.Command(line));
        return Engine.quit;
    }
}
