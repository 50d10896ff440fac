// Starts Stomach Hunters as Unity would: loads scene 0, the menu, then plays the commands read from standard input.
// dotnet run --project example -- [--seed N] [--touch] < commands.txt
using System;

int? seed = null;
bool touch = false;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--seed")
    {
        seed = int.Parse(args[++i]);
    }
    else if (args[i] == "--touch")
    {
        touch = true;
    }
}
Game game = new Game(seed, touch);
string line;
while ((line = Console.ReadLine()) != null)
{
    game.Command(line);
}
