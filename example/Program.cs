using System;

namespace Example
{
    /// <summary>
    /// Starts the game and reads typed commands from standard input, a line each; after each one it
    /// prints what the screen shows. See README.md for the commands.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Host host = new Host();
            Console.WriteLine(host.Screen());
            string line;
            while (!host.Quit && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(host.Run(line));
            }
        }
    }
}
