/*
 * Runs the KBiRcump client against the in-process KBiRcumpWCF stub over net.tcp on a free loopback
 * port. xUnit builds a new instance for each test, so each test gets its own host and a client
 * already logged in as ana, and Dispose tears both down. The tests check how the client converts
 * arguments and answers between its object parameters and the service's arrays, that service
 * faults reach the caller as COMException, and which calls log in again after the host restarts.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KBiRcumpBD;
using Xunit;

public class KBiRcumpTests : IDisposable
{
    private static readonly byte[] Packet = Encoding.UTF8.GetBytes("<DATAPACKET>Ana;Luis</DATAPACKET>");
    private readonly KBiRcump server = new KBiRcump();
    private readonly int port;
    private ServiceHost host;

    public KBiRcumpTests()
    {
        // Port 0 lets the OS pick a free loopback port, which is read and then released so the
        // stub host can open on it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = KBiRcumpWCF.KBiRcumpWCF.Open(port);
        server.Set_Appserver("localhost", port.ToString());
        object user;
        string error;
        // The session user ana is what the Generic, EjecutarSQL and reconnect tests expect back.
        server.ProgramLogin(new object[] { "ana", "clave" }, out user, out error);
    }

    public void Dispose()
    {
        server.Dispose();
        host.Abort();
    }

    private object ApplyUpdates(string provider)
    {
        int errors;
        object owner = null;
        object result = server.AS_ApplyUpdates(provider, Packet, -1, out errors, ref owner);
        Assert.Equal(0, errors);
        return result;
    }

    private object GetRecords(string provider, ref object parameters, out int records, out object owner)
    {
        owner = null;
        return server.AS_GetRecords(provider, -1, out records, 0, null, ref parameters, ref owner);
    }

    private object[] EjecutarSQL(string sql)
    {
        object result;
        string error;
        Assert.Equal(0, server.EjecutarSQL(new object[] { sql }, out result, out error));
        return (object[])result;
    }

    private void Restart()
    {
        // The new host starts sessions without user, company or program, while the packets in the
        // stub's static dictionary survive.
        host.Abort();
        host = KBiRcumpWCF.KBiRcumpWCF.Open(port);
    }

    [Fact]
    public void ProgramLogin_AcceptsAUserAndRefusesAnEmptyOne()
    {
        object data;
        string error;
        Assert.Equal(0, server.ProgramLogin(new object[] { "luis", "clave" }, out data, out error));
        Assert.Equal(new object[] { "luis" }, data);
        Assert.Equal(1, server.ProgramLogin(new object[] { "", "clave" }, out data, out error));
        Assert.Equal("Usuario no valido", error);
    }

    [Fact]
    public void AS_GetRecords_ReturnsTheKeptPacketAndSendsParamsAsAnArray()
    {
        ApplyUpdates("Empleados");
        int records;
        object owner, parameters = DBNull.Value;
        // DBNull goes out as one empty string: the stub counts one parameter, joins it into an
        // empty OwnerData, and the ref value comes back as the empty string.
        Assert.Equal(Packet, GetRecords("Empleados", ref parameters, out records, out owner));
        Assert.Equal(1, records);
        Assert.Equal("", owner);
        Assert.Equal("", parameters);
        parameters = 7;
        // A scalar goes out as a one-element array.
        GetRecords("Empleados", ref parameters, out records, out owner);
        Assert.Equal("7", owner);
        parameters = new object[] { "a", 7 };
        GetRecords("Empleados", ref parameters, out records, out owner);
        Assert.Equal(2, records);
        Assert.Equal("a,7", owner);
    }

    [Fact]
    public void AS_ApplyUpdates_TurnsANullAnswerIntoDBNull()
    {
        Assert.Equal(DBNull.Value, ApplyUpdates("Cargos"));
    }

    [Fact]
    public void AS_DataRequest_SendsDBNullAsOneEmptyString()
    {
        Assert.Equal("Cargos['']", server.AS_DataRequest("Cargos", DBNull.Value));
        Assert.Equal("Cargos['a','1']", server.AS_DataRequest("Cargos", new object[] { "a", 1 }));
    }

    [Fact]
    public void AS_GetProviderNames_ListsTheKeptProviders()
    {
        ApplyUpdates("Sucursales");
        // Contains rather than Equal, because the stub's static dictionary also holds providers
        // stored by other tests.
        Assert.Contains("Sucursales", ((string)server.AS_GetProviderNames()).Split(','));
    }

    [Fact]
    public void AS_GetParams_AnswersForTheProvider()
    {
        ApplyUpdates("Cargos");
        object owner = null;
        // The stub answers the stored packet's byte length, so this shows the bytes were kept
        // unchanged.
        Assert.Equal(Packet.Length, server.AS_GetParams("Cargos", ref owner));
    }

    [Fact]
    public void AS_RowRequest_AnswersForTheRow()
    {
        object owner = null;
        Assert.Equal("Cargos/3", server.AS_RowRequest("Cargos", 3, 2, ref owner));
        Assert.Equal(2, owner);
    }

    [Fact]
    public void AS_Execute_ReturnsParamsAndOwnerDataByRef()
    {
        object parameters = 5, owner = null;
        server.AS_Execute("Cargos", "BORRAR", ref parameters, ref owner);
        Assert.Equal("BORRAR 5", parameters);
        Assert.Equal("Cargos", owner);
    }

    [Fact]
    public void Generic_SendsDBNullAsOneEmptyString()
    {
        object result;
        Assert.Equal(1, server.Generic(DBNull.Value, out result));
        // Generic returns user, company and program followed by the input; company and program are
        // null because this session never set them.
        Assert.Equal(new object[] { "ana", null, null, "" }, result);
    }

    [Fact]
    public void BuscarFechaServidor_ReturnsTheServersDate()
    {
        Assert.Equal(DateTime.Today, server.BuscarFechaServidor().Date);
    }

    [Fact]
    public void ActualizarSalidas_UpdatesTheSessionsProgram()
    {
        server.ActualizarSalidas("NOM001");
        object result;
        server.Generic(new object[0], out result);
        Assert.Equal("NOM001", ((object[])result)[2]);
    }

    [Fact]
    public void BuscarPathProgramaArreglo_ReturnsAPathForEachProgram()
    {
        object result;
        server.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "-x", "A", "ana", out result);
        Assert.Equal(new object[] { "A/ana/NOM001.exe -x", "A/ana/NOM002.exe -x" }, result);
    }

    [Fact]
    public void GenerarRMT_AnswersForTheData()
    {
        Assert.Equal(2, server.GenerarRMT(new object[] { "2026", "12" }));
    }

    [Fact]
    public void AsignaEmpresa_SetsTheSessionsCompany()
    {
        server.AsignaEmpresa(new object[] { "EMP01" });
        // The company sits at index 1 of the stub's EjecutarSQL answer.
        Assert.Equal("EMP01", EjecutarSQL("SELECT 1")[1]);
    }

    [Fact]
    public void EjecutarSQL_ReturnsTheServersAnswer()
    {
        Assert.Equal(new object[] { "ana", null, "SELECT 1" }, EjecutarSQL("SELECT 1"));
    }

    [Fact]
    public void ALostSession_IsLoggedInAgainByTheCallsThatReconnect()
    {
        ApplyUpdates("Nomina");
        Restart();
        // A fresh session has no user, so ana here shows EjecutarSQL logged in again first;
        // AS_GetRecords below must likewise reconnect and still find the packet.
        Assert.Equal("ana", EjecutarSQL("SELECT 1")[0]);
        Restart();
        int records;
        object owner, parameters = DBNull.Value;
        Assert.Equal(Packet, GetRecords("Nomina", ref parameters, out records, out owner));
        Restart();
        object result;
        // Generic is expected not to reconnect, and to report the lost session as an inactivity
        // timeout.
        var ex = Assert.Throws<COMException>(() => server.Generic(new object[0], out result));
        Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
    }

    [Fact]
    public void AServerFault_ReachesTheCallerAsCOMException()
    {
        // The stub faults on empty SQL, so the helper's Assert is never reached; the fault text
        // becomes the exception message.
        var ex = Assert.Throws<COMException>(() => EjecutarSQL(""));
        Assert.Equal("Texto SQL vacio", ex.Message);
    }

    [Fact]
    public void Dispose_ClosesTheChannel()
    {
        server.Dispose();
        Assert.Throws<COMException>(() => server.BuscarFechaServidor());
    }
}
