// Stand-in for the application server, a host program that can't be had here. It serves
// IAppServerContract over net.tcp so that ServiceGateway's calls run; its answers are worked out
// from what each call sends, and its records live in memory only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using DataGateway.ServiceReference;
using KactusDiscovery;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerContract
    {
        static readonly Dictionary<string, List<object>> records = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string user;
        object company;

        static string Show(object value)
        {
            if (value is object[])
                return "[" + string.Join(", ", ((object[])value).Select(Show)) + "]";
            return value is string ? "\"" + value + "\"" : value == null ? "null" : value.ToString();
        }

        void LoggedInCall(string call, params object[] args)
        {
            Console.WriteLine(call + "(" + string.Join(", ", args.Select(Show)) + ")");
            if (user == null)
                throw new FaultException("No se ha iniciado sesion");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Show(pDataIN[0]) + ")");
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string) || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacios";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            LoggedInCall("AS_ApplyUpdates", ProviderName, Delta);
            lock (records)
            {
                if (!records.ContainsKey(ProviderName))
                    records[ProviderName] = new List<object>();
                if (Delta is object[])
                    records[ProviderName].AddRange((object[])Delta);
                else
                    records[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            LoggedInCall("AS_GetRecords", ProviderName, Count, CommandText, Params);
            object[] found;
            lock (records)
            {
                List<object> list;
                found = records.TryGetValue(ProviderName, out list) ? list.ToArray() : new object[0];
            }
            if (Count >= 0)
                found = found.Take(Count).ToArray();
            RecsOut = found.Length;
            return found;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            LoggedInCall("AS_DataRequest", ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            LoggedInCall("AS_GetProviderNames");
            lock (records)
                return records.Where(r => r.Value.Count > 0).Select(r => (object)r.Key).ToArray();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            LoggedInCall("AS_GetParams", ProviderName);
            object kept;
            lock (parameters)
                return parameters.TryGetValue(ProviderName, out kept) ? kept : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            LoggedInCall("AS_RowRequest", ProviderName, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            LoggedInCall("AS_Execute", ProviderName, CommandText);
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("CommandText vacio");
            lock (parameters)
                parameters[ProviderName] = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedInCall("Generic", pDataIN.Length);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor()");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedInCall("ActualizarSalidas", pStCodProg);
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Codigo de programa vacio");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedInCall("BuscarPathProgramaArreglo", pArrPrograma.Length, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedInCall("GenerarRMT", pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedInCall("AsignaEmpresa", pDataIN[0]);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            LoggedInCall("EjecutarSQL", pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }
    }

    public static class Program
    {
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            var endpoint = host.AddServiceEndpoint(typeof(IAppServerContract), new NetTcpBinding(SecurityMode.None),
                                                   "net.tcp://localhost:" + port + "/");
            KnownTypesOperationBehavior.ApplyTo(endpoint.Contract);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            var host = Open(int.Parse(args[0]));
            Console.WriteLine("AppServer stand-in listening on net.tcp://localhost:" + args[0] + "/ (Enter stops it)");
            Console.ReadLine();
            host.Close();
        }
    }
}
