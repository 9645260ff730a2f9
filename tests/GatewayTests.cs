/*
 * The class runs the gateway against a live net.tcp host and asserts on what comes back. xUnit
 * builds a new instance for each test, so each test opens its own host on a fresh port and gets a
 * new gateway pointed at it, and Dispose aborts that host. Login, Save and Read wrap the gateway
 * calls and check error counts and record counts. RestartServer drops the gateway's open session
 * while the server's static records survive, which lets the later tests check which calls
 * reconnect and log in again. CaptureConsole reads what the in-process server printed for calls
 * that return nothing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using DataGateway;
using Xunit;

// Drives ServiceGateway as a COM client does, against the stand-in server hosted in this process.
public class GatewayTests : IDisposable
{
    static int lastPort = 18700;
    /// <summary>
    /// Each instance takes the next port (18701, 18702, …), so no two tests in one run open a host
    /// on the same port.
    /// </summary>
    readonly int port = ++lastPort;
    readonly ServiceGateway gateway = new ServiceGateway();
    ServiceHost host;
    /// <summary>
    /// Shared by ref across calls; it starts as null.
    /// </summary>
    object ownerData;

    public GatewayTests()
    {
        host = AppServer.Program.Open(port);
        gateway.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        // Abort drops the host at once instead of waiting for open sessions to close.
        host.Abort();
    }

    int Login(string password, out object dataOut, out string error)
    {
        return gateway.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
    }

    void Login()
    {
        object dataOut; string error;
        Assert.Equal(0, Login("clave", out dataOut, out error));
    }

    void RestartServer()
    {
        // The gateway's session, with its logged-in user, dies with the old host. The new host
        // listens on the same port, so the gateway's stored host and port still reach it. The
        // static record and parameter dictionaries of AppServerService live on in this process.
        host.Abort();
        host = AppServer.Program.Open(port);
    }

    object[] Save(string provider, object delta)
    {
        int errorCount;
        Assert.Equal(DBNull.Value, gateway.AS_ApplyUpdates(provider, delta, 0, out errorCount, ref ownerData));
        Assert.Equal(0, errorCount);
        return Read(provider, -1);
    }

    object[] Read(string provider, int count)
    {
        int recsOut;
        object parameters = DBNull.Value;
        // CommandText goes as "" and Params as DBNull.Value; the test then checks that recsOut
        // matches the array length.
        var records = (object[])gateway.AS_GetRecords(provider, count, out recsOut, 0, "", ref parameters, ref ownerData);
        Assert.Equal(records.Length, recsOut);
        return records;
    }

    [Fact]
    public void LogsInAndReportsTheServersErrorText()
    {
        object dataOut; string error;
        Assert.Equal(0, Login("clave", out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        Assert.Equal(1, Login("", out dataOut, out error));
        Assert.Equal("Usuario o clave vacios", error);
    }

    [Fact]
    public void SavesDeltasAndReadsRecordsUpToCount()
    {
        Login();
        Save("Cargos", new object[] { "a", "b" });
        // The array delta adds two records and the string delta adds one, so the provider holds a,
        // b, c.
        Assert.Equal(new object[] { "a", "b", "c" }, Save("Cargos", "c"));
        // A Count of 2 keeps the first two records: a, b.
        Assert.Equal(new object[] { "a", "b" }, Read("Cargos", 2));
    }

    [Fact]
    public void ListsProviderNames()
    {
        Login();
        Save("Nombres", "x");
        // Contains rather than Equal, because the static records may already hold providers saved
        // by other tests.
        Assert.Contains("Nombres", (object[])gateway.AS_GetProviderNames());
    }

    [Fact]
    public void ExecuteKeepsParamsThatGetParamsGivesBack()
    {
        Login();
        object parameters = new object[] { 7, "x" };
        gateway.AS_Execute("Ejecutar", "update", ref parameters, ref ownerData);
        // AS_Execute keeps Params under the provider name, and AS_GetParams returns that array.
        Assert.Equal(new object[] { 7, "x" }, (object[])gateway.AS_GetParams("Ejecutar", ref ownerData));
    }

    [Fact]
    public void DataAndRowRequestsAnswer()
    {
        Login();
        Assert.Equal(new object[] { "d" }, (object[])gateway.AS_DataRequest("P", new object[] { "d" }));
        Assert.Equal(new object[] { "" }, (object[])gateway.AS_DataRequest("P", DBNull.Value));
        Assert.Equal("fila", gateway.AS_RowRequest("P", "fila", 1, ref ownerData));
    }

    [Fact]
    public void GenericSendsItsData()
    {
        Login();
        object dataOut;
        Assert.Equal(3, gateway.Generic(new object[] { 1, 2, 3 }, out dataOut));
        Assert.Equal(new object[] { 1, 2, 3 }, (object[])dataOut);
    }

    [Fact]
    public void GivesTheServersDate()
    {
        Assert.InRange(gateway.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void UpdatesOutputsAndAssignsCompany()
    {
        Login();
        var output = CaptureConsole(() =>
        {
            gateway.ActualizarSalidas("PRG01");
            gateway.AsignaEmpresa(new object[] { "EMP1" });
        });
        Assert.Contains("ActualizarSalidas(\"PRG01\")", output);
        Assert.Contains("AsignaEmpresa(\"EMP1\")", output);
    }

    [Fact]
    public void FindsProgramPaths()
    {
        Login();
        object dataOut;
        gateway.BuscarPathProgramaArreglo(new object[] { "nomina", "caja" }, "-a", "U", "ana", out dataOut);
        Assert.Equal(new object[] { "nomina.exe -a", "caja.exe -a" }, (object[])dataOut);
    }

    [Fact]
    public void GeneratesRmt()
    {
        Login();
        Assert.Equal(2, gateway.GenerarRMT(new object[] { "a", "b" }));
    }

    [Fact]
    public void RunsSql()
    {
        Login();
        object dataOut; string error;
        Assert.Equal(0, gateway.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        gateway.Dispose();
        // After Dispose every call fails, and the gateway puts the name of the underlying
        // exception in the COMException message.
        var ex = Assert.Throws<COMException>(() => gateway.BuscarFechaServidor());
        Assert.Contains("ObjectDisposedException", ex.Message);
    }

    [Fact]
    public void GetRecordsSendsEmptyTextAndArrayParamsThenClearsThem()
    {
        Login();
        int recsOut;
        object parameters = DBNull.Value;
        var output = CaptureConsole(() =>
        {
            gateway.AS_GetRecords("Reglas", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            // Both calls hand parameters back as "". The first sends a null CommandText as "" and
            // DBNull as [""]. The second wraps the int 5 as [5].
            Assert.Equal("", parameters);
            parameters = 5;
            gateway.AS_GetRecords("Reglas", -1, out recsOut, 0, "q", ref parameters, ref ownerData);
            Assert.Equal("", parameters);
        });
        Assert.Contains("AS_GetRecords(\"Reglas\", -1, \"\", [\"\"])", output);
        Assert.Contains("AS_GetRecords(\"Reglas\", -1, \"q\", [5])", output);
    }

    [Fact]
    public void ServerFaultBecomesComExceptionWithoutReconnect()
    {
        int recsOut;
        object parameters = DBNull.Value;
        var ex = Assert.Throws<COMException>(() => gateway.AS_GetRecords("P", -1, out recsOut, 0, "", ref parameters, ref ownerData));
        Assert.Equal("No se ha iniciado sesion", ex.Message);
    }

    [Fact]
    public void RecordsAndSqlReconnectAndLogInAgain()
    {
        Login();
        RestartServer();
        // The gateway's channel was lost, yet Save succeeds: the test expects the gateway to
        // reconnect and log in again. "r1" is still there after the next restart because the
        // records are static.
        Assert.Equal(new object[] { "r1" }, Save("Reconexion", "r1"));
        RestartServer();
        Assert.Equal(new object[] { "r1" }, Read("Reconexion", -1));
        RestartServer();
        object dataOut; string error;
        // EjecutarSQL reconnects the same way after a restart.
        Assert.Equal(0, gateway.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
    }

    [Fact]
    public void ExecuteGenericAndDateDoNotReconnect()
    {
        object parameters = null, dataOut;
        const string inactivity = "El tiempo de inactividad ha sido superado";
        // Each of these three calls throws after a restart instead of reconnecting.
        AfterLostConnection(() => gateway.AS_Execute("P", "update", ref parameters, ref ownerData));
        Assert.Contains(inactivity, AfterLostConnection(() => gateway.Generic(new object[] { 1 }, out dataOut)).Message);
        Assert.Contains(inactivity, AfterLostConnection(() => gateway.BuscarFechaServidor()).Message);
    }

    // Under Mono a channel whose call failed stays broken, so the next call gets a new channel.
    COMException AfterLostConnection(Action call)
    {
        Login();
        RestartServer();
        var ex = Assert.Throws<COMException>(call);
        // Pointing the gateway at the same address again gives it a fresh channel for the next
        // call.
        gateway.Set_Appserver("localhost", port.ToString());
        return ex;
    }

    [Fact]
    public void FailedLoginAfterReconnectReportsTheServersErrorText()
    {
        object dataOut; string error;
        Login("", out dataOut, out error);
        RestartServer();
        // A failed login followed by a restart makes the gateway log in again with the empty
        // password. The server's error text then becomes the exception message.
        var ex = Assert.Throws<COMException>(() => gateway.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal("Usuario o clave vacios", ex.Message);
    }

    [Fact]
    public void LoginOnALostConnectionFailsWithTheErrorText()
    {
        Login();
        RestartServer();
        object dataOut; string error;
        // On a lost channel, ProgramLogin itself returns 1, sets dataOut to 0 and fills in an
        // error text instead of throwing.
        Assert.Equal(1, Login("clave", out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void DataRequestWithOtherDataFailsOnTheCastBeforeSending()
    {
        Login();
        // A string is neither an object[] nor DBNull, so the gateway's cast throws before anything
        // is sent, and the server prints nothing.
        var output = CaptureConsole(() => Assert.Throws<InvalidCastException>(() => gateway.AS_DataRequest("P", "x")));
        Assert.DoesNotContain("AS_DataRequest", output);
    }

    static string CaptureConsole(Action action)
    {
        var original = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        // The finally block puts the console back even when the action throws, for instance when
        // an assertion inside it fails.
        try { action(); } finally { Console.SetOut(original); }
        return writer.ToString();
    }
}
