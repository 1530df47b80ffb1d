/*
 * Tests KNmRprce end to end against AppServerService, which is hosted in the same process on a
 * free port. Each test gets its own instance, and with it its own port, host and client. Helpers
 * log in, save newline-separated rows through AS_ApplyUpdates and read every row back through
 * AS_GetRecords. RestartServer reopens the host on the same port, so the client's open session is
 * gone. The later tests use this to check which calls are retried after a new login and which fail
 * with a COMException carrying the inactivity message. Server faults and calls after Dispose are
 * expected as COMException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using KNmRprceBD;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives KNmRprce as the desktop client does, against the stand-in server hosted in-process.
    /// </summary>
    public class KNmRprceTests : IDisposable
    {
        const string Name = "KNmRprce";
        /// <summary>
        /// Expected after a lost session, directly after the exception's type name, as the regex
        /// assertions below require.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        readonly int port = FreePort();
        ServiceHost host;
        readonly KNmRprce server = new KNmRprce();

        public KNmRprceTests()
        {
            // The host must be listening before the client is pointed at it and logs in.
            host = AppServerService.Host(port, Name);
            server.Set_Appserver("localhost:" + port, Name);
        }

        public void Dispose()
        {
            host.Abort();
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so that the
            // host can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        void LogIn()
        {
            object dataOut;
            string error;
            // 2 is the success code; the server also records the user for this session, which
            // every later call needs.
            Assert.Equal(2, server.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
        }

        void RestartServer()
        {
            // The new host keeps no session, but the rows survive the restart because
            // AppServerService keeps them in a static dictionary.
            host.Close();
            host = AppServerService.Host(port, Name);
        }

        object SaveRows(string provider, string rows)
        {
            int errorCount;
            object ownerData = null;
            // A null OwnerData is sent, and the save must report no errors.
            var result = server.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes(rows), 0, out errorCount, ref ownerData);
            Assert.Equal(0, errorCount);
            return result;
        }

        string ReadRows(string provider, out int recsOut, ref object parameters)
        {
            object ownerData = null;
            // A count of -1 makes the server return every row of the provider.
            return Encoding.UTF8.GetString((byte[])server.AS_GetRecords(provider, -1, out recsOut, 0, null, ref parameters, ref ownerData));
        }

        [Fact]
        public void ProgramLogin_AcceptsAUserAndRefusesAnEmptyPassword()
        {
            object dataOut;
            string error;
            // An empty password is refused by the server with code 1, and its message reaches the
            // caller unchanged.
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Login refused: user and password are required", error);

            Assert.Equal(2, server.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }

        [Fact]
        public void ProgramLogin_WithNoServerListening_ReturnsZeroAndTheMessage()
        {
            LogIn();
            host.Close();
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            // With no server listening, the test expects dataOut to be set to 0, not left null.
            Assert.Equal(0, dataOut);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void SavedRowsAreReadBack()
        {
            LogIn();
            // The server returns null, yet the test expects DBNull.Value from the client.
            Assert.Equal(DBNull.Value, SaveRows("Saved", "one\ntwo"));
            int recsOut;
            object parameters = "p";
            Assert.Equal("one\ntwo", ReadRows("Saved", out recsOut, ref parameters));
            Assert.Equal(2, recsOut);
            // The server leaves Params untouched, yet the "p" sent in is expected back as an empty
            // string.
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ProviderCalls_ReachTheServer()
        {
            LogIn();
            SaveRows("Listed", "row");
            // The provider names come back as one comma-joined string. Other tests' providers
            // share the static dictionary, so only membership is checked.
            Assert.Contains("Listed", ((string)server.AS_GetProviderNames()).Split(','));

            object parameters = 42;
            object ownerData = null;
            server.AS_Execute("Listed", "run", ref parameters, ref ownerData);
            // AS_Execute stored 42 under "Listed", and AS_GetParams hands that same value back.
            Assert.Equal(42, server.AS_GetParams("Listed", ref ownerData));

            Assert.Equal("a,b", server.AS_DataRequest("Listed", new object[] { "a", "b" }));
            // The server joins Data with commas, so DBNull.Value must reach it as an empty array
            // to give "".
            Assert.Equal("", server.AS_DataRequest("Listed", DBNull.Value));
            Assert.Equal("the row", server.AS_RowRequest("Listed", "the row", 0, ref ownerData));
        }

        [Fact]
        public void Generic_ReturnsTheServersAnswer()
        {
            LogIn();
            object dataOut;
            // The server echoes the input array and returns its length, 2.
            Assert.Equal(2, server.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersDate()
        {
            LogIn();
            // Client and server share one clock here, so a minute either way is ample.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_IsSentInTheLoggedInSession()
        {
            // Before login, the server faults the call, and the fault surfaces as a COMException.
            Assert.Throws<COMException>(() => server.ActualizarSalidas("P01"));
            LogIn();
            server.ActualizarSalidas("P01");
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsAPathPerProgram()
        {
            LogIn();
            object dataOut;
            server.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "P01.exe", "P02.exe" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServersCount()
        {
            LogIn();
            Assert.Equal(3, server.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_RunsForTheAssignedCompany()
        {
            LogIn();
            // The company is kept per session on the server and echoed by EjecutarSQL along with
            // the statement.
            server.AsignaEmpresa(new object[] { "ACME" });
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1", "ACME" }, (object[])dataOut);

            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("EjecutarSQL: the statement is empty", error);
        }

        [Fact]
        public void PNmDiasTrabajados_CountsBothEnds()
        {
            LogIn();
            object dataOut;
            string error;
            // Both ends count: 1 to 10 January is 9 days apart, plus 1, giving 10.
            Assert.Equal(0, server.PNmDiasTrabajados(new object[] { new DateTime(2026, 1, 1), new DateTime(2026, 1, 10) }, out dataOut, out error));
            Assert.Equal(new object[] { 10 }, (object[])dataOut);
        }

        [Fact]
        public void AFaultFromTheServer_ReachesTheCallerWithItsReason()
        {
            LogIn();
            int recsOut;
            object parameters = DBNull.Value;
            // The server's FaultException reason becomes the COMException's message.
            var exc = Assert.Throws<COMException>(() => ReadRows("Missing", out recsOut, ref parameters));
            Assert.Equal("Unknown provider Missing", exc.Message);
        }

        [Fact]
        public void ALostConnection_IsRetriedAfterALoginByAS_GetRecords()
        {
            LogIn();
            SaveRows("Kept", "kept");
            RestartServer();
            int recsOut;
            object parameters = null;
            // The first attempt hits the lost session; the client logs in again and repeats the
            // read, which finds the row kept by the static store.
            Assert.Equal("kept", ReadRows("Kept", out recsOut, ref parameters));
        }

        [Fact]
        public void ALostConnection_FailsAS_ApplyUpdatesAndEjecutarSQL_WithoutSendingThemAgain_AndLogsInForTheNextCall()
        {
            LogIn();
            RestartServer();
            // The update is not repeated after the lost session, so the caller sees the failure.
            var exc = Assert.Throws<COMException>(() => SaveRows("Once", "row"));
            Assert.Matches(@"^System\.[\w.]+Exception" + Inactivity + "$", exc.Message);
            // The failed call left the client logged in again, so the same save now succeeds.
            SaveRows("Once", "row");

            RestartServer();
            object dataOut;
            string error;
            Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        }

        [Fact]
        public void ALostConnection_FailsGenericAndAS_Execute()
        {
            LogIn();
            RestartServer();
            object dataOut;
            var exc = Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut));
            Assert.Matches(@"^System\.[\w.]+Exception" + Inactivity + "$", exc.Message);

            // Points the client at the server again and logs in, so the AS_Execute check starts
            // from a fresh session.
            server.Set_Appserver("localhost:" + port, Name);
            LogIn();
            RestartServer();
            object parameters = null;
            object ownerData = null;
            Assert.Throws<COMException>(() => server.AS_Execute("Any", "run", ref parameters, ref ownerData));
        }

        [Fact]
        public void AS_DataRequest_WithDataThatIsNoArray_ThrowsInvalidCast()
        {
            LogIn();
            // A string in place of an array is expected as InvalidCastException itself, not
            // wrapped in a COMException like server faults.
            Assert.Throws<InvalidCastException>(() => server.AS_DataRequest("Any", "not an array"));
        }

        [Fact]
        public void ACallAfterDispose_Fails()
        {
            LogIn();
            server.Dispose();
            // After Dispose, even a call that needs no input fails.
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }
    }
}
