/*
 * Opens scene 0, then runs each stdin line as a command, echoing piped lines and printing errors.
 */
using System;

Game.Open(0);
Console.WriteLine(Game.Help);
for (string line; (line = Console.ReadLine()) != null; )
{
    if (Console.IsInputRedirected)
        Console.WriteLine("> " + line);
    try
    {
        Game.Run(line);
    }
    catch (Exception e)
    {
        Console.WriteLine(e.Message);
    }
}
