/*
 * Declares the COM-visible interface, under a fixed GUID, through which COM clients reach the
 * server operations. Set_Appserver has to be called first, since the implementing class builds its
 * service channel there, and array arguments travel as plain object values.
 */
namespace KSoEllerixBD 
{
    using System;

    using System.Runtime.InteropServices;


    [ComVisible(true)]
    [Guid("01955B70-9679-4A63-ADE5-577D8FE087B2")]
    public interface IKSoEllerix 
    {
        void Set_Appserver(string valueA, string valueB);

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
