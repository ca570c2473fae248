/*
 * Starts the server project's DLL with dotnet on a free loopback port and points both URL
 * environment variables at it. The DLL comes from stubs/SpeedyServer, built in the same
 * configuration as the tests. The constructor returns only once the port accepts connections, so
 * tests never race the server's start-up. Dispose ends the process when the fixture's tests are
 * done.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace EvvaZo.Speedy.Tests
{
    /// <summary>
    /// Starts the API stand-in with its sample data on a free loopback port and points
    /// SPEEDY_API_URL and SPEEDY_IMAGE_URL at it.
    /// </summary>
    public sealed class SpeedyServerFixture : IDisposable
    {
        private readonly Process server;

        public SpeedyServerFixture()
        {
            // Port 0 lets the system choose a free port; the listener stops at once so the server
            // can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var here = AppContext.BaseDirectory;
            // If the path has no "/tests/" segment, IndexOf gives -1 and Substring throws.
            var root = here.Substring(0, here.IndexOf("/tests/", StringComparison.Ordinal));
            // TrimEnd lets GetDirectoryName drop the target-framework folder, so for
            // ".../bin/Debug/net10.0/" this gives "Debug".
            var configuration = Path.GetFileName(Path.GetDirectoryName(here.TrimEnd('/')));
            var folder = Path.Combine(root, "stubs", "SpeedyServer");
            var start = new ProcessStartInfo("dotnet", $"bin/{configuration}/net10.0/SpeedyServer.dll sample-data.json --urls http://127.0.0.1:{port}")
            {
                WorkingDirectory = folder,
                RedirectStandardOutput = true,
            };
            server = Process.Start(start);
            // Reading stdout keeps the redirected pipe from filling and blocking the server.
            server.OutputDataReceived += (sender, e) => { };
            server.BeginOutputReadLine();

            Url = $"http://127.0.0.1:{port}";
            Environment.SetEnvironmentVariable("SPEEDY_API_URL", Url);
            Environment.SetEnvironmentVariable("SPEEDY_IMAGE_URL", Url);

            // Polls every 100 ms; once 30 seconds pass or the server exits, the filter no longer
            // matches and the SocketException escapes, failing the fixture.
            for (var deadline = DateTime.Now.AddSeconds(30); ; Thread.Sleep(100))
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException) when (DateTime.Now < deadline && !server.HasExited)
                {
                }
            }
        }

        public string Url { get; }

        public void Dispose()
        {
            // WaitForExit makes sure the process is gone before the next fixture picks a port.
            server.Kill();
            server.WaitForExit();
        }
    }
}
