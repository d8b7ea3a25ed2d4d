// The player's part (no Unity runs here): starts the game server stand-in on loopback, registers the scenes
// (Scenes.cs), loads the first one, the splash, and runs engine frames until the game quits or the frame
// count given on the command line (default 600) is reached.
using System;
using UnityEngine;

int frames = args.Length > 0 ? int.Parse(args[0]) : 600;

GameServer.Server server = new GameServer.Server();
server.Start();

Scenes.Register();
Application.LoadLevel(Scenes.Splash);

int ran = EngineLoop.Run(frames);
Console.WriteLine("[example] ran " + ran + " frames" + (Application.isQuit ? ", the game quit" : ""));
server.Stop();
