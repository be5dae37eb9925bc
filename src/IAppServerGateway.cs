/*
 * COM-visible contract for the session and custom operations that AppServerGateway exposes beside
 * its AS_ provider calls; Set_Appserver must be called before any other member so a channel
 * exists.
 */
using System;
using System.Runtime.InteropServices;

namespace KactusGateway
{
    [ComVisible(true), Guid("6B13B897-E8F3-45FD-AEFD-9141B13CEE8C")]
    public interface IAppServerGateway
    {
        void Set_Appserver(string host, string port);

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
