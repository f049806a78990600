// Stand-in for Android's home-screen launcher: starts the head's activity marked MainLauncher
// and shows the screen after each command read from standard input, until quit or end of input.
using System;
using System.IO;
using System.Reflection;
using Android.Host;

// What the app writes to the console goes where Android sends it (logcat): standard error.
TextWriter display = Console.Out;
Console.SetOut(Console.Error);
Screen screen = await Screen.Launch(Assembly.Load("CyreToDroid"));
display.WriteLine(screen.Render());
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
        display.WriteLine(e.Message);
        continue;
    }
    display.WriteLine();
    display.WriteLine(screen.Render());
}
await screen.Close();
