// Does what a Delphi client does through COM: mono Example.exe host port user password
using System;
using System.Text;
using KBiRcumpBD;

class Program
{
    static void Main(string[] args)
    {
        KBiRcump server = new KBiRcump();
        server.Set_Appserver(args[0], args[1]);
        object login;
        string error;
        // A return of 1 means refused, with the reason in error; on success login is an object
        // array whose first element is the user name.
        if (server.ProgramLogin(new object[] { args[2], args[3] }, out login, out error) == 1)
        {
            Console.WriteLine("Login refused: " + error);
            return;
        }
        Console.WriteLine("Logged in as " + ((object[])login)[0]);

        int errors, records;
        // DBNull stands for no parameters; the client sends it to the server as one empty string.
        object owner = null, parameters = DBNull.Value;
        // With the KBiRcumpWCF stub, AS_GetRecords faults for a provider that has no stored
        // packet, so the updates go first.
        server.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("<DATAPACKET>Ana;Luis</DATAPACKET>"), -1, out errors, ref owner);
        Console.WriteLine("AS_ApplyUpdates errors: " + errors);
        object packet = server.AS_GetRecords("Empleados", -1, out records, 0, "", ref parameters, ref owner);
        Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString((byte[])packet));
        Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());

        object result;
        server.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM EMPLEADOS" }, out result, out error);
        Console.WriteLine("EjecutarSQL: " + string.Join(" | ", (object[])result));
        Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor().ToString("yyyy-MM-dd"));
        server.Dispose();
    }
}
