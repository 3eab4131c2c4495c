using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace QUAVAZO.Tests;

/// <summary>Starts a stand-in of stubs/ on a free port of 127.0.0.1 and stops it when disposed.</summary>
public sealed class StandIn : IDisposable
{
    private readonly Process _process;

    public StandIn(string name, string dataFile)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        // The test runs from tests/<project>/bin/<configuration>/<framework>/.
        var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
        var root = output.Parent!.Parent!.Parent!.Parent!.Parent!.FullName;
        var dll = Path.Combine(root, "stubs", name, "bin", output.Parent.Name, output.Name, name + ".dll");
        _process = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { dll, Port.ToString(), Path.Combine(AppContext.BaseDirectory, "data", dataFile) } })!;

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

    public void Dispose()
    {
        _process.Kill();
        _process.WaitForExit();
        _process.Dispose();
    }
}
