// The start: loads the Startup scene (or the scenes named as arguments, as the editor's direct
// load does), then reads one host action a line from standard input and prints the screen after
// each. End of input, or Application.Quit, ends the program.
using System;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = Host.Start(args);
            string line;
            while (!Application.hasQuit && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                var error = host.Do(line);
                if (error != null) Console.WriteLine("  (" + error + ")");
                else Console.Write(host.Screen());
            }
            if (Application.hasQuit) Console.WriteLine("(the game quit)");
            Application.Quit();
        }
    }
}
