using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Xunit;

namespace KNmRetceBD.Tests
{
    public class KNmRetceTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// Timeouts and dropped connections are expected to give a COMException whose message ends
        /// with this text.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly StandIn standIn;

        public KNmRetceTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuario_RechazaVacio_YSinServidorDevuelveUno()
        {
            KNmRetce server = new KNmRetce();
            server.Set_Appserver("localhost", standIn.Port);
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);

            Assert.Equal(1, server.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("ProgramLogin: falta el usuario", error);

            KNmRetce nobody = new KNmRetce();
            // FreePort only returns a port that nothing listens on, so this login cannot reach any
            // server.
            nobody.Set_Appserver("localhost", StandIn.FreePort());
            Assert.Equal(1, nobody.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            // With no server, the test expects dataOut to be 0 rather than null, and the error
            // text to be filled in.
            Assert.Equal(0, dataOut);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void ProviderData_AplicaYLeeElRegistro()
        {
            using KNmRetce server = standIn.Connect("ana");
            object ownerData = "od";
            int errorCount;
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Cargos", new object[] { 7, "Jefe" }, 0, out errorCount, ref ownerData));
            Assert.Equal("od", ownerData);

            foreach (object given in new object[] { DBNull.Value, "uno" })
            {
                object parameters = given;
                int recsOut;
                object rows = server.AS_GetRecords("Cargos", 0, out recsOut, 0, null, ref parameters, ref ownerData);
                Assert.Equal(1, recsOut);
                Assert.Equal(new object[] { new object[] { 7, "Jefe" } }, rows);
                // Whether Params goes in as DBNull or as "uno", the test expects it to come back
                // as an empty string.
                Assert.Equal("", parameters);
            }

            Assert.Contains("Cargos", ((string)server.AS_GetProviderNames()).Split(','));
            Assert.Equal(new object[] { "Cargos", 1 }, server.AS_GetParams("Cargos", ref ownerData));

            // Tras un timeout no se sabe si el servidor aplicó el delta: no se envía otra vez
            Task resumed = standIn.Pause(server);
            COMException timeout = Assert.Throws<COMException>(() => server.AS_ApplyUpdates("Turnos", new object[] { 1, "Noche" }, 0, out errorCount, ref ownerData));
            Assert.EndsWith(Inactividad, timeout.Message);
            resumed.Wait();
            object none = DBNull.Value;
            int turnos;
            server.AS_GetRecords("Turnos", 0, out turnos, 0, null, ref none, ref ownerData);
            Assert.Equal(1, turnos);
        }

        [Fact]
        public void Requests_DataRequestRowRequestYExecute()
        {
            using KNmRetce server = standIn.Connect("ana");
            Assert.Equal(new object[] { "" }, server.AS_DataRequest("Cargos", DBNull.Value));

            object ownerData = new object[] { "od" };
            Assert.Equal(new object[] { 1, "fila" }, server.AS_RowRequest("Cargos", new object[] { 1, "fila" }, 0, ref ownerData));
            Assert.Equal(new object[] { "od" }, ownerData);

            object parameters = "";
            COMException ex = Assert.Throws<COMException>(() => server.AS_Execute("Cargos", "", ref parameters, ref ownerData));
            // The FaultException text is expected unchanged as the COMException message, with no
            // text added.
            Assert.Equal("AS_Execute: CommandText vacío", ex.Message);
        }

        [Fact]
        public void MetodosGenerales()
        {
            using KNmRetce server = standIn.Connect("ana");
            server.AsignaEmpresa(new object[] { "EMP1" });
            object dataOut;
            Assert.Equal(0, server.Generic(new object[] { "x" }, out dataOut));
            Assert.Equal(new object[] { "ana", "EMP1", "x" }, dataOut);

            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            // The first argument is a string rather than an array, and the test expects the
            // failure to show as a COMException that names InvalidCastException.
            COMException ex = Assert.Throws<COMException>(() => server.BuscarPathProgramaArreglo("KNmRetce", "p", "U", "ana", out dataOut));
            Assert.Contains("InvalidCastException", ex.Message);

            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));

            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("EjecutarSQL: falta la sentencia", error);

            server.ActualizarSalidas("KNMRETCE");

            Task resumed = standIn.Pause(server);
            COMException timeout = Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "INSERT" }, out dataOut, out error));
            Assert.EndsWith(Inactividad, timeout.Message);
            resumed.Wait();
        }

        [Fact]
        public void ConexionCaida_IAppServerReconecta_GenericNo()
        {
            using StandIn own = new StandIn();
            KNmRetce server = own.Connect("ana");
            own.Kill();
            own.Start();

            object dataOut;
            COMException ex = Assert.Throws<COMException>(() => server.Generic(new object[] { "x" }, out dataOut));
            Assert.EndsWith(Inactividad, ex.Message);

            // The restarted process begins with no stored records, so this empty list shows the
            // call went to a new connection.
            Assert.Equal("", server.AS_GetProviderNames());
            server.Generic(new object[] { "x" }, out dataOut);
            Assert.Equal("ana", ((object[])dataOut)[0]);
            server.Dispose();
        }
    }
}
