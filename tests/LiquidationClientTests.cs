using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Liquidation;
using LiquidationService;
using Xunit;

namespace Liquidation.Tests
{
    /// <summary>The stand-in service, opened in the test process on a free loopback port.</summary>
    public class ServiceFixture : IDisposable
    {
        public readonly int Port;
        public ServiceHost Host;

        public ServiceFixture()
        {
            // Port 0 lets the operating system pick a free loopback port. The listener is stopped
            // right away so the service host can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Host = Program.Open(Port);
        }

        public void Dispose()
        {
            Host.Close();
        }
    }

    /// <summary>
    /// The fixture and its port stay the same for the whole class. A fresh instance of this class,
    /// and so a fresh client list, is made for each test.
    /// </summary>
    public class LiquidationClientTests : IClassFixture<ServiceFixture>, IDisposable
    {
        private readonly ServiceFixture service;
        /// <summary>The service serves few sessions at once, so each test lets its clients go.</summary>
        private readonly List<LiquidationClient> clients = new List<LiquidationClient>();

        public LiquidationClientTests(ServiceFixture service)
        {
            this.service = service;
        }

        public void Dispose()
        {
            clients.ForEach(client => client.Dispose());
        }

        /// <summary>A client connected and logged in as a caller does.</summary>
        private LiquidationClient Connect(string user = "ana")
        {
            LiquidationClient client = Open();
            object dataOut;
            string error;
            // The login result is ignored, so Connect("") gives a client whose login was refused;
            // the restart test relies on this.
            client.ProgramLogin(new object[] { user }, out dataOut, out error);
            return client;
        }

        private LiquidationClient Open()
        {
            LiquidationClient client = new LiquidationClient();
            client.Set_Appserver("localhost:" + service.Port, "KNmLiqfpWCF");
            clients.Add(client);
            return client;
        }

        private static object Write(LiquidationClient client, string provider, params object[] rows)
        {
            int errorCount;
            object ownerData = null;
            return client.AS_ApplyUpdates(provider, rows, 0, out errorCount, ref ownerData);
        }

        /// <summary>
        /// The parameters go through by ref. The assertions below expect the client to report a
        /// record count equal to the array length and to hand the parameters back as an empty
        /// string.
        /// </summary>
        private static object[] Read(LiquidationClient client, string provider, object parameters, int count = -1)
        {
            int recsOut;
            object ownerData = null;
            object[] records = (object[])client.AS_GetRecords(provider, count, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal(records.Length, recsOut);
            Assert.Equal("", parameters);
            return records;
        }

