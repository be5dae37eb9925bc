/*
 * Exposes a WCF session service to COM clients as an application-server object. Each public method
 * passes its arguments to the channel held in com, turning COM variants such as DBNull or boxed
 * object arrays into the typed arrays the contract expects, and turning WCF failures into
 * COMException. Set_Appserver must run first: it opens the channel and remembers host and port,
 * while ProgramLogin remembers the login input. InicializaServer uses those saved values to
 * rebuild the channel and log in again, and several methods do this after a CommunicationException
 * before retrying the call once. Dispose closes the channel, or aborts it when it is faulted.
 */
namespace KactusGateway
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KactusGateway.ServiceReference;
    using KactusDiscovery;

    /// <summary>
    /// AutoDual makes the class's public methods callable through a generated dual interface, and
    /// COM clients create the object by its ProgId or Guid.
    /// </summary>
    [ComVisible(true), Guid("7617A146-981A-4D00-B316-F42C7EE68912"), ProgId("KNmRAnFTBD.KNmRAnFT"), ClassInterface(ClassInterfaceType.AutoDual)]
    public class AppServerGateway : IAppServerGateway, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel to the service, null until Set_Appserver runs; any call before that fails
        /// with a NullReferenceException, which the catch-all clauses turn into a COMException.
        /// </summary>
        private IKNmRAnFTWCF com = null;
        /// <summary>
        /// Last input passed to ProgramLogin, which InicializaServer replays after a reconnect.
        /// </summary>
        private object g_data_in = null;
        private object g_data_out = null;
        /// <summary>
        /// Error text from the replayed login; it becomes the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror = null;
        /// <summary>
        /// Endpoint passed to Set_Appserver, which InicializaServer reuses to build a new channel.
        /// </summary>
        private string g_host = null;
        private string g_port = null;
        /// <summary>
        /// Fixed user-facing text appended to the exception type name in timeout errors and in
        /// several communication-failure errors.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Sends a delta to the service. After a CommunicationException it rebuilds the session and
        /// retries once; after a timeout it rebuilds the session but still reports the failure.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object o;

            try
            {
                o = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, which COM interop passes to the
                // caller as a Null variant rather than as an empty reference.
                if (o == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return o;
                }
            }
            catch (System.ServiceModel.FaultException fex)
            {
                // FaultException derives from CommunicationException, so it must be caught first:
                // a fault reported by the service keeps only its message and does not trigger a
                // reconnect.
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, logs in again and repeats the call; an exception thrown by this
                // retry is not handled by the sibling catch clauses and reaches the caller
                // unwrapped.
                InicializaServer();

                var o1 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (o1 == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return o1;
                }
            }
            catch (TimeoutException te)
            {
                InicializaServer();

                // The session is rebuilt for the next call, but this call is still reported as
                // failed, with the timeout type name followed by Message.
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Fetches records from a provider. Unlike the other calls, it also retries once after a
        /// timeout, as well as after a communication failure, each time after InicializaServer.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                // A null command is sent as an empty string.
                CommandText = "";
            }

            if (Params is System.DBNull)
            {
                // A DBNull Params becomes an empty string, which the next step wraps, so the
                // service receives a one-element array: DBNull -> "" -> [""].
                Params = "";
            }

            object[] arrParams;

            // An array is sent as is; any other single value is wrapped in a one-element array to
            // fit the contract's object[] parameter.
            if (Params is object[] && !(Params is System.DBNull))
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }

            object o;
            try
            {
                o = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // After a successful call the caller's Params is set to an empty string; the array
                // the service returns through arrParams is not copied back.
                Params = "";

                return o;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var o1 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";

                return o1;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                var o2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";

                return o2;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// DBNull data becomes a one-element array holding an empty string. Any other value is cast
        /// to object[] before the try block, so a non-array value raises an InvalidCastException
        /// that is not wrapped in a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;

            if (!(Data is System.DBNull))
            {
                arrData = (object[])Data;
            }
            else
            {
                arrData = new object[1];
                arrData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arrData);

            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once, whereas a timeout is reported below without
                // reconnecting.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (TimeoutException te)
            {

                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Uses the same error mapping as AS_DataRequest: one retry after reconnecting on a
        /// communication failure, and a timeout reported with Message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fex)
            {

                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {

                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference, so changes made by the service reach the COM
                // caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {

                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row and RequestType pass through unchanged; errors are handled as in
                // AS_GetParams.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {

                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {

                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Runs a provider command without any reconnect: every failure, communication errors
        /// included, is reported as a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {

                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException ce)
            {

                throw new System.Runtime.InteropServices.COMException(ce.Message);
            }
            catch (TimeoutException te)
            {

                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Logs in on the current channel and returns the service's result code; InicializaServer
        /// also calls it to log in again after a reconnect.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                // Save for server re initialization.
                g_data_in = p_data_in;
                // p_data_in must be an object array, though g_data_in is saved before this cast;
                // any other value fails here and the catch-all turns the error into a COMException
                // holding only the message.
                object[] arrParams = (object[])p_data_in;

                object[] d_out_params;

                int result = com.ProgramLogin(arrParams, out d_out_params, out p_txtError);

                p_data_out = d_out_params;

                return result;
            }

            catch (System.ServiceModel.FaultException fex)
            {

                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException ce)
            {

                // A communication failure or a timeout is reported through the out values rather
                // than an exception: result 0, p_data_out set to a boxed 0, and the error text in
                // p_txtError. InicializaServer throws only on result 1, so a replayed login that
                // fails this way does not throw there.
                p_data_out = 0;
                p_txtError = ce.Message;

                return 0;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;

                return 0;
            }
            catch (Exception e)
            {
                // Unlike most methods, this drops the exception type name and keeps only the
                // message.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }

        }

        /// <summary>
        /// Takes and returns object arrays, and sends DBNull input as [""]. Communication failures
        /// and timeouts are reported with Message and never cause a reconnect.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrData;

            if (pDataIN is System.DBNull)
            {
                arrData = new object[1];
                arrData[0] = "";
            }
            else
            {
                // This cast runs outside the try block, so a non-array input raises an
                // InvalidCastException that is not wrapped.
                arrData = (object[])pDataIN;
            }

            try
            {

                object[] d_out_params;

                int result = com.Generic(arrData, out d_out_params);

                pDataOUT = d_out_params;

                return result;

            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// This method and the ones after it never reconnect; their errors join the exception type
        /// name and the text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {

            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException ce)
            {

                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {

                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {

            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException ce)
            {

                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {

                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

            try
            {
                // pArrPrograma must be an object array; the result array comes back boxed in
                // pDataOUT.
                var arrPrograma = (object[])pArrPrograma;

                object[] arrDataOUT;

                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrDataOUT);

                pDataOUT = arrDataOUT;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException ce)
            {

                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {

                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The input must be an object array; the service's integer result is returned
                // unchanged.
                var arrData = (object[])pDataIN;

                return com.GenerarRMT(arrData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException ce)
            {

                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {

                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void AsignaEmpresa(object pDataIN)
        {

            try
            {
                object[] arrData = (object[])pDataIN;

                com.AsignaEmpresa(arrData);
            }
            catch (System.ServiceModel.FaultException fex)
            {

                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException ce)
            {

                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {

                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        /// <summary>
        /// Returns the service's integer result along with an output array and error text. A
        /// communication failure triggers a reconnect and one retry; a timeout triggers a reconnect
        /// followed by a COMException.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] arrData;
            int intRetDLL;
            object[] arrDataOUT;

            try
            {
                arrData = (object[])pDataIN;

                intRetDLL = com.EjecutarSQL(arrData, out arrDataOUT, out pStError);

                pDataOUT = arrDataOUT;

                return intRetDLL;
            }
            catch (System.ServiceModel.FaultException fex)
            {

                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                // Re Init server
                InicializaServer();

                // The input is cast again because arrData, assigned inside the try block, is not
                // definitely assigned in the catch block.
                arrData = (object[])pDataIN;

                intRetDLL = com.EjecutarSQL(arrData, out arrDataOUT, out pStError);

                pDataOUT = arrDataOUT;

                return intRetDLL;
            }
            catch (TimeoutException te)
            {
                // Re Init server
                InicializaServer();

                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// COM creation needs a public parameterless constructor; the channel is opened later by
        /// Set_Appserver.
        /// </summary>
        public AppServerGateway()
        {

        }

        /// <summary>
        /// Rebuilds the channel from the saved host and port, then replays the saved login. A
        /// result of 1 from that login throws a COMException with its error text. Any other result
        /// continues so the caller can retry, including the 0 that ProgramLogin returns on a
        /// communication failure.
        /// </summary>
        private void InicializaServer()
        {
        // Re Init server
        Set_Appserver(g_host, g_port);

        // Re Login
        
        if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
        {
           throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }
        }

        /// <summary>
        /// Stores the endpoint first so later reconnects reuse it, then takes the channel from a
        /// ServiceWrapper built for that host and port.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // Save for server re initialization.
            g_host = host;
            g_port = port;
            ServiceWrapper<IKNmRAnFTWCF> servicio = new ServiceWrapper<IKNmRAnFTWCF>(host, port);
            com = servicio.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            // A faulted channel is aborted because Close on a faulted WCF channel throws;
            // otherwise Close ends the session normally. Both casts rely on WCF channel proxies
            // implementing IClientChannel.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((ICommunicationObject)com).Close();
                }
            }
        }
    }
}
