/*
 * Exposes a WCF session service to COM clients. Each interface method forwards its arguments to
 * the channel held in com and turns service errors into COMException. Set_Appserver must run first
 * to build the channel, and ProgramLogin should follow, since it records the login input that
 * InicializaServer later replays to open a new session at the same endpoint. On a
 * CommunicationException, several methods rebuild the channel, log in again and repeat the call
 * once; the others only report the failure. Some methods turn DBNull or single-value variants into
 * object arrays before the call.
 */
using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
using KNmPleduBD.ServiceReference;
using System.ServiceModel;

namespace KNmPleduBD
{
    /// <summary>
    /// AutoDual lets COM clients bind both early and late to the public methods, and the ProgId is
    /// the name used to create the object by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPleduBD.KNmPledu")]
    [Guid("8C5EF515-74C8-4F7F-8DF5-2D8D8C351B03")]
    [ComVisible(true)]
    public class KNmPledu : IKNmPledu, Midas.IAppServer, IDisposable


    {
        /// <summary>
        /// Text appended after the exception type name when a call fails on communication or
        /// timeout; it says the idle time was exceeded and asks the user to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmPledu()
        {

        }

        /// <summary>
        /// Service proxy shared by all calls; null until Set_Appserver runs, and replaced whenever
        /// a reconnect goes through InicializaServer.
        /// </summary>
        IAppServerService com;
        /// <summary>
        /// Login input saved by ProgramLogin and replayed on reconnect; the output slot only
        /// receives the result of that replay.
        /// </summary>
        object g_data_in, g_data_out;
        /// <summary>
        /// Error text from the last reconnect, plus the endpoint address and service name saved by
        /// Set_Appserver and reused on reconnect.
        /// </summary>
        string g_Txterror, g_direccion, g_servicio;

        /// <summary>
        /// Rebuilds the channel from the saved endpoint, then logs in again with the saved input.
        /// ProgramLogin also returns 1 for communication and timeout failures, and any result of 1
        /// becomes a COMException carrying the error text. The retry that follows this call
        /// therefore runs only after a successful login.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_direccion, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the endpoint data first so InicializaServer can rebuild the same connection, then
        /// creates the channel that all later calls use.
        /// </summary>
        public void Set_Appserver(string direccion, string servicio)
        {

            g_direccion = direccion;
            g_servicio = servicio;

            com = new ServiceWrapper<IAppServerService>(direccion, servicio).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted instead, and any
        /// other channel is closed normally. Nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {

            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }

        }



        #region Implementación de la Interface

        /// <summary>
        /// Forwards a delta to the provider. A null result is returned as DBNull.Value, so the COM
        /// caller receives a Null variant rather than an empty one. FaultException is caught before
        /// CommunicationException because it derives from it. Service faults are reported as they
        /// are, while a broken transport triggers a reconnect and one repeat of the call. A timeout
        /// reconnects for the next call but still fails this one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }

            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The repeated call runs outside any handler, so a second failure reaches the COM
                // caller exactly as it is raised.
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other error, such as an invalid cast inside the try, is reported as the
                // exception type name followed directly by its message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments before the call. A null command becomes an empty string,
        /// and Params is wrapped in an object array unless it already is one: Params = DBNull gives
        /// {""}, and Params = 7 gives {7}. Both communication and timeout failures reconnect and
        /// repeat the call once.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params == DBNull.Value)
            {
                Params = "";
            }
            object[] parametros;
            if (Params is object[] && !(Params is DBNull))
            {
                parametros = (object[])Params;
            }
            else
            {
                parametros = new object[] { Params };
            }
            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // Params is set to an empty string after the call, so whatever the service wrote
                // back into the array is not passed to the caller.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return result;

            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object array. The cast runs before the try block, so any other
        /// value fails with an InvalidCastException that is not turned into a COMException. DBNull
        /// is sent as {""}, and only a communication failure reconnects and retries.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parametros;
            if (!(Data is DBNull))
            {
                parametros = (object[])Data;
            }
            else
            {
                parametros = new object[] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, parametros);
            }

            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A communication failure reconnects and asks the service once more; a timeout is reported
        /// with the inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }



        }

        /// <summary>
        /// OwnerData is passed by reference to the service and back. A broken transport reconnects
        /// and repeats the call, and a timeout is reported without a reconnect.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Uses the same reconnect-and-retry handling as AS_GetParams, and passes RequestType
        /// through unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Unlike the other provider calls, a communication failure here is not retried. It is
        /// reported with the transport's own message, and the channel is left as it was.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }
        /// <summary>
        /// Logs in through the current channel. The input is stored in g_data_in before the call,
        /// so InicializaServer can replay the same login later. Transport failures and timeouts do
        /// not throw: they return 1 with the exception text and an output of 0, which is the result
        /// InicializaServer checks. Only service faults and other errors throw.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] salida;
            int result;
            try
            {
                g_data_in = p_data_in;
                result = com.ProgramLogin((object[])p_data_in, out salida, out p_txtError);
                p_data_out = salida;
                return result;
            }

            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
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
        /// DBNull input becomes {""}, and any other value must be an object array, because that
        /// cast runs before the try. No failure is retried: communication and timeout errors are
        /// both reported with the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] parametros;
            if (pDataIN is DBNull)
            {
                parametros = new object[] { "" };
            }
            else
            {
                parametros = (object[])pDataIN;
            }
            try
            {
                var result = com.Generic(parametros, out var salida);
                pDataOUT = salida;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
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
        /// Returns the DateTime the service sends. From here to AsignaEmpresa, failures are
        /// reported without a reconnect, with two spaces between the exception type and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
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
        /// Forwards the code string to the service, which returns nothing; no reconnect is tried.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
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
        /// pArrPrograma must be an object array. The cast is inside the try, so any other type is
        /// reported as a COMException named after InvalidCastException. pDataOUT is assigned only
        /// when the call succeeds.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

            try
            {
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out var salida);
                pDataOUT = salida;
            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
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
        /// The input is cast to an object array inside the try, so a wrong type shows up as a
        /// COMException. The service's integer result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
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
        /// Forwards the input array to the service; failures are reported without a reconnect.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }

            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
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
        /// Sends the input array and copies the service's output array to pDataOUT. A communication
        /// failure reconnects and repeats the call once. A timeout reconnects so the next call has
        /// a fresh session, but this call still fails with the inactivity text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                var result = com.EjecutarSQL((object[])pDataIN, out var salida, out pStError);
                pDataOUT = salida;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                var result = com.EjecutarSQL((object[])pDataIN, out var salida, out pStError);
                pDataOUT = salida;
                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }
        #endregion
    }
}
