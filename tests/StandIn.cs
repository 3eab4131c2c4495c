/*
 * Runs a built service from the stubs folder as a child dotnet process on a free loopback port,
 * passes it that port and a data file, and blocks until it accepts connections.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests;

/// <summary>Starts a stand-in of stubs/ on a free port of 127.0.0.1 and stops it when disposed.</summary>
public sealed class StandIn : IDisposable
{
    private readonly Process _process;

    public StandIn(string name, string dataFile)
    {
        // Port 0 lets the OS pick a free port. The listener stops at once so the child can bind
        // that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        // The test runs from tests/<project>/bin/<configuration>/<framework>/.
        var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
        var root = output.Parent!.Parent!.Parent!.Parent!.Parent!.FullName;
        // output.Parent.Name is the test's build configuration, so the service build of the same
        // configuration runs.
        var dll = Path.Combine(root, "stubs", name, "bin", output.Parent.Name, "net10.0", name + ".dll");
        var data = Path.Combine(AppContext.BaseDirectory, "data", dataFile);
        var start = new ProcessStartInfo("dotnet", $"\"{dll}\" {Port} \"{data}\"") { UseShellExecute = false };
        start.EnvironmentVariables["Logging__LogLevel__Default"] = "Warning";
        _process = Process.Start(start)!;

        // Retries every 100 ms. The filter lets the SocketException escape after 100 tries or once
        // the process has exited, so the constructor fails instead of waiting forever.
        for (var tries = 0; ; tries++)
        {
            try
            {
                using var client = new TcpClient("127.0.0.1", Port);
                return;
            }
            catch (SocketException) when (tries < 100 && !_process.HasExited)
            {
                Thread.Sleep(100);
            }
        }
    }

    public int Port { get; }

    public string Url => $"http://127.0.0.1:{Port}";

    /// <summary>
    /// Kills the child and waits for it to exit before releasing the process handle.
    /// </summary>
    public void Dispose()
    {
        _process.Kill();
        _process.WaitForExit();
        _process.Dispose();
    }
}
