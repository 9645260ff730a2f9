/*
 * Declares the COM-visible set of calls that ServiceGateway implements. Each call passes plain
 * object, string, int or DateTime values, and ServiceGateway forwards each one, apart from
 * Set_Appserver, to the same-named operation on a remote service channel.
 */
using System;
using System.Runtime.InteropServices;

namespace DataGateway
{
    [ComVisible(true)]
    [Guid("16611EF8-71AE-48E8-B421-9968EA14A4DA")]
    public interface IServiceGateway
    {

        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua,
                                                  string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
   
}
