using System;
using System.IO;

// The player: dotnet run --project player -- [scene] [--data FOLDER], then one input line at a time on standard input.
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = "Menu";
        string data = Host.DefaultDataFolder;
        for (int i = 0; i < args.Length; i++)
        {
            // "--data" takes the next argument. A trailing "--data" with nothing after it, like
            // any other argument, becomes the scene, and the last one wins.
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else scene = args[i];
        }
        Host.Boot(data, Environment.TickCount);   // Unity's Random is seeded from the clock
        Host.Load(scene);
        string line;
        // Runs until end of input. A line that is not understood is reported on standard error and
        // the loop goes on.
        while ((line = Console.ReadLine()) != null)
            if (!Host.Command(line)) Console.Error.WriteLine("Not understood: " + line);
        return 0;
    }
}
