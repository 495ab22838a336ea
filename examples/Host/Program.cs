// The engine's part: makes the Main object, runs the frames for the seconds given (default 3)
// and prints the screen.
using System;
using System.Threading;
using UnityEngine;

float seconds = args.Length > 0 ? float.Parse(args[0]) : 3f;
Main main = Main.Instance;
for (int frame = 0; frame < seconds * 30 && !Application.isQuit; frame++)
{
    Engine.Frame();
    Thread.Sleep(33);
}
Console.Write(Engine.Screen());
