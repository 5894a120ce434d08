// The start: plays the Unity player's part (README, "Play"). One command a line from standard
// input; the screen is printed after each, log lines go to standard error.
using System;
using NORDERIA.Example;

var player = new Player();
Console.WriteLine(Player.Screen());
for (string line; !player.HasQuit && (line = Console.ReadLine()) != null;)
{
    if (line.Trim().Length == 0) continue;

    Console.WriteLine();
    Console.WriteLine("> " + line.Trim());
    string problem = player.Do(line);
    if (problem != null) Console.WriteLine($"({problem})");
    Console.WriteLine(player.HasQuit ? "(the game quit)" : Player.Screen());
}
