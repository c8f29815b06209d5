using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KAcActivBD.Tests
{
    public class KAcActivTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;
        /// <summary>
        /// These are out and ref targets. xUnit builds a new instance for each test, so their
        /// values, including ownerData's starting null, never carry over from one test to another.
        /// </summary>
        private object dataOut;
        private string error;
        private object ownerData;
        private int count;

        public KAcActivTests(StandInServer server)
        {
            this.server = server;
        }

        [Fact]
        public void Connects_and_logs_in_with_the_servers_answer()
        {
            using (KAcActiv kactiv = server.Connect())
            {
                // A wrong password returns 1 with the server's text. The right password then
                // returns 0, with the user name first in dataOut.
                Assert.Equal(1, kactiv.ProgramLogin(new object[] { "ana", "otra" }, out dataOut, out error));
                Assert.Equal("Usuario o clave no valida", error);
                Assert.Equal(0, kactiv.ProgramLogin(new object[] { "ana", "secreta" }, out dataOut, out error));
                Assert.Equal("ana", ((object[])dataOut)[0]);
            }
        }

        [Fact]
        public void Generic_sends_DBNull_as_an_empty_string_and_sees_the_company()
        {
            using (KAcActiv kactiv = server.LogIn())
            {
                // The server returns the input length and puts the session's company ahead of the
                // input. Getting 1 and {"", ""} back shows that DBNull went out as {""}, and that
                // the company is "" before AsignaEmpresa.
                Assert.Equal(1, kactiv.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "", "" }, dataOut);
                kactiv.AsignaEmpresa(new object[] { "EMP01" });
                // After AsignaEmpresa, {"a", 5} comes back as {"EMP01", "a", 5}, and the result is
                // its input length, 2.
                Assert.Equal(2, kactiv.Generic(new object[] { "a", 5 }, out dataOut));
                Assert.Equal(new object[] { "EMP01", "a", 5 }, dataOut);
            }
        }

        [Fact]
        public void Reads_rows_back_through_the_IAppServer_calls()
        {
            using (KAcActiv kactiv = server.LogIn())
            {
                object rows = new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" }, new object[] { 3, "tres" } };
                kactiv.AS_ApplyUpdates("clientes", rows, 0, out count, ref ownerData);
                object parameters = 7;
                // A count of 2 takes the first two rows in insertion order. The parameters value
                // 7, passed by ref, comes back as "".
                object records = kactiv.AS_GetRecords("clientes", 2, out count, 0, null, ref parameters, ref ownerData);
                Assert.Equal(2, count);
                Assert.Equal(new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, records);
                Assert.Equal("", parameters);
                parameters = DBNull.Value;
                // A count of -1 returns all three stored rows.
                kactiv.AS_GetRecords("clientes", -1, out count, 0, "", ref parameters, ref ownerData);
                Assert.Equal(3, count);
                // Row is a zero-based index, so 1 selects the second row.
                Assert.Equal(new object[] { 2, "dos" }, kactiv.AS_RowRequest("clientes", 1, 0, ref ownerData));
                // The request matches the rows whose first column equals Data[0], here 3.
                Assert.Equal(new object[] { new object[] { 3, "tres" } }, kactiv.AS_DataRequest("clientes", new object[] { 3 }));
                // The names come back as one comma-joined string that can also hold other tests'
                // providers, so only containment is checked.
                Assert.Contains("clientes", (string)kactiv.AS_GetProviderNames());
            }
        }

        [Fact]
        public void Writes_rows_and_parameters()
        {
            using (KAcActiv kactiv = server.LogIn())
            {
                object rows = new object[] { new object[] { 1, "A" } };
                // When there are no errors the server answers null, and KAcActiv passes that on as
                // DBNull.Value with a count of 0.
                Assert.Equal(DBNull.Value, kactiv.AS_ApplyUpdates("pedidos", rows, 0, out count, ref ownerData));
                Assert.Equal(0, count);
                object parameters = new object[] { "desde", 2026 };
                // The server keeps Params under the provider name and ignores the command text.
                // AS_GetParams then returns exactly what was stored.
                kactiv.AS_Execute("pedidos", "DELETE FROM pedidos", ref parameters, ref ownerData);
                Assert.Equal(new object[] { "desde", 2026 }, kactiv.AS_GetParams("pedidos", ref ownerData));
            }
        }

        [Fact]
        public void Reads_the_server_date()
        {
            using (KAcActiv kactiv = server.LogIn())
                Assert.InRange(kactiv.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Keeps_the_program_bookkeeping()
        {
            using (KAcActiv kactiv = server.LogIn())
            {
                // Each program code comes back prefixed with the path parameter and "/".
                kactiv.BuscarPathProgramaArreglo(new object[] { "NOM01", "NOM02" }, "C:/kactus", "A", "ana", out dataOut);
                Assert.Equal(new object[] { "C:/kactus/NOM01", "C:/kactus/NOM02" }, dataOut);
                Assert.Equal(3, kactiv.GenerarRMT(new object[] { 1, 2, 3 }));
                // There is nothing to assert here; the test passes as long as no exception is
                // raised.
                kactiv.ActualizarSalidas("NOM01");
            }
        }

        [Fact]
        public void Runs_SQL_on_the_server()
        {
            using (KAcActiv kactiv = server.LogIn())
            {
                Assert.Equal(0, kactiv.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                // The second element is the company, which is "" because this fresh session never
                // called AsignaEmpresa.
                Assert.Equal(new object[] { "SELECT 1", "" }, dataOut);
                Assert.Equal(1, kactiv.EjecutarSQL(new object[] { "" }, out dataOut, out error));
                Assert.Equal("Sentencia SQL vacia", error);
            }
        }

        [Fact]
        public void Server_faults_become_COMExceptions_with_the_servers_text()
        {
            // A call made without logging in faults on the server. KAcActiv raises that fault as a
            // COMException whose Message is exactly the server's text.
            using (KAcActiv kactiv = server.Connect())
                Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => kactiv.Generic(DBNull.Value, out dataOut)).Message);
            using (KAcActiv kactiv = server.LogIn())
            {
                object parameters = DBNull.Value;
                // The fault text has a prefix ahead of the provider name, so only containment is
                // checked.
                COMException fault = Assert.Throws<COMException>(() => kactiv.AS_GetRecords("no_existe", -1, out count, 0, "", ref parameters, ref ownerData));
                Assert.Contains("no_existe", fault.Message);
            }
        }

        [Fact]
        public void Calls_after_Dispose_raise_COMExceptions()
        {
            KAcActiv kactiv = server.LogIn();
            kactiv.Dispose();
            Assert.Throws<COMException>(() => kactiv.GenerarRMT(new object[0]));
        }

        [Fact]
        public void Keeps_its_COM_identity()
        {
            // Pins the ProgID, the class GUID and both interface GUIDs. COM clients find the class
            // and its interfaces by these values, so changing any of them would stop those lookups
            // from matching.
            Assert.Equal("KAcActivBD.KAcActiv", Marshal.GenerateProgIdForType(typeof(KAcActiv)));
            Assert.Equal(new Guid("4E42A199-D3D8-435D-8C64-B1230D2B9DD0"), typeof(KAcActiv).GUID);
            Assert.Equal(new Guid("559FD035-142B-41D4-AA5E-0C82169B7C14"), typeof(IKAcActiv).GUID);
            Assert.Equal(new Guid("1AEFCC20-7A24-11D2-98B0-C69BEB4B5B6D"), typeof(Midas.IAppServer).GUID);
            Assert.True(typeof(Midas.IAppServer).IsAssignableFrom(typeof(KAcActiv)));
        }
    }

    /// <summary>
    /// This test kills its server, so it has no shared fixture.
    /// </summary>
    public class ReconnectTests
    {
        [Fact]
        public void Reconnects_and_logs_in_again_when_the_connection_drops()
        {
            object dataOut;
            string error;
            using (var server = new StandInServer())
            using (KAcActiv retrying = server.LogIn())
            using (KAcActiv notRetrying = server.LogIn())
            using (KAcActiv loggingIn = server.LogIn())
            {
                // All three clients had sessions on the killed process. Start launches a new
                // process on the same Port.
                server.Kill();
                server.Start();
                // The new server process has no session: this succeeds only after a fresh login.
                Assert.Equal(0, retrying.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                // This call does not recover after the restart; it raises the inactivity message,
                // checked only as the message's ending.
                COMException dropped = Assert.Throws<COMException>(() => notRetrying.AS_GetProviderNames());
                Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", dropped.Message);
                // A login that hits the dropped connection returns 0 with an int 0 and the message.
                Assert.Equal(0, loggingIn.ProgramLogin(new object[] { "ana", "secreta" }, out dataOut, out error));
                // Here dataOut is the int 0, not an array, and error carries the text.
                Assert.Equal(0, dataOut);
                Assert.NotEmpty(error);
            }
        }
    }
}
