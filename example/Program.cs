using System;
using System.IO;

// Plays the game at a terminal: one command a line, the screen printed after each.
public static class Program
{
    public static void Main()
    {
        Host.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "grid-puzzle"));
        Console.WriteLine(Host.Help);
        Console.Write(Host.Screen());
        bool echo = Console.IsInputRedirected;
        while (true)
        {
            if (!echo) Console.Write("> ");
            var line = Console.ReadLine();
            if (line == null || line.Trim() == "quit") break;
            if (line.Trim().Length == 0) continue;
            if (echo) Console.WriteLine("> " + line.Trim());
            Console.Write(Host.Command(line));
        }
    }
}
