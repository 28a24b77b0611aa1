using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RhythmDestruction_Windows;

namespace Game.Tests
{
    /// <summary>
    /// Starts the game server stand-in (stubs/GameServer) on a free loopback port, from its own data file, and
    /// points the game at it the way the config setting does (Game1.WEBSERVER).
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly Process server;
        public string BaseUrl { get; private set; }

        public ServerFixture()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string config = AppContext.BaseDirectory.Contains("Release") ? "Release" : "Debug";
            string dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/GameServer/bin", config, "net10.0/GameServer.dll"));
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true };
            server = Process.Start(start);
            server.StandardOutput.ReadLine(); // it prints its address once it listens

            BaseUrl = "http://127.0.0.1:" + port + "/leaderboard/";
            Game1.WEBSERVER = BaseUrl;
        }

        public void Dispose()
        {
            if (!server.HasExited)
                server.Kill();
            server.Dispose();
        }
    }
}
