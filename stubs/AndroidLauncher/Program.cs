// Stand-in for Android's home-screen launcher: starts the head's activity marked MainLauncher
// and shows the screen after each command read from standard input, until quit or end of input.
// Besides the screen's commands it takes the device's own events: offline, online, push TEXT.
using System;
using System.IO;
using System.Reflection;
using Android.Host;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Plugin.Connectivity;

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
    string[] words = line.Trim().Split(' ', 2);
    Action deviceEvent = words[0] switch
    {
        "offline" => () => CrossConnectivity.SetConnected(false),
        "online" => () => CrossConnectivity.SetConnected(true),
        "push" when words.Length == 2 => () => OneSignal.Current.Receive(new OSNotification { payload = new OSNotificationPayload { body = words[1] } }),
        _ => null
    };
    try
    {
        await (deviceEvent == null ? screen.Run(line) : screen.Run(deviceEvent));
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
