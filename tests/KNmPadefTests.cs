using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPadefBD;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Calls KNmPadef through IKNmPadef and Midas.IAppServer, as the desktop client does, against the
    /// stand-in application server hosted in this process.
    /// </summary>
    public class KNmPadefTests : IDisposable
    {
        private const string Idle = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test hosts its own server on its own
        /// port.
        /// </summary>
        private readonly int port = FreePort();
        private ServiceHost host;

        public KNmPadefTests()
        {
            host = AppServer.AppServer.Open(port);
        }

        public void Dispose()
        {
            // Closes whichever host the field holds last, which is the reopened one after
            // Reconnect_ReplaysSavedLoginOnce.
            host.Close();
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopped so that the ServiceHost can bind the same port.
            listener.Stop();
            return free;
        }

        private IKNmPadef Connect(string user = "ana", string password = "clave")
        {
            IKNmPadef padef = new KNmPadef();
            padef.Set_Appserver("localhost", port.ToString());
            object dataOut;
            string txtError;
            // The result is not checked: with an empty password this still returns a client, one
            // whose login the server refused.
            padef.ProgramLogin(new object[] { user, password }, out dataOut, out txtError);
            return padef;
        }

        private static string Printed(Action call)
        {
            // Console.Out is process-wide and is restored in finally, so a call that throws does
            // not leave output captured.
            TextWriter original = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                call();
            }
            finally
            {
                Console.SetOut(original);
            }
            return writer.ToString();
        }

        [Fact]
        public void ProgramLogin_AcceptsAndRefuses()
        {
            IKNmPadef padef = new KNmPadef();
            padef.Set_Appserver("localhost", port.ToString());
            object dataOut;
            string txtError;

            Assert.Equal(1, padef.ProgramLogin(new object[] { "ana", "" }, out dataOut, out txtError));
            Assert.Equal("User and password are required", txtError);

            Assert.Equal(0, padef.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out txtError));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }

        [Fact]
        public void ProgramLogin_ServerGoneReturnsConnectionError()
        {
            // Under Mono a host closed before the first call leaves that call waiting, so the
            // channel that Set_Appserver made is used once before the host goes away.
            IKNmPadef padef = Connect();
            host.Close();
            object dataOut;
            string txtError;

            Assert.Equal(0, padef.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out txtError));
            // With the server gone the return code is still 0; the failure shows only as dataOut 0
            // and a non-empty txtError.
            Assert.Equal(0, dataOut);
            Assert.False(string.IsNullOrEmpty(txtError));
        }

        [Fact]
        public void Generic_SendsDBNullAsEmptyString()
        {
            object dataOut;

            // DBNull goes out as the one-element array { "" }, which the server echoes, so the
            // count is 1.
            Assert.Equal(1, Connect().Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsServerClock()
        {
            // One minute either side, since client and server share this machine's clock.
            Assert.InRange(Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_ReachesServer()
        {
            IKNmPadef padef = Connect();

            Assert.Contains("ActualizarSalidas ana: NOM010", Printed(() => padef.ActualizarSalidas("NOM010")));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsOnePathEachProgram()
        {
            object dataOut;
            Connect().BuscarPathProgramaArreglo(new object[] { "NOM010", "NOM020" }, "/kactus", "A", "ana", out dataOut);

            Assert.Equal(new object[] { "/kactus/A/NOM010.exe", "/kactus/A/NOM020.exe" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsItemCount()
        {
            Assert.Equal(3, Connect().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_ReachesServer()
        {
            IKNmPadef padef = Connect();

            Assert.Contains("AsignaEmpresa ana: 7,Norte", Printed(() => padef.AsignaEmpresa(new object[] { "7", "Norte" })));
        }

        [Fact]
        public void EjecutarSQL_ReturnsStatement()
        {
            object dataOut;
            string stError;

            Assert.Equal(0, Connect().EjecutarSQL(new object[] { "select 1" }, out dataOut, out stError));
            Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
        }

        [Fact]
        public void AS_GetProviderNames_ListsProviders()
        {
            Assert.Equal("dspEmpleados,dspEmpresas", ((Midas.IAppServer)Connect()).AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetRecords_WrapsSingleParamAndClearsIt()
        {
            Midas.IAppServer midas = (Midas.IAppServer)Connect();
            int recsOut;
            object param = 5;
            object ownerData = "x";

            // The single value 5 reaches the server inside an array, so OwnerData comes back as
            // "5"; param comes back as "". RecsOut is the packet length, 2.
            Assert.Equal(new byte[] { 4, 5 }, midas.AS_GetRecords("dspEmpresas", -1, out recsOut, 0, null, ref param, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("5", ownerData);
            Assert.Equal("", param);
        }

        [Fact]
        public void AS_ApplyUpdates_StoresDeltaAndReturnsDBNull()
        {
            Midas.IAppServer midas = (Midas.IAppServer)Connect();
            int errorCount;
            int recsOut;
            object ownerData = "x";
            object param = DBNull.Value;

            // The server returns null, which the client hands back as DBNull.
            Assert.Equal(DBNull.Value, midas.AS_ApplyUpdates("dspEmpresas", new byte[] { 9, 8, 7 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            // Same client, so same server session: it reads the delta it just stored.
            Assert.Equal(new byte[] { 9, 8, 7 }, midas.AS_GetRecords("dspEmpresas", -1, out recsOut, 0, "", ref param, ref ownerData));
        }

        [Fact]
        public void AS_DataRequest_AnswersFromData()
        {
            Assert.Equal("dspEmpresas:a,b", ((Midas.IAppServer)Connect()).AS_DataRequest("dspEmpresas", new object[] { "a", "b" }));
        }

        [Fact]
        public void AS_GetParams_AnswersFromOwnerData()
        {
            object ownerData = "propio";

            Assert.Equal("dspEmpresas:propio", ((Midas.IAppServer)Connect()).AS_GetParams("dspEmpresas", ref ownerData));
        }

        [Fact]
        public void AS_RowRequest_ReturnsRowAndRequestType()
        {
            object ownerData = "x";

            Assert.Equal(new byte[] { 3 }, ((Midas.IAppServer)Connect()).AS_RowRequest("dspEmpresas", new byte[] { 3 }, 2, ref ownerData));
            // RequestType 2 comes back through OwnerData as a boxed int.
            Assert.Equal(2, ownerData);
        }

        [Fact]
        public void AS_Execute_AnswersThroughRefArguments()
        {
            object param = "p";
            object ownerData = "x";
            ((Midas.IAppServer)Connect()).AS_Execute("dspEmpresas", "borrar", ref param, ref ownerData);

            Assert.Equal("dspEmpresas:borrar:p", ownerData);
        }

        [Fact]
        public void ServerFault_ReachesCallerAsCOMException()
        {
            object ownerData = "x";

            // The server's fault text survives inside the COMException message.
            Assert.Contains("Unknown provider: dspNada", Assert.Throws<COMException>(() => ((Midas.IAppServer)Connect()).AS_GetParams("dspNada", ref ownerData)).Message);
        }

        [Fact]
        public void Reconnect_ReplaysSavedLoginOnce()
        {
            IKNmPadef sql = Connect();
            Midas.IAppServer midas = (Midas.IAppServer)Connect();
            Midas.IAppServer updates = (Midas.IAppServer)Connect();
            IKNmPadef generic = Connect();
            IKNmPadef refused = Connect("ana", "");
            // Every client above holds a channel to the old host; the new one listens on the same
            // port and starts with no sessions.
            host.Close();
            host = AppServer.AppServer.Open(port);
            object dataOut;
            string stError;
            int errorCount;
            object ownerData = "x";

            // Under Mono the first call on an old channel times out, and a timed-out update or
            // statement is not sent again: the server may already have applied it.
            Assert.Contains(Idle, Assert.Throws<COMException>(() => updates.AS_ApplyUpdates("dspEmpresas", new byte[] { 9 }, 0, out errorCount, ref ownerData)).Message);
            // After the timed-out statement, the same statement on the same client succeeds with
            // the saved login.
            Assert.Contains(Idle, Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "select 2" }, out dataOut, out stError)).Message);
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 2" }, out dataOut, out stError));
            Assert.Equal(new object[] { "select 2" }, (object[])dataOut);
            int recsOut;
            object param = DBNull.Value;
            // The first read on an old channel succeeds, and it sees the provider's starting data
            // because the session is new.
            Assert.Equal(new byte[] { 4, 5 }, midas.AS_GetRecords("dspEmpresas", -1, out recsOut, 0, "", ref param, ref ownerData));
            // Like updates and statements, Generic is not sent again after the timeout.
            Assert.Contains(Idle, Assert.Throws<COMException>(() => generic.Generic(new object[] { "a" }, out dataOut)).Message);
            // A client whose saved login was refused gets that refusal as the exception message.
            Assert.Equal("User and password are required", Assert.Throws<COMException>(() => refused.EjecutarSQL(new object[] { "select 3" }, out dataOut, out stError)).Message);
        }

        [Fact]
        public void Dispose_ClosesChannel()
        {
            IKNmPadef padef = Connect();
            ((IDisposable)padef).Dispose();

            // After Dispose every call fails with a COMException.
            Assert.Throws<COMException>(() => padef.BuscarFechaServidor());
        }
    }
}
