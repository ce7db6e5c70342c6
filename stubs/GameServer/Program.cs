// Stand-in for the game's REST server: console start (port from the first argument, or 5055) and in-process start for tests.
using System.Net;
using System.Net.Sockets;

namespace GameServer;

public static class GameServerHost
{
    public static GameServerApp Start(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        var app = new GameServerApp(port);
        Console.WriteLine("listening on " + app.BaseUrl);
        return app;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        var app = GameServerHost.Start(args.Length > 0 ? int.Parse(args[0]) : 5055);
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
        stop.Wait();
        app.Stop();
    }
}
