/*
 * Tests KNmRcnar end to end over WCF against a Servidor hosted in the test process. Each test gets
 * its own port, its own in-memory SQLite database and one client session signed in as "ana", and
 * Dispose tears them down. Sql prepares tables and reads back what other calls wrote. Some tests
 * hold the server's Db lock, shorten the client's channel timeout or restart the host to check how
 * the client fails and recovers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using AppServer;
using KNmRcnarBD;
using Xunit;

// Each test starts the stand-in server on a free port and signs in as a client program does.
public class KNmRcnarTests : IDisposable
{
    string port;
    Servidor servidor;
    KNmRcnar cliente = new KNmRcnar();
    object salida;
    string error;

    public KNmRcnarTests()
    {
        // Binding port 0 makes the OS pick an unused loopback port. The listener stops at once so
        // that Servidor can listen on that number.
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        port = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
        libre.Stop();
        servidor = new Servidor(port);
        servidor.Open();
        cliente.Set_Appserver("localhost", port);
        // Servicio is per session, so this stores "ana" as the user of this client's session.
        // ActualizarSalidas, GenerarRMT and Generic later read that user back.
        Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
        Assert.Equal(new object[] { "ana" }, salida);
    }

    public void Dispose()
    {
        cliente.Dispose();
        servidor.Abort();
    }

    object[] Sql(params object[] datos)
    {
        // The first element is the SQL and the rest bind in order to @p1, @p2 and so on; for
        // example, 1, "uno", 2, "dos" fill @p1 to @p4.
        Assert.Equal(0, cliente.EjecutarSQL(datos, out salida, out error));
        return (object[])salida;
    }

    [Fact]
    public void ProgramLogin_RejectsEmptyPassword()
    {
        // A second client keeps the session of cliente signed in. The server checks the user
        // before the password, so "ana" with an empty password gets the password message.
        KNmRcnar otro = new KNmRcnar();
        otro.Set_Appserver("localhost", port);
        Assert.Equal(1, otro.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
        Assert.Equal("Falta la contraseña", error);
    }

    [Fact]
    public void EjecutarSQL_TakesValuesAsParametersAndReportsErrors()
    {
        Sql("CREATE TABLE t(a, b)");
        Sql("INSERT INTO t VALUES (@p1, @p2), (@p3, @p4)", 1, "uno", 2, "dos");
        Assert.Equal(new object[] { new object[] { 2L, "dos" } }, Sql("SELECT * FROM t WHERE a = @p1", 2));
        Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT * FROM nada" }, out salida, out error));
        Assert.Empty((object[])salida);
        Assert.Contains("no such table: nada", error);
    }

    [Fact]
    public void ApplyUpdates_ThenGetRecords()
    {
        Sql("CREATE TABLE t(a PRIMARY KEY, b NOT NULL)");
        object owner = null;
        int errores;
        // The third row's null b breaks NOT NULL. The server catches that one insert's error and
        // goes on, so rows 1 and 2 are stored and one error text returns.
        object delta = new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" }, new object[] { 3, null } };
        object[] textos = (object[])cliente.AS_ApplyUpdates("t", delta, -1, out errores, ref owner);
        Assert.Equal(1, errores);
        Assert.Contains("NOT NULL", (string)textos[0]);
        // INSERT OR REPLACE on key 1 replaces "uno" with "one". With no errors the server returns
        // null, which the client is expected to give back as DBNull.Value.
        Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("t", new object[] { new object[] { 1, "one" } }, -1, out errores, ref owner));

        int leidas;
        object param = DBNull.Value;
        // An empty CommandText makes the server run SELECT * on table t, and a Count of 1 stops it
        // after one of the two rows.
        Assert.Single((object[])cliente.AS_GetRecords("t", 1, out leidas, 0, "", ref param, ref owner));
        Assert.Equal(1, leidas);
        param = new object[] { 1 };
        Assert.Equal(new object[] { new object[] { "one" } }, cliente.AS_GetRecords("t", -1, out leidas, 0, "SELECT b FROM t WHERE a = @p1", ref param, ref owner));
    }

    // The server applies the call only after the client has given up waiting: the call must not be sent again.
    [Fact]
    public void TimedOutWrite_IsNotSentAgain()
    {
        Sql("CREATE TABLE t(a)");
        object owner = null;
        int errores;
        // The server takes this same lock around each SQLite command, so both calls stall on the
        // server. A one-second timeout makes the client throw while they still wait; it is set
        // before each call, on whatever channel com holds at that moment.
        lock (servidor.Db)
        {
            CortaEspera();
            Assert.Throws<COMException>(() => cliente.AS_ApplyUpdates("t", new object[] { new object[] { 1 } }, -1, out errores, ref owner));
            CortaEspera();
            Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "INSERT INTO t VALUES (2)" }, out salida, out error));
        }
        // When the lock is released both stalled writes complete. A resent call would add a third
        // row and fail the exact match below.
        SpinWait.SpinUntil(() => Sql("SELECT a FROM t").Length == 2, 10000);
        Assert.Equal(new object[] { new object[] { 1L }, new object[] { 2L } }, Sql("SELECT a FROM t ORDER BY a"));
    }

    void CortaEspera()
    {
        // GetField returns null if the private field com is renamed, and this line then throws, so
        // the two names must stay in step.
        object com = typeof(KNmRcnar).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cliente);
        ((IContextChannel)com).OperationTimeout = TimeSpan.FromSeconds(1);
    }

    [Fact]
    public void GetProviderNames_AndGetParams()
    {
        Sql("CREATE TABLE t(a, b)");
        object owner = null;
        // Contains is used because the server also lists programas, salidas and rmt.
        Assert.Contains("t", (object[])cliente.AS_GetProviderNames());
        Assert.Equal(new object[] { "a", "b" }, cliente.AS_GetParams("t", ref owner));
    }

    [Fact]
    public void RowRequest_AndDataRequest_FindRowsByFirstColumn()
    {
        Sql("CREATE TABLE t(a, b)");
        Sql("INSERT INTO t VALUES ('x', 1), ('y', 2), ('z', 3)");
        object owner = null;
        // Keys match the table's first column, here a; a key with no row gives null.
        Assert.Equal(new object[] { "y", 2L }, cliente.AS_RowRequest("t", "y", 0, ref owner));
        Assert.Null(cliente.AS_RowRequest("t", "w", 0, ref owner));
        Assert.Equal(new object[] { new object[] { "x", 1L }, new object[] { "z", 3L } }, cliente.AS_DataRequest("t", new object[] { "x", "z" }));
    }

    [Fact]
    public void Execute_ReturnsRowsChanged()
    {
        Sql("CREATE TABLE t(a)");
        Sql("INSERT INTO t VALUES (1), (2), (3)");
        object param = new object[] { 2 }, owner = null;
        cliente.AS_Execute("t", "DELETE FROM t WHERE a >= @p1", ref param, ref owner);
        Assert.Equal(2, param);
    }

    [Fact]
    public void AsignaEmpresa_IsSeenThroughGeneric()
    {
        cliente.AsignaEmpresa(new object[] { "E01" });
        Assert.Equal(0, cliente.Generic(DBNull.Value, out salida));
        // Generic puts the session's user and company ahead of the sent values. "ana" comes from
        // the constructor's sign-in and "E01" from AsignaEmpresa on the same session; the trailing
        // "" is what the test expects for DBNull.Value.
        Assert.Equal(new object[] { "ana", "E01", "" }, salida);
    }

    [Fact]
    public void BuscarFechaServidor_IsNow()
    {
        Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_RecordsProgramAndUser()
    {
        cliente.ActualizarSalidas("P01");
        object[] fila = (object[])Sql("SELECT programa, usuario FROM salidas")[0];
        Assert.Equal(new object[] { "P01", "ana" }, fila);
    }

    [Fact]
    public void BuscarPathProgramaArreglo_GivesEachPathWithParams()
    {
        Sql("INSERT INTO programas VALUES ('P01', '/prog/p01')");
        cliente.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "-x", "A", "ana", out salida);
        Assert.Equal(new object[] { "/prog/p01 -x", "" }, salida);
    }

    [Fact]
    public void GenerarRMT_StoresUserCompanyAndData()
    {
        cliente.AsignaEmpresa(new object[] { "E01" });
        // Ids start at 1 because each Servidor has a new, empty rmt table; the data values are
        // joined with ";".
        Assert.Equal(1, cliente.GenerarRMT(new object[] { "a", "b" }));
        Assert.Equal(2, cliente.GenerarRMT(new object[] { "c" }));
        Assert.Equal(new object[] { 1L, "ana", "E01", "a;b" }, Sql("SELECT * FROM rmt")[0]);
    }

    [Fact]
    public void ServerError_ReachesCallerAsCOMException()
    {
        object param = DBNull.Value, owner = null;
        int leidas;
        // Servicio does not catch this SqliteException, so it travels as a fault with its detail
        // included. The client must raise it as a COMException with that message.
        COMException ex = Assert.Throws<COMException>(() => cliente.AS_GetRecords("nada", -1, out leidas, 0, "", ref param, ref owner));
        Assert.Contains("no such table: nada", ex.Message);
    }

    [Fact]
    public void LostConnection_ConnectsAndSignsInAgain()
    {
        // The new host has a new database and no sessions, so the empty programas result shows
        // that the client reached it.
        servidor.Abort();
        servidor = new Servidor(port);
        servidor.Open();
        object param = DBNull.Value, owner = null;
        int leidas;
        Assert.Empty((object[])cliente.AS_GetRecords("programas", -1, out leidas, 0, "", ref param, ref owner));
        // A new session has no user until ProgramLogin runs, so "ana" shows that the client signed
        // in again by itself.
        cliente.Generic(new object[0], out salida);
        Assert.Equal("ana", ((object[])salida)[0]);
    }

    [Fact]
    public void Dispose_ThenCallFails()
    {
        // Dispose calls cliente.Dispose again after this test, so a second Dispose must not throw.
        cliente.Dispose();
        Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
    }
}
