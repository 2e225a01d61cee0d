/*
 * xUnit tests drive KNmKsede against a live KactusService host over net.tcp on the loopback
 * interface, so each assertion covers the client, the WCF channel and the server together. xUnit
 * builds a new instance for each test, so each test gets its own free port, host and client, and
 * Dispose aborts the host afterwards. Most tests log in first because the server rejects other
 * calls until ProgramLogin succeeds. ReiniciarHost closes and reopens the host on the same port to
 * cut the client's session, which the reconnection tests use to check how the client recovers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusServer;
using KNmKsedeBD;
using Xunit;


namespace KNmKsedeBD.Tests
{
    public class KNmKsedeTests : IDisposable
    {
        private int g_puerto;
        private ServiceHost g_host;
        private KNmKsede g_server = new KNmKsede();
        private object g_dataOut;
        private object g_ownerData;
        private string g_error;

        public KNmKsedeTests()
        {
            // Binding to port 0 lets the operating system pick a free port; the listener is
            // stopped so the host can take that port right after.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            g_puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Set_Appserver is then given the same host name and port the host listens on.
            g_host = KactusService.AbrirHost(g_puerto);
            g_server.Set_Appserver("localhost", g_puerto.ToString());
        }

        public void Dispose()
        {
            // Abort tears the host down at once instead of waiting for open sessions to close.
            g_host.Abort();
        }

        private int Login(string pUsuario)
        {
            // The password is fixed; KactusService only checks that the user name is not empty.
            return g_server.ProgramLogin(new object[] { pUsuario, "clave" }, out g_dataOut, out g_error);
        }

        private void ReiniciarHost()
        {
            // Closing the host ends the session the client holds; the new host serves a fresh
            // KactusService with no user, packets or stored commands.
            g_host.Close();
            g_host = KactusService.AbrirHost(g_puerto);
        }

        [Fact]
        public void ProgramLoginDevuelveElUsuarioOElError()
        {
            Assert.Equal(0, Login("ana"));
            Assert.Equal("ana", ((object[])g_dataOut)[0]);
            Assert.Equal(1, Login(""));
            Assert.Contains("Usuario no informado", g_error);
        }

        [Fact]
        public void PaqueteAplicadoSeLeeConGetRecords()
        {
            Login("ana");
            int errores, recsOut;
            // KactusService returns null here; the client hands it back as DBNull.Value.
            Assert.Equal(DBNull.Value, g_server.AS_ApplyUpdates("dsp", new byte[] { 1, 2 }, -1, out errores, ref g_ownerData));
            g_server.AS_ApplyUpdates("dsp", new byte[] { 3 }, -1, out errores, ref g_ownerData);
            object prms = DBNull.Value;
            // The two deltas come back joined in the order applied, {1,2} then {3}, and recsOut
            // counts packets, not bytes.
            Assert.Equal(new byte[] { 1, 2, 3 }, g_server.AS_GetRecords("dsp", -1, out recsOut, 0, null, ref prms, ref g_ownerData));
            Assert.Equal(2, recsOut);
            // prms was sent as DBNull.Value and is expected back as an empty string.
            Assert.Equal("", prms);
        }

        [Fact]
        public void OtrasLlamadasDelProveedor()
        {
            Login("ana");
            int errores, recsOut;
            object prms = new object[] { 1, "a" };
            g_server.AS_ApplyUpdates("dsp", new byte[] { 1 }, -1, out errores, ref g_ownerData);
            // Count 1 takes only the first packet; the call also stores "SELECT 1" as the
            // provider's command, which AS_GetParams then returns.
            g_server.AS_GetRecords("dsp", 1, out recsOut, 0, "SELECT 1", ref prms, ref g_ownerData);
            Assert.Equal("dsp", g_server.AS_GetProviderNames());
            Assert.Equal("SELECT 1", g_server.AS_GetParams("dsp", ref g_ownerData));
            Assert.Equal("fila", g_server.AS_RowRequest("dsp", "fila", 0, ref g_ownerData));
            Assert.Equal(2, g_server.AS_DataRequest("dsp", new object[] { "a", "b" }));
            // KactusService returns the array length, so a result of 1 shows the client sends
            // DBNull.Value as a one-element array.
            Assert.Equal(1, g_server.AS_DataRequest("dsp", DBNull.Value));
            // The table is created through EjecutarSQL so AS_Execute has something to insert into;
            // the in-memory database is static, so all server instances in this process share it.
            g_server.EjecutarSQL(new object[] { "CREATE TABLE proveedor (n INTEGER)" }, out g_dataOut, out g_error);
            g_server.AS_Execute("dsp", "INSERT INTO proveedor VALUES (1), (2)", ref prms, ref g_ownerData);
            // AS_Execute reports through ownerData; KactusService puts the affected row count
            // there, 2 for the two inserted rows.
            Assert.Equal(2, g_ownerData);
        }

        [Fact]
        public void LlamadasKactus()
        {
            Login("ana");
            g_server.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal(1, g_server.Generic(new object[] { "x" }, out g_dataOut));
            Assert.Equal(new object[] { "ana", "EMP01", "x" }, g_dataOut);
            // The expected output shows DBNull.Value reaching the server as a single empty string,
            // appended after the user and the company.
            g_server.Generic(DBNull.Value, out g_dataOut);
            Assert.Equal(new object[] { "ana", "EMP01", "" }, g_dataOut);
            // The server clock is only checked to be within a minute of the test's clock, since
            // both run in the same process.
            Assert.InRange(g_server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            g_server.BuscarPathProgramaArreglo(new object[] { "NM1" }, "/p", "A", "ana", out g_dataOut);
            Assert.Equal(new object[] { "NM1.exe /p" }, g_dataOut);
            Assert.Equal(2, g_server.GenerarRMT(new object[] { "r1", "r2" }));
            g_server.ActualizarSalidas("NM1");
        }

        [Fact]
        public void EjecutarSQLDevuelveFilasOElError()
        {
            Login("ana");
            Assert.Equal(0, g_server.EjecutarSQL(new object[] { "CREATE TABLE empleado (cod INTEGER, nom TEXT)" }, out g_dataOut, out g_error));
            g_server.EjecutarSQL(new object[] { "INSERT INTO empleado VALUES (1, 'Ana'), (2, NULL)" }, out g_dataOut, out g_error);
            Assert.Equal(0, g_server.EjecutarSQL(new object[] { "SELECT cod, nom FROM empleado" }, out g_dataOut, out g_error));
            // SQLite integers come back as long, and SQL NULL comes back as null because the
            // server maps DBNull to null in each row.
            Assert.Equal(new object[] { new object[] { 1L, "Ana" }, new object[] { 2L, null } }, g_dataOut);
            Assert.Equal(1, g_server.EjecutarSQL(new object[] { "SELEC mal" }, out g_dataOut, out g_error));
            // A SQLite error raises no fault: the call returns 1 with the SQLite message in
            // g_error.
            Assert.Contains("syntax error", g_error);
        }

        [Fact]
        public void FallaDelServidorLlegaComoCOMException()
        {
            // No login was made, so the server throws a FaultException, which the client surfaces
            // as a COMException carrying the server's message.
            var hCE = Assert.Throws<COMException>(() => g_server.BuscarFechaServidor());
            Assert.Contains("Debe iniciar sesión", hCE.Message);
        }

        [Fact]
        public void ReconectaEIniciaSesionDeNuevo()
        {
            Login("ana");
            ReiniciarHost();
            int recsOut;
            object prms = DBNull.Value;
            // The restart dropped the session, yet the call succeeds because the client logs in
            // again as the last user. The new server has no packets for dsp, so the result is
            // empty.
            Assert.Equal(new byte[0], g_server.AS_GetRecords("dsp", -1, out recsOut, 0, "", ref prms, ref g_ownerData));
            ReiniciarHost();
            // The same holds for EjecutarSQL after a second restart; SELECT 7 gives one row
            // holding 7 as a long.
            Assert.Equal(0, g_server.EjecutarSQL(new object[] { "SELECT 7" }, out g_dataOut, out g_error));
            Assert.Equal(new object[] { new object[] { 7L } }, g_dataOut);
            Login("");
            ReiniciarHost();
            // The last login attempt used an empty user, so the automatic re-login fails with
            // ProgramLogin's message, even though that attempt had itself failed.
            var hCE = Assert.Throws<COMException>(() => g_server.AS_GetRecords("dsp", -1, out recsOut, 0, "", ref prms, ref g_ownerData));
            Assert.Contains("Usuario no informado", hCE.Message);
        }

        [Fact]
        public void GenericSinConexionDaElMensajeDeInactividad()
        {
            Login("ana");
            ReiniciarHost();
            // Unlike the calls in the previous test, Generic does not reconnect after a restart;
            // the inactivity message comes from the client, as the server never sends it.
            var hCE = Assert.Throws<COMException>(() => g_server.Generic(new object[] { "x" }, out g_dataOut));
            Assert.Contains("El tiempo de inactividad ha sido superado", hCE.Message);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Login("ana");
            g_server.Dispose();
            // Once disposed, the client does not reopen the channel, so the call fails as a
            // COMException.
            Assert.Throws<COMException>(() => g_server.Generic(new object[] { "x" }, out g_dataOut));
        }
    }
}