        [Fact]
        public void SetAppserverConnectsAndDisposeLetsGo()
        {
            LiquidationClient client = Connect();
            client.Dispose();
            // Once the client is disposed, its calls are expected to fail with COMException rather
            // than reach the service.
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLoginAcceptsAUserAndRefusesAnEmptyOne()
        {
            LiquidationClient client = Open();
            object dataOut;
            string error;
            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no informado", error);
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
        }

        [Fact]
        public void ReadsThroughTheMidasInterface()
        {
            LiquidationClient client = Connect();
            client.AsignaEmpresa(new object[] { "LECTURA" });
            Write(client, "NOMINA", new object[] { 1, "Ana" }, new object[] { 2, "Luis" });
            // The client is used through the Midas.IAppServer interface, where the parameters are
            // a plain object.
            Midas.IAppServer server = client;

            int recsOut;
            // A scalar parameter of 2 is a key, so only rows whose first item equals 2 come back:
            // { 2, "Luis" }.
            object parameters = 2, ownerData = null;
            object[] records = (object[])server.AS_GetRecords("NOMINA", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal(new object[] { new object[] { 2, "Luis" } }, records);
            Assert.Equal("", parameters);
            Assert.Equal(2, server.AS_GetParams("NOMINA", ref ownerData));
            Assert.Equal(new object[] { 1, "Ana" }, server.AS_RowRequest("NOMINA", 1, 0, ref ownerData));
            Assert.Equal(new object[] { "x", 3 }, server.AS_DataRequest("NOMINA", new object[] { "x", 3 }));
            // Company LECTURA is used only by this test, so NOMINA is its only provider name.
            Assert.Equal("NOMINA", server.AS_GetProviderNames());
        }

        [Fact]
        public void WritesAndEmptiesAProvider()
        {
            LiquidationClient client = Connect();
            // "malo" is not an array, so it is rejected and returned while { 1 } is stored; one
            // row is then read back.
            Assert.Equal(new object[] { "malo" }, Write(client, "ESCRITURA", new object[] { 1 }, "malo"));
            Assert.Single(Read(client, "ESCRITURA", DBNull.Value));
            object parameters = null, ownerData = null;
            // AS_Execute empties the provider but keeps it, so the next Read gives no rows rather
            // than a fault.
            client.AS_Execute("ESCRITURA", "DELETE", ref parameters, ref ownerData);
            Assert.Empty(Read(client, "ESCRITURA", DBNull.Value));
        }

        [Fact]
        public void GenericSendsTheArray()
        {
            object dataOut;
            Assert.Equal(2, Connect().Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorAnswersTheServiceDate()
        {
            // The client and service run on the same machine, so the dates should agree within a
            // minute.
            Assert.True(Math.Abs((Connect().BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void ActualizarSalidasRecordsTheExit()
        {
            Connect().ActualizarSalidas("PRG42");
            // Exits is static, so this only checks that the code was recorded, not that it is the
            // only entry.
            Assert.Contains("PRG42", LiquidationWcf.Exits);
        }

        [Fact]
        public void BuscarPathProgramaArregloAnswersEachPath()
        {
            object dataOut;
            Connect().BuscarPathProgramaArreglo(new object[] { "A1", "B2" }, "-p", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "A1.exe -p", "B2.exe -p" }, dataOut);
        }

        [Fact]
        public void GenerarRMTAnswersTheCount()
        {
            Assert.Equal(3, Connect().GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresaChoosesTheCompanyOfTheSession()
        {
            LiquidationClient client = Connect();
            client.AsignaEmpresa(new object[] { "EMPRESA2" });
            Write(client, "PROPIO", (object)new object[] { 1 });
            Assert.Equal("PROPIO", client.AS_GetProviderNames());
        }

        [Fact]
        public void EjecutarSQLRunsASelectAndRefusesOtherStatements()
        {
            LiquidationClient client = Connect();
            Write(client, "SQL", (object)new object[] { 7, "x" });
            object dataOut;
            string error;
            Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT * FROM SQL" }, out dataOut, out error));
            Assert.Equal(new object[] { new object[] { 7, "x" } }, dataOut);
            Assert.Equal(1, client.EjecutarSQL(new object[] { "DROP TABLE SQL" }, out dataOut, out error));
            Assert.Equal("Sentencia no admitida: DROP TABLE SQL", error);
        }

        [Fact]
        public void NormalisesDBNullAndScalarInputs()
        {
            LiquidationClient client = Connect();
            // No row is rejected here, and the test expects the client to report that as DBNull.
            Assert.Equal(DBNull.Value, Write(client, "NORMAL", new object[] { "a", 1 }, new object[] { "b", 2 }, new object[] { "a", 3 }));
            Assert.Equal(3, Read(client, "NORMAL", DBNull.Value).Length);
            // The scalar "a" acts as a key matching the first and third rows. Adding a count of 1
            // in the next line keeps only the first match.
            Assert.Equal(new object[] { new object[] { "a", 1 }, new object[] { "a", 3 } }, Read(client, "NORMAL", "a"));
            Assert.Single(Read(client, "NORMAL", "a", 1));
            // A DBNull input is expected to reach the service as a one-item array holding an empty
            // string, which AS_DataRequest and Generic both echo back.
            Assert.Equal(new object[] { "" }, client.AS_DataRequest("NORMAL", DBNull.Value));
            object dataOut;
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void ServiceFaultsReachTheCallerWithTheServiceText()
        {
            LiquidationClient client = Open();
            // The client was opened but never logged in, so the service's login fault text must
            // arrive unchanged as the exception message.
            COMException beforeLogin = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            Assert.Equal("La sesión no ha ingresado: llame primero a ProgramLogin", beforeLogin.Message);

            object parameters = null, ownerData = null;
            // Provider NUNCA was never written to, so emptying it raises the service's fault, and
            // its text reaches the caller.
            COMException unknown = Assert.Throws<COMException>(() => Connect().AS_Execute("NUNCA", "", ref parameters, ref ownerData));
            Assert.Equal("El proveedor NUNCA no tiene datos", unknown.Message);
        }

        [Fact]
        public void ADroppedSessionLogsInAgainWhereTheCodeRetries()
        {
            // Each client has its own session. Refused carries the empty user whose login the
            // service turns down.
            LiquidationClient reader = Connect(), writer = Connect(), sql = Connect(), generic = Connect(), login = Connect();
            LiquidationClient refused = Connect("");
            Write(reader, "CAIDA", (object)new object[] { 1 });
            int logins = LiquidationWcf.Logins;

            // Closing the host drops every open session. Reopening it on the same port keeps the
            // address the clients use, and the static rows survive the restart.
            service.Host.Close();
            service.Host = Program.Open(service.Port);

            Assert.Single(Read(reader, "CAIDA", DBNull.Value));
            Assert.Equal(DBNull.Value, Write(writer, "CAIDA", (object)new object[] { 2 }));
            object dataOut;
            string error;
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT * FROM CAIDA" }, out dataOut, out error));
            Assert.Equal(2, ((object[])dataOut).Length);
            // Only the read, the write and the SQL call logged in again, so exactly three new
            // logins are counted.
            Assert.Equal(logins + 3, LiquidationWcf.Logins);

            // Generic gets no new login after the drop; the test expects a timeout error text
            // instead.
            COMException notRetried = Assert.Throws<COMException>(() => generic.Generic(new object[] { 1 }, out dataOut));
            Assert.Equal("System.TimeoutExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente", notRetried.Message);
            // Logging in again with the empty user is refused, and the service's refusal text
            // becomes the error of the failed Read.
            COMException relogin = Assert.Throws<COMException>(() => Read(refused, "CAIDA", DBNull.Value));
            Assert.Equal("Usuario no informado", relogin.Message);
            Assert.Equal(0, login.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            // After the drop, an explicit ProgramLogin is expected to report success with 0 as its
            // output data and a non-empty error text.
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }
    }
}
