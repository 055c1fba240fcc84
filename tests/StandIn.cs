using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace KNmRetceBD.Tests
{
    /// <summary>
    /// Arranca el stand-in del Adminitrador de Servicios (mono) en un puerto libre y lo termina al final
    /// </summary>
    public class StandIn : IDisposable
    {
        private static readonly string Exe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
            "../../../../stubs/KNmRetceWCF/bin/Debug/net48/KNmRetceWCF.exe"));
        private Process process;

        public string Port { get; } = FreePort();

        public StandIn()
        {
            Start();
        }

        public static string FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }

        public void Start()
        {
            TaskCompletionSource listening = new TaskCompletionSource();
            process = new Process { StartInfo = new ProcessStartInfo("mono", Exe + " " + Port) { RedirectStandardOutput = true } };
            process.OutputDataReceived += (sender, e) => { if (e.Data != null && e.Data.Contains("escuchando")) listening.TrySetResult(); };
            process.Start();
            process.BeginOutputReadLine();
            if (!listening.Task.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("El stand-in no arrancó en el puerto " + Port);
        }

        public void Kill()
        {
            process.Kill();
            process.WaitForExit();
        }

        public KNmRetce Connect(string user)
        {
            KNmRetce server = new KNmRetce();
            server.Set_Appserver("localhost", Port);
            server.ProgramLogin(new object[] { user }, out _, out _);
            return server;
        }

        public void Dispose()
        {
            Kill();
        }
    }
}
