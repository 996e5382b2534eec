using System;
using System.IO;
using System.Runtime.CompilerServices;

// Where the checkout lies, from this file's own path at build time (works wherever the test binaries are built).
static class TestRepo
{
    public static readonly string Root = Path.GetDirectoryName(Path.GetDirectoryName(Here()));
    static string Here([CallerFilePath] string path = "") { return path; }

    // The game-server stand-in, built beside the tests through the project reference.
    public static readonly string ServerExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServer.exe");
}
