// The game server's stand-in (part console start): dotnet run --project stubs/GameServer -- [host] [tcpPort] [httpPort]; runs until stdin closes or Ctrl+C.
using System;
using System.Threading;

string host = args.Length > 0 ? args[0] : "127.0.0.1";
using var server = new GameServer(host);
server.Start(args.Length > 1 ? int.Parse(args[1]) : 0, args.Length > 2 ? int.Parse(args[2]) : 0);
Console.WriteLine("Game server: TCP " + host + ":" + server.TcpPort + ", HTTP " + server.HttpBase + " (api/, ext/, dlc/)");

var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
stop.Wait();
