/*
 * Declares the COM-visible contract, under a fixed GUID, that COM clients use to set the server
 * endpoint, log in and run remote operations. Inputs are typed as object so that COM variants can
 * be passed in.
 */
using System;
using System.Runtime.InteropServices;

namespace KBiRcumpBD
{
    [Guid("A6FCF091-03F3-426B-BFE1-DB0A041550A0")]
    [ComVisibleAttribute(true)]
    public interface IKBiRcump
    {
        void Set_Appserver(string host, string port);
        //metodo del usuario
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
