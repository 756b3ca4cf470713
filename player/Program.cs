// The start: plays the game from typed commands, doing the engine's part through SceneHost.
// Arguments: [level, from 1] [pack, from 0]; without a level the furthest level reached is opened.
using System;
using System.IO;
using UnityEngine;

PlayerPrefs.Open(Path.Combine(AppContext.BaseDirectory, "prefs.txt"));

SceneHost host = new SceneHost(args.Length > 0 ? int.Parse(args[0]) - 1 : -1, args.Length > 1 ? int.Parse(args[1]) : 0);
host.Run(3);
Console.Write(host.Print());
Console.WriteLine("commands: a word to drag, hint, watch, close, quit");

string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    host.Command(line.Trim());
    host.Run(3);
    Console.Write(host.Print());
}
