using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// Jobs 35-46 (rooms, dance rounds, rift): the game client logged in as alice on the game-server stand-in
// (stubs/GameServer, started as a process), the room and rift scenes loaded from their descriptions.
[Collection("engine")]
public class RoomTests : IDisposable
{
    readonly Process server;
    readonly int tcpPort;

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    static string ServerExe()
    {
        string slot = Environment.GetEnvironmentVariable("SLOT");
        if (!string.IsNullOrEmpty(slot) && File.Exists(Path.Combine(slot, "GameServer/bin/Debug/net48/GameServer.exe")))
            return Path.Combine(slot, "GameServer/bin/Debug/net48/GameServer.exe");
        for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            foreach (string c in new[] { "GameServer/bin/Debug/net48/GameServer.exe", "stubs/GameServer/bin/Debug/net48/GameServer.exe" })
                if (File.Exists(Path.Combine(d.FullName, c))) return Path.Combine(d.FullName, c);
        throw new FileNotFoundException("GameServer.exe not built (dotnet build Game.sln)");
    }

    // The project's src folder, from where this file was compiled.
    static string Src([System.Runtime.CompilerServices.CallerFilePath] string here = "")
    {
        return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(here)), "src");
    }

    public RoomTests()
    {
        string gameData = Path.Combine(Path.GetTempPath(), "room-" + Path.GetRandomFileName());
        Environment.SetEnvironmentVariable("GAME_DATA", gameData);
        tcpPort = FreePort();
        server = Process.Start(new ProcessStartInfo("mono", "\"" + ServerExe() + "\" --tcp-port " + tcpPort + " --http-port " + FreePort()
            + " --patchlist \"" + Path.Combine(gameData, "persistent") + "\" --alive-seconds 600 --account alice:a1 --data \"" + Path.Combine(Src(), "Data") + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
        for (int i = 0; i < 300 && !File.Exists(Path.Combine(gameData, "persistent", "patchlist")); i++) Thread.Sleep(20);
        Thread.Sleep(300);
        Host.Reset();
        Host.SceneDir = Path.Combine(Src(), "Scenes");
    }

    public void Dispose()
    {
        Singleton<ClientSocket>.instance.Close();
        if (!server.HasExited) server.Kill();
    }

    static void Run(double seconds)
    {
        for (int i = 0; i < seconds * 30; i++) { Thread.Sleep(10); Host.Frame(1 / 30f); }
    }

    // Logs alice in (the server seats her in a channel), creates a room (704) and enters it (1000) the way the
    // lobby does, then loads the room screen, which handles the 1001 reply.
    StateRoom EnterRoom()
    {
        UserMgr.getInstance.ReadPatch();
        ClientSocket client = Singleton<ClientSocket>.instance;
        client.ConnectAsync("127.0.0.1", tcpPort);
        for (int i = 0; i < 300 && !client.IsConnected(); i++) Thread.Sleep(10);
        client.SendMessage(600, 2, "alice", "a1", 0, 0);
        UserMgr.getInstance.UserName = "alice";
        new GameObject("NetControl").AddComponent<Msg>();
        new GameObject("AssetUpdate").AddComponent<AssetUpdate>();   // kept from the start scene
        Run(0.5);
        client.SendMessage(700, 4, "Alice's room", (byte)0);
        client.SendMessage(1000, 0, (byte)1);
        client.still = true;
        ModelLocator.getInstance.MyCreateRoom = false;
        Application.LoadLevel("StateRoom");
        Run(1);
        return GameObject.Find("UI Root (2D)/Camera/Anchor - Center/StateRoom").GetComponent<StateRoom>();
    }

    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic).GetValue(o);
    }

    // Job 35: the into reply fills the room name and number and seats alice in slot 0 as the master.
    [Fact]
    public void EnteringARoomShowsItsNameAndSeat()
    {
        StateRoom room = EnterRoom();
        Assert.Equal("Alice's room", room.RoomName.text);
        Assert.Equal("1", room.RoomNum.text);
        Assert.Equal(0, UserMgr.getInstance.MySlot);
        Assert.Equal(0, UserMgr.getInstance.MasterSlot);
    }
}
