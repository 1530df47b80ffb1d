/*
 * Declares the COM-visible interface, under a fixed GUID, that COM clients use to point the class
 * at a server, log in and make the service calls. Array data travels as plain object so COM
 * variants can pass through, and the class casts it to arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRprceBD
{
    [ComVisible(true)]
    [Guid("26A15702-DA83-4AD6-9BE5-A07BD7C0F954")]
    public interface IKNmRprce
    {
        void Set_Appserver(string hostAndPort, string serviceName);
        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int PNmDiasTrabajados(object pDataIn, out object pDataOut, out string pStError);
    }
}
