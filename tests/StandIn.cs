using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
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

        /// <summary>
        /// Acorta a un segundo la espera del canal de server y detiene el stand-in (SIGSTOP) dos segundos,
        /// de modo que la llamada siguiente termina en TimeoutException y el stand-in la atiende después
        /// </summary>
        /// <returns>Tarea que termina un segundo después de reanudar el stand-in (SIGCONT)</returns>
        public Task Pause(KNmRetce server)
        {
            FieldInfo com = typeof(KNmRetce).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance);
            ((IContextChannel)com.GetValue(server)).OperationTimeout = TimeSpan.FromSeconds(1);
            Process.Start("kill", "-STOP " + process.Id).WaitForExit();
            return Task.Delay(2000).ContinueWith(t => Process.Start("kill", "-CONT " + process.Id).WaitForExit())
                .ContinueWith(t => Task.Delay(1000).Wait());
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
