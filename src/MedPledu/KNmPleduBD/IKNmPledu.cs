/*
 * Declares the COM-visible contract, pinned by its GUID, for the calls outside the provider
 * interface: setting the endpoint, logging in and the service-specific requests. Arrays cross COM
 * as object variants, and the implementation casts them back to object arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPleduBD
{
    [Guid("F7F688BC-99E7-44A1-B704-29650C48232A")]
    [ComVisible(true)]
    public interface IKNmPledu
    {
        void Set_Appserver(string direccion, string servicio);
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
