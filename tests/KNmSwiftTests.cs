/*
 * Runs the KNmSwift COM object against the in-process application server over net.tcp and checks
 * each answer as that server computes it from the input. ServerFixture hosts one server on port
 * 8741, shared by every test of the class, and Restart replaces it so that every open session
 * drops. DroppingService, hosted on its own port, aborts the channel after a statement or an
 * update has run. Connect gives a KNmSwift pointed at a port, and LoggedIn also logs it in, since
 * the server faults every call except the login and the date on a session that has not logged in.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmSwiftBD;
using KNmSwiftBD.ServiceReference;
using Xunit;

namespace KNmSwiftBD.Tests
{
    /// <summary>
    /// Hosts the stand-in application server in-process on a loopback port for the tests.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public const int Port = 8741;
        public const string Name = "KNmSwiftWCF";
        /// <summary>
        /// Opening in the field initializer means the host is listening as soon as xUnit builds the
        /// fixture, before the first test of the class runs.
        /// </summary>
        private ServiceHost host = AppServer.AppService.Open(Port, Name);

        /// <summary>
        /// Abort drops the open sessions at once, so clients still hold channels to a host that is
        /// gone; the new host on the same port starts with no logged-in sessions.
        /// </summary>
        public void Restart()
        {
            host.Abort();
            host = AppServer.AppService.Open(Port, Name);
        }

        public void Dispose()
        {
            host.Abort();
        }
    }

    /// <summary>
    /// The stand-in, except that the session drops after a statement or an update has run, before
    /// its answer is sent.
    /// </summary>
    public class DroppingService : AppServer.AppService, IKNmSwiftWCF
    {
        /// <summary>
        /// Static because WCF makes one service instance per session, so each session would
        /// otherwise have its own count; it totals the runs across both sessions of the dropping
        /// test.
        /// </summary>
        public static int Runs;

        /// <summary>
        /// The class lists IKNmSwiftWCF again, so C# maps the contract's operations to these hiding
        /// methods rather than to the base class's.
        /// </summary>
        public new int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Runs++;
            int result = base.EjecutarSQL(pDataIN, out pDataOUT, out pStError);
            // Aborting after the base method has run leaves the work done on the server while the
            // client gets no reply, the case in which sending the call again would run it twice.
            OperationContext.Current.Channel.Abort();
            return result;
        }

        public new object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Runs++;
            object result = base.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            OperationContext.Current.Channel.Abort();
            return result;
        }
    }

    public class KNmSwiftTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public KNmSwiftTests(ServerFixture server)
        {
            this.server = server;
        }

        private static KNmSwift Connect(int port = ServerFixture.Port)
        {
            var swift = new KNmSwift();
            swift.Set_Appserver("net.tcp://localhost:" + port, ServerFixture.Name);
            return swift;
        }

        /// <summary>
        /// Asserting the login code here stops a test at setup when the login fails, rather than
        /// later with a fault.
        /// </summary>
        private static KNmSwift LoggedIn(int port = ServerFixture.Port)
        {
            KNmSwift swift = Connect(port);
            object output;
            string error;
            Assert.Equal(0, swift.ProgramLogin(new object[] { "admin", "secret" }, out output, out error));
            return swift;
        }

        private static string Text(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet);
        }

        [Fact]
        public void ProgramLoginReturnsTheServersLoginOutput()
        {
            using (KNmSwift swift = Connect())
            {
                object output;
                string error;
                Assert.Equal(0, swift.ProgramLogin(new object[] { "admin", "secret" }, out output, out error));
                Assert.Equal("admin", ((object[])output)[0]);
                // The second output item is the WCF session id, which the test expects to begin
                // with urn:uuid:.
                Assert.StartsWith("urn:uuid:", (string)((object[])output)[1]);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersDate()
        {
            using (KNmSwift swift = LoggedIn())
            {
                // A minute either side allows for the time the call takes, since server and test
                // share one clock.
                Assert.InRange(swift.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void GenericSendsTheArrayAndReturnsTheAnswer()
        {
            using (KNmSwift swift = LoggedIn())
            {
                object output;
                Assert.Equal(2, swift.Generic(new object[] { "a", 7 }, out output));
                // The server echoes the input array and returns its length, so two items give 2.
                Assert.Equal(new object[] { "a", 7 }, output);
            }
        }

        [Fact]
        public void GenericMethodReturnsTheAnswerAndErrorText()
        {
            using (KNmSwift swift = LoggedIn())
            {
                object output;
                string error;
                Assert.Equal(1, swift.GenericMethod(new object[] { "b" }, out output, out error));
                Assert.Equal(new object[] { "b" }, output);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void EjecutarSQLReturnsTheServersResult()
        {
            using (KNmSwift swift = LoggedIn())
            {
                object output;
                string error;
                Assert.Equal(0, swift.EjecutarSQL(new object[] { "UPDATE T SET A = ?", 3 }, out output, out error));
                // The server answers with the SQL text and the remaining items formatted, so the
                // single parameter 3 comes back as "[3]".
                Assert.Equal(new object[] { "UPDATE T SET A = ?", "[3]" }, output);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            using (KNmSwift swift = LoggedIn())
            {
                swift.ActualizarSalidas("NM001");
            }
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsAPathForEachProgram()
        {
            using (KNmSwift swift = LoggedIn())
            {
                object output;
                swift.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "bin", "A", "admin", out output);
                // Each path is pStParams, a slash and the program, so "bin" and "NM001" give
                // "bin/NM001".
                Assert.Equal(new object[] { "bin/NM001", "bin/NM002" }, output);
            }
        }

        [Fact]
        public void GenerarRMTReturnsTheServersCount()
        {
            using (KNmSwift swift = LoggedIn())
            {
                Assert.Equal(3, swift.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void AsignaEmpresaReachesTheServer()
        {
            using (KNmSwift swift = LoggedIn())
            {
                swift.AsignaEmpresa(new object[] { "01" });
            }
        }

        [Fact]
        public void DatasetCallsOfTheAppServerReachTheServer()
        {
            using (KNmSwift swift = LoggedIn())
            {
                Midas.IAppServer appServer = swift;
                object parameters = new object[] { "x", 1 };
                object ownerData = "owner";
                int recsOut;
                // The packet joins provider, command and parameters with bars, quoting string
                // items, so { "x", 1 } prints as ["x", 1].
                Assert.Equal("dspA|SELECT A|[\"x\", 1]", Text(appServer.AS_GetRecords("dspA", 5, out recsOut, 0, "SELECT A", ref parameters, ref ownerData)));
                Assert.Equal(5, recsOut);

                int errorCount;
                // The server returns null here, so the test expects KNmSwift to hand a null answer
                // to COM as DBNull.Value.
                Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("dspB", "delta", 0, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);

                Assert.Equal("[\"d\"]", Text(appServer.AS_DataRequest("dspA", new object[] { "d" })));
                // The server lists the providers this session has named, sorted: dspA and dspB
                // from the two calls above.
                Assert.Equal("dspA,dspB", appServer.AS_GetProviderNames());
                Assert.Equal("dspA|owner", Text(appServer.AS_GetParams("dspA", ref ownerData)));
                Assert.Equal("dspA|row|2|owner", Text(appServer.AS_RowRequest("dspA", "row", 2, ref ownerData)));
                appServer.AS_Execute("dspA", "DELETE FROM A", ref parameters, ref ownerData);
            }
        }

        [Fact]
        public void ARetryingCallReconnectsAndLogsInAgainAfterTheServerRestarts()
        {
            using (KNmSwift swift = LoggedIn())
            {
                server.Restart();
                object parameters = DBNull.Value, ownerData = null;
                int recsOut;
                // The new host's session has not logged in, so a packet coming back shows that
                // KNmSwift reconnected and logged in again; DBNull.Value parameters arrive as
                // [""].
                Assert.Equal("dspA|SELECT 1|[\"\"]", Text(swift.AS_GetRecords("dspA", 1, out recsOut, 0, "SELECT 1", ref parameters, ref ownerData)));
            }
        }

        [Fact]
        public void AStatementOrUpdateWhoseSessionDropsAfterItRanIsNotSentAgain()
        {
            // A separate host on port 8742 keeps the aborted channels away from the shared
            // fixture, and typeof(DroppingService) makes Open host the dropping service.
            ServiceHost host = AppServer.AppService.Open(8742, ServerFixture.Name, typeof(DroppingService));
            using (KNmSwift statement = LoggedIn(8742))
            using (KNmSwift update = LoggedIn(8742))
            {
                object output, ownerData = null;
                string error;
                int errorCount;
                Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => statement.EjecutarSQL(new object[] { "INSERT INTO T VALUES (1)" }, out output, out error)).Message);
                Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => update.AS_ApplyUpdates("dspA", "delta", 0, out errorCount, ref ownerData)).Message);
                // Two runs, one per session, show that neither call was sent again after its
                // session dropped.
                Assert.Equal(2, DroppingService.Runs);
            }
            host.Abort();
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KNmSwift swift = LoggedIn();
            swift.Dispose();
            // The call after Dispose is expected to fail with a message naming
            // ObjectDisposedException, the exception WCF raises on a closed channel.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => swift.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ALoginWithAnEmptyUserReturnsOneAndTheServersText()
        {
            using (KNmSwift swift = Connect())
            {
                object output;
                string error;
                // The server answers an empty user with 1 and its text; KNmSwift is expected to
                // pass both through without raising.
                Assert.Equal(1, swift.ProgramLogin(new object[] { "", "secret" }, out output, out error));
                Assert.Equal("No user was given", error);
            }
        }

        [Fact]
        public void AServiceFaultReachesTheCallerAsACOMExceptionWithItsText()
        {
            using (KNmSwift swift = Connect())
            {
                object output;
                // Without a login the server faults the call, and the COMException message is
                // expected to equal the fault text exactly.
                Assert.Equal("This session has not logged in", Assert.Throws<COMException>(() => swift.Generic(new object[] { 1 }, out output)).Message);
            }
        }

        [Fact]
        public void CallsThatDoNotRetryRaiseTheInactivityTextAfterTheServerRestarts()
        {
            using (KNmSwift generic = LoggedIn())
            using (KNmSwift date = LoggedIn())
            {
                // After the restart these two calls are expected to raise the inactivity text
                // rather than reconnect, unlike AS_GetRecords above.
                server.Restart();
                object output;
                Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => generic.Generic(new object[] { 1 }, out output)).Message);
                Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => date.BuscarFechaServidor()).Message);
            }
        }

        [Fact]
        public void COMValuesAreConvertedToTheContractsArrays()
        {
            using (KNmSwift swift = LoggedIn())
            {
                Midas.IAppServer appServer = swift;
                object output;
                // DBNull.Value as input is expected to reach the server as a one-item array
                // holding an empty string, which the server echoes back with count 1.
                Assert.Equal(1, swift.Generic(DBNull.Value, out output));
                Assert.Equal(new object[] { "" }, output);
                Assert.Equal("[\"\"]", Text(appServer.AS_DataRequest("dspA", DBNull.Value)));

                object parameters = DBNull.Value;
                object ownerData = null;
                int recsOut;
                // A null command prints as nothing between the bars, since the server formats null
                // as an empty string.
                Assert.Equal("dspA||[\"\"]", Text(appServer.AS_GetRecords("dspA", 1, out recsOut, 0, null, ref parameters, ref ownerData)));
                // The server leaves the parameters unchanged, yet the test expects the reference
                // argument to come back as an empty string.
                Assert.Equal("", parameters);

                parameters = 5;
                // A single value such as 5 is expected to be wrapped as a one-item array, so it
                // prints as [5].
                Assert.Equal("dspA||[5]", Text(appServer.AS_GetRecords("dspA", 1, out recsOut, 0, null, ref parameters, ref ownerData)));
                Assert.Equal("", parameters);
            }
        }

        [Fact]
        public void AProgramLoginInputThatIsNotAnArrayRaisesACOMException()
        {
            using (KNmSwift swift = Connect())
            {
                object output;
                string error;
                // A string where an array is expected should raise a COMException.
                Assert.Throws<COMException>(() => swift.ProgramLogin("admin", out output, out error));
            }
        }
    }
}
