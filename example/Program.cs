// The engine's part (not the game's code): starts the game and reads one command a line.
using System;

static class Program
{
    static void Main()
    {
        var example = new Example();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            try
            {
                if (!example.Run(line)) return;
            }
            catch (Exception e)
            {
                // As Unity's console does, a script's exception is shown and the game goes on.
                Console.WriteLine("exception: " + e);
            }
        }
        example.Run("quit");
    }
}
