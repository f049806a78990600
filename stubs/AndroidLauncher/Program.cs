// Stand-in for Android's home-screen launcher: starts the head's activity marked MainLauncher
// and shows the screen after each command read from standard input, until quit or end of input.
using System;
using System.Reflection;
using Android.Host;

Screen screen = await Screen.Launch(Assembly.Load("CyreToDroid"));
Console.WriteLine(screen.Render());
string line;
while (!screen.IsClosed && (line = Console.ReadLine()) != null)
{
    if (line.Trim() == "")
    {
        continue;
    }
    try
    {
        await screen.Run(line);
    }
    catch (ArgumentException e)
    {
        Console.WriteLine(e.Message);
        continue;
    }
    Console.WriteLine();
    Console.WriteLine(screen.Render());
}
await screen.Close();
