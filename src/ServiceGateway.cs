/*
 * Connects COM callers to a WCF service. The service methods cast COM-style object arguments to
 * the object[] shapes the IAppServerContract channel expects, call the same-named operation on the
 * channel held in com, and rethrow failures as COMException. Set_Appserver must run first to
 * create the channel, and ProgramLogin stores the login input that InicializaServer replays after
 * a communication or timeout error. Some methods then retry their call once on the new channel,
 * while others only report the error. Dispose closes or aborts the channel.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using DataGateway.ServiceReference;
using System.ServiceModel;
using KactusDiscovery;

namespace DataGateway
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("A8084B86-0950-41D4-A3FB-D6A03FA30917")]
    [ProgId("KNmIcprzBD.KNmIcprz")]
    public class ServiceGateway : IServiceGateway, IAppServer, IDisposable
    {
        /// <summary>
        /// The WCF channel that every service call goes through. It is null until Set_Appserver
        /// runs, so calls made earlier fail with a NullReferenceException, which the handlers turn
        /// into a COMException.
        /// </summary>
        IAppServerContract com;
        /// <summary>
        /// Last login input given to ProgramLogin, kept so that InicializaServer can log in again
        /// on a new channel. g_data_out and g_Txterror only receive the results of that repeated
        /// login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Connection arguments from the last Set_Appserver call, reused by InicializaServer to
        /// build a replacement channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Fixed text used in place of the exception's own text in two cases. One is timeouts in
        /// methods that do not retry them. The other is communication errors in Generic,
        /// BuscarFechaServidor, ActualizarSalidas, BuscarPathProgramaArreglo, GenerarRMT and
        /// AsignaEmpresa.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// COM creation through the ProgId needs a public parameterless constructor, and no channel
        /// exists until Set_Appserver is called.
        /// </summary>
        public ServiceGateway()
        {
        }
        /// <summary>
        /// Rebuilds the channel from the stored connection arguments and repeats the last login on
        /// it. The retry that follows each call to this method runs inside a catch block, so an
        /// exception from here or from the repeated call is not handled by that method's later
        /// catch clauses.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // A return value of 1 is treated as a failed login and reported with the server's
            // error text. ProgramLogin also returns 1 when the login call itself hits a
            // communication or timeout error, so that case throws here with that error's text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The arguments are stored first so that InicializaServer can rebuild the same connection
        /// later. ServiceWrapper receives both values as they are.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // The previous channel is aborted before it is replaced, so that its connection and
            // session are released.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IAppServerContract>(valueA, valueB).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Sends a batch of changes. On a communication or timeout error it logs in again and sends
        /// the same Delta once more, and a second failure is not retried.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object Result;
            try
            {
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes to the
                // caller as a null variant rather than an empty one.
                if (Result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return Result;
                }
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so its handler must come
                // first. Otherwise a fault reported by the service would trigger a reconnect and
                // retry instead of being passed on.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Indica que el puerto esta cerrado
                InicializaServer();
                //Reintenta el insert o update despues de asignar la configuración
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return Result;
                }
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return Result;
                }
            }
            catch (Exception ex)
            {
                // Any other exception, such as an InvalidCastException or NullReferenceException,
                // is reported as its full type name followed directly by its message, with no
                // separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }
        /// <summary>
        /// The contract takes Params as object[], so a single value is wrapped in a one-element
        /// array. For example, Params = DBNull becomes "" and is sent as [""], while an object[] of
        /// two values is sent as it is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty command text instead of null.
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";


            object[] ParametrosX;
            if (Params is object[])
            {
                ParametrosX = (object[])Params;
            }
            else
            {
                ParametrosX = new object[1];
                ParametrosX[0] = Params;
            }

            try
            {
                // Params is set to "" after the call, so any values the service writes back into
                // ParametrosX are not returned to the caller. RecsOut and OwnerData are passed
                // back.
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParametrosX, ref OwnerData);
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Indica que el puerto esta cerrado
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParametrosX, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParametrosX, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }
        /// <summary>
        /// Data other than DBNull must be an object[] or null. The cast runs before the try block,
        /// so any other type raises an InvalidCastException directly to the caller. DBNull is sent
        /// as the one-element array [""].
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parametros;
            if (!(Data is DBNull))
            {
                parametros = (object[])Data;
            }
            else {
                parametros = new object[1];
                parametros[0] = "";
            }

            try
            {


                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Indica que el puerto esta cerrado
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (TimeoutException ex)
            {
                // A timeout here is not retried, unlike in AS_GetRecords. The caller sees the
                // exception's type name followed by Message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one retry after reconnecting on a
        /// communication error, and none on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Indica que el puerto esta cerrado
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Only a communication error leads to a reconnect and a single retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Indica que el puerto esta cerrado
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Forwards Row and RequestType unchanged, and retries once only after a communication
        /// error.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                //Indica que el puerto esta cerrado
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Runs a command with no reconnect or retry. A communication error is reported with its
        /// own message, and a timeout with the fixed Message text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {


            try
            {
                // Params and OwnerData are passed by reference directly to the channel, so the
                // values the service sets in them reach the caller.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }


        /// <summary>
        /// The input is stored before the cast so that InicializaServer can repeat the login. On a
        /// communication or timeout error this returns 1 with p_data_out set to 0 and the error
        /// text, instead of throwing.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out,
                                         out string p_txtError)
        {

            try
            {
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, and the last handler reports
                // it as a COMException carrying only its message.
                object[] aux = (object[])p_data_in;
                object[] aux_out;

                int ret = com.ProgramLogin(aux, out aux_out,
                                              out  p_txtError);
                p_data_out = aux_out;
                return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // p_data_out receives the boxed integer 0, not an array, so a caller that reads it
                // as an array must check for the return value 1 first.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }

        }


        /// <summary>
        /// DBNull input is sent as [""], and any other value must be an object[], since the cast
        /// runs before the try block. No error here triggers a reconnect: communication and timeout
        /// errors are both reported with the fixed Message text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] pSrv;
            if (pDataIN is DBNull)
            {
                pSrv = new object[1];
                pSrv[0] = "";
            }
            else
            {
                pSrv = (object[])pDataIN;
            }

            try
            {

                object[] aux_out;
                int respuesta = com.Generic(pSrv, out aux_out);
                pDataOUT = aux_out;
                return respuesta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Errors here are not retried. Their type name and message are joined with two spaces,
        /// whereas the AS_ methods join them with none.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Passes the program code to the service without reconnecting on failure.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }

        /// <summary>
        /// pArrPrograma must be an object[]. The cast is inside the try, so a wrong type becomes a
        /// COMException naming InvalidCastException. The array the service returns is handed back
        /// through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] parg = (Object[])pArrPrograma;
                object[] aux_out;
                com.BuscarPathProgramaArreglo(parg, pStParams, pStTipUsua,
                                                      pStCodUsua, out aux_out);
                pDataOUT = aux_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result as it is, with no retry on connection errors.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] parg = (Object[])pDataIN;
                return com.GenerarRMT(parg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pDataIN must be an object[], and the call is not retried after a connection error.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] parg = (Object[])pDataIN;
                com.AsignaEmpresa(parg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }



        /// <summary>
        /// Returns the service's result code together with the output array and error text. On a
        /// communication or timeout error it logs in again and sends the same input once more.
        /// pDataIN is cast again there because parg from the try block is out of scope in the
        /// catch.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] parg = (Object[])pDataIN;
                object[] aux_out;
                int ret = com.EjecutarSQL(parg, out aux_out, out pStError);
                pDataOUT = aux_out;
                return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] parg = (Object[])pDataIN;
                object[] aux_out;
                int ret = com.EjecutarSQL(parg, out aux_out, out pStError);
                pDataOUT = aux_out;
                return ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] parg = (Object[])pDataIN;
                object[] aux_out;
                int ret = com.EjecutarSQL(parg, out aux_out, out pStError);
                pDataOUT = aux_out;
                return ret;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }


        }
        /// <summary>
        /// Calling Close on a faulted channel throws, so a faulted channel is aborted instead. Any
        /// other channel is closed so that its session ends normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
    }

}
