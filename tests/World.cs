using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets a fresh world, its own save folder, and no way out to the internet unless it goes online through the settings server stand-in.</summary>
public abstract class WorldTest : IDisposable
{
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "dinotest-" + Guid.NewGuid().ToString("N"));
    SettingsServer server;

    protected WorldTest()
    {
        EngineHost.Reset();
        Application.persistentDataPath = SaveFolder;
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
        closed.Stop();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        server?.Stop();
        Environment.SetEnvironmentVariable("HTTP_PROXY", null);
        if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
    }

    /// <summary>Builds the first scene and runs it until PluginManager has loaded the next scene.</summary>
    protected GameObject StartGame(bool online)
    {
        if (online && server == null)
        {
            server = new SettingsServer(FirstScene.SettingsFolder());
            server.Start();
            Environment.SetEnvironmentVariable("HTTP_PROXY", server.Url);
        }
        var persistent = FirstScene.Build("http://settings.example/");
        for (int i = 0; i < 500 && SceneManager.GetActiveScene().name == ""; i++) EngineHost.RunFrames(1);
        return persistent;
    }
}
