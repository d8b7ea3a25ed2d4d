// The first scene's part (no Unity runs here): starts the game server stand-in on loopback, creates the
// objects the scene holds (named as the Android stand-in addresses them) and runs engine frames until
// the game quits or the frame count given on the command line (default 600) is reached.
using System;
using UnityEngine;

int frames = args.Length > 0 ? int.Parse(args[0]) : 600;

GameServer.Server server = new GameServer.Server();
server.Start();

new GameObject("PluginRequest").AddComponent<PluginRequest>();
new GameObject(AndroidStandIn.ResponseObject).AddComponent<PluginResponse>();
new GameObject("BusyWindow").AddComponent<BusyWindow>();
new GameObject("GameMgr").AddComponent<GameMgr>();

int ran = EngineLoop.Run(frames);
Console.WriteLine("[example] ran " + ran + " frames" + (Application.isQuit ? ", the game quit" : ""));
server.Stop();
