using System;
using System.Runtime.InteropServices;
using KNmPadefBD.ServiceReference;
using KactusDiscovery;

namespace KNmPadefBD
{
    /// <summary>
    /// COM-visible wrapper that forwards each call to a session-based WCF channel. Callers must
    /// call Set_Appserver and then ProgramLogin before any other member, because the channel is
    /// only created in Set_Appserver and the login data used for reconnection is only stored by
    /// ProgramLogin.
    /// </summary>
    [Guid("B6CB6B01-3E1F-4310-8C55-46BBA9405978")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPadefBD.KNmPadef")]
    public class KNmPadef : IKNmPadef, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// This is null until Set_Appserver runs. Any call made before that fails with a
        /// NullReferenceException, which the general catch turns into a COMException.
        /// </summary>
        private IKNmPadefWCF com;
        /// <summary>
        /// This holds the last login input. InicializaServer replays it to log in again after the
        /// channel is recreated.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_host;
        private string g_port;

        #region "GenericCOMInterface"

        /// <summary>
        /// Connection or timeout failures rebuild the channel and log in again. Only a connection
        /// failure retries once; a failure during the retry is not caught here and reaches the COM
        /// caller unwrapped. A timeout is not retried, as the server may already have applied the
        /// delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object retObj = null;

            try
            {
                retObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value so the COM caller receives a variant
                // it can test, not an empty reference.
                if (retObj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retObj;
                }
            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry passes the same out and ref arguments again. OwnerData may already
                // have been changed by the failed attempt.
                InicializaServer();

                retObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (retObj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retObj;
                }
            }
            catch (TimeoutException ex)
            {
                InicializaServer();

                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Params is normalised to an object[] because the WCF contract takes ref object[]. A
        /// single value such as 5 becomes { 5 }, and DBNull becomes { "" }.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) 
                CommandText = "";
            
            if (Params is DBNull) 
                Params = "";
            
            object[] objPasa;

            // The DBNull test here is always true, because DBNull was already replaced with a
            // string above.
            if (Params is object[] && !(Params is DBNull))
                objPasa = (object[])Params;
            else
            {
                objPasa = new object[1];
                objPasa[0] = Params;
            }

            object retObj;

            try
            {
                retObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objPasa, ref OwnerData);

                // Params is cleared to an empty string after every successful call, so values the
                // server writes back through the ref array never reach the caller.
                Params = "";

                return retObj;
            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                retObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objPasa, ref OwnerData);

                Params = "";

                return retObj;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                retObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objPasa, ref OwnerData);

                Params = "";

                return retObj;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Any Data other than DBNull must already be an object[]. Any other type fails the cast
        /// before the try block, so that failure is not wrapped as a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objPasa;

            if (!(Data is DBNull))
                objPasa = (object[])Data;
            else
            {
                objPasa = new object[1];
                objPasa[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, objPasa);
                
            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, objPasa);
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

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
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

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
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

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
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

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException cEx)
            {
                throw new COMException(cEx.Message);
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

        #endregion "GenericCOMInterface"

        #region "MetodosPropetarios"
        /// <summary>
        /// Returns the server's code. InicializaServer treats 1 as a failed login. The input is
        /// saved before the call so that a later reconnect can replay it, even if this attempt
        /// fails.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // This must stay before the cast. InicializaServer calls back into this method
                // with the saved value.
                g_data_in = p_data_in;

                object[] dataIn = (object[])p_data_in;
                object[] dataOuT;

                int retorno = com.ProgramLogin(dataIn, out dataOuT, out p_txtError);

                p_data_out = dataOuT;

                return retorno;

            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);

            }
            catch (System.ServiceModel.CommunicationException cEx)
            {
                p_data_out = 0;
                p_txtError = cEx.Message;

                return 0;
            }
            catch (TimeoutException tEx)
            {
                p_data_out = 0;
                p_txtError = tEx.Message;

                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message); 
            }
        }

        /// <summary>
        /// DBNull input becomes { "" }. Any other non-array input throws InvalidCastException
        /// outside the try block.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;

            if (pDataIN is DBNull)
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            else
            {
                dataIn = (object[])pDataIN;
            }
            
            try
            {
                object[] dataOuT;
                int retorno = com.Generic(dataIn, out dataOuT);
                pDataOUT = dataOuT;

                return retorno;

            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();

            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;

                object[] dataOuT;

                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOuT);

                pDataOUT = dataOuT;

            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] dataIn = (object[])pDataIN;
                return com.GenerarRMT(dataIn);

            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] dataIn = (object[])pDataIN;
                com.AsignaEmpresa(dataIn);

            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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
        /// Like AS_ApplyUpdates, this reconnects after a connection or timeout failure and reruns
        /// the SQL once only after a connection failure. pDataIN is cast again in the handler
        /// because the first cast is scoped to the try block.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataIn = (object[])pDataIN;
                object[] dataOuT;

                int retorno = com.EjecutarSQL(dataIn, out dataOuT, out pStError);
                pDataOUT = dataOuT;

                return retorno;

            }
            catch (System.ServiceModel.FaultException rEx)
            {
                throw new COMException(rEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                object[] dataIn = (object[])pDataIN;
                object[] dataOuT;

                int retorno = com.EjecutarSQL(dataIn, out dataOuT, out pStError);
                pDataOUT = dataOuT;

                return retorno;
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

        #endregion "MetodosPropetarios"

        /// <summary>
        /// This is the fixed message, meaning "idle time exceeded, please log in again", that is
        /// used in place of the exception text for many timeout and connection failures.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmPadef()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the last address values and replays the saved login. If no
        /// ProgramLogin was made before, g_data_in is null and the replayed login passes null to
        /// the server. A result of 1 aborts with the server's error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            // ProgramLogin catches its own connection failures and returns 0, and 0 is not treated
            // as a failure here. So a reconnect that cannot reach the server continues to the
            // retried call.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores both values for later reconnects and replaces the channel. The previous channel
        /// is aborted here, as it may be faulted or its server gone.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();

            // ServiceWrapper builds the net.tcp address from host and port.
            com = new ServiceWrapper<IKNmPadefWCF>(host, port).Channel;
        }

        public void Dispose()
        {
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;

                // A faulted WCF channel must be aborted. Calling Close on it throws
                // CommunicationObjectFaultedException.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }

                channel.Close();
            }
        }
    }
}
