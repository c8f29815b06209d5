using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace KAcActivBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server as its own process on a free loopback port, started
    /// as the README starts it, with the user ana whose password is secreta.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public readonly string Port;
        private Process process;

        public StandInServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        public void Start()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KAcActivServer.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " ana=secreta")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The server prints its first line once it listens; the rest is drained.
            process.StandardOutput.ReadLine();
            Task.Run(() => process.StandardOutput.ReadToEnd());
        }

        public void Kill()
        {
            process.Kill();
            process.WaitForExit();
        }

        public void Dispose()
        {
            Kill();
        }

        public KAcActiv Connect()
        {
            var kactiv = new KAcActiv();
            kactiv.Set_Appserver("127.0.0.1", Port);
            return kactiv;
        }

        public KAcActiv LogIn()
        {
            KAcActiv kactiv = Connect();
            object dataOut;
            string error;
            kactiv.ProgramLogin(new object[] { "ana", "secreta" }, out dataOut, out error);
            return kactiv;
        }
    }
}
