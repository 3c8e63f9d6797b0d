using System;
using System.Runtime.InteropServices;

namespace KNmPadefBD
{
    /// <summary>
    /// The COM interface for the custom operations. The order of its members sets the vtable
    /// layout, so reordering them breaks existing clients.
    /// </summary>
    [GuidAttribute("267C3DFB-2CC5-4077-A840-149277F8382C")]
    [ComVisible(true)]
    public interface IKNmPadef
    {
        /// <summary>
        /// This must be called first. It creates the channel that every other member uses.
        /// </summary>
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
