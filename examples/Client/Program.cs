// Does a COM client's part: creates the gateway by its ProgId, logs in, saves and reads back a
// record. Usage: Client.exe HOST PORT USER PASSWORD
using System;
using DataGateway;
using Microsoft.VisualBasic;
using Midas;

class Program
{
    static int Main(string[] args)
    {
        // CreateObject looks the ProgId up in the COM registry, so this fails unless the gateway
        // is registered. The one object is then used through both of its interfaces.
        var gateway = (IServiceGateway)Interaction.CreateObject("KNmIcprzBD.KNmIcprz");
        var provider = (IAppServer)gateway;
        // Host and port come from args[0] and args[1] and are set before the first server call.
        // Missing arguments throw IndexOutOfRangeException.
        gateway.Set_Appserver(args[0], args[1]);

        object dataOut;
        string error;
        int login = gateway.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + login + " " + error);
        // A nonzero login code becomes the process exit code, and nothing is saved.
        if (login != 0)
            return login;

        int errorCount, recsOut;
        object ownerData = null, parameters = DBNull.Value;
        provider.AS_ApplyUpdates("Empleados", "Registro de " + args[2], 0, out errorCount, ref ownerData);
        // The answer is cast to object[], so any other kind of answer throws InvalidCastException
        // here.
        var records = (object[])provider.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
        Console.WriteLine("Records (" + recsOut + "): " + string.Join(", ", records));
        Console.WriteLine("Providers: " + string.Join(", ", (object[])provider.AS_GetProviderNames()));
        Console.WriteLine("Server date: " + gateway.BuscarFechaServidor());
        ((IDisposable)gateway).Dispose();
        return 0;
    }
}
