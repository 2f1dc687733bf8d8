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
    catch (Exception e) when (e is ArgumentException or FormatException or IndexOutOfRangeException)
    {
        Console.WriteLine(e.Message);
    }
}
