using System;
using System.IO;
using UnityEngine;

// The start: plays Unity's part. Loads Splash, then reads one command a line and prints the screen.
public static class Program
{
    public static void Main(string[] args)
    {
        int width = args.Length >= 2 ? int.Parse(args[0]) : 1080;
        int height = args.Length >= 2 ? int.Parse(args[1]) : 1920;
        Commands.Launch(Path.GetFullPath("data"), width, height);
        Console.WriteLine(Commands.Screen());
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Commands.Run(line);
            Console.WriteLine(Commands.Screen());
        }
    }
}
