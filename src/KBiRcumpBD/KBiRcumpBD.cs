/*
 * Exposes a COM-visible server object that forwards each call to a WCF service channel. It turns
 * COM variant arguments into the object[] shapes the contract needs and turns WCF failures into
 * COMException. Set_Appserver must run first to create the channel and record host and port, and
 * ProgramLogin then records its login data. InicializaServer uses those stored values to rebuild
 * the channel and log in again. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL do this on
 * communication or timeout errors and then retry once. AS_DataRequest, AS_GetProviderNames,
 * AS_GetParams and AS_RowRequest do it on communication errors only. Dispose closes or aborts the
 * channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;

namespace KBiRcumpBD
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("4D406A3E-03D9-438D-BA10-56CDFC7F3763")]
    [ProgId("KBiRcumpBD.KBiRcump")]
    [ComVisible(true)]
    public class KBiRcump : IKBiRcump, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy used by every remote call. It stays null until Set_Appserver runs, so a
        /// remote call made earlier raises a NullReferenceException, which the catch-all handler
        /// turns into a COMException.
        /// </summary>
        private ServiceReference.IKBiRcumpWCF com;
        
        /// <summary>
        /// Rebuilds the channel from the stored host and port and replays the last login input. A
        /// ProgramLogin result of 1 is raised with the returned error text. A login that hits a
        /// communication or timeout error returns 0, so the caller's retry still goes ahead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Last login input, kept so InicializaServer can replay it. g_data_out and g_Txterror only
        /// receive the outputs of that replayed login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Endpoint saved by Set_Appserver so the channel can be recreated after a failure.
        /// </summary>
        private string g_host;
        private string g_port;

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            // Replaces com with a new channel obtained from ServiceWrapper for this host and port.
            com = new ServiceWrapper<ServiceReference.IKBiRcumpWCF>(host, port).Channel;
        }

        /// <summary>
        /// Fixed user-facing text asking the user to log in again after inactivity. Several
        /// handlers append it to the exception type name in place of the exception's own message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region IAppServer Members

        /// <summary>
        /// Aplica Updates
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // The FaultException handler must stay before CommunicationException. FaultException
            // derives from CommunicationException, so otherwise a service fault would be treated
            // as a lost connection and retried.
            try
            {
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, and both retry branches repeat this mapping.
                if (ret == null)
                    return DBNull.Value;
                return ret;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once. The retry sits outside any try, so a second failure
                // reaches the caller as its own exception type, not as a COMException.
                InicializaServer();
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return DBNull.Value;
                return ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return DBNull.Value;
                return ret;
            }
            catch (Exception ex)
            {
                // The type name is joined directly to the message. For example, a
                // NullReferenceException yields "System.NullReferenceException" followed by its
                // text with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene registros
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Normalises COM inputs before the call. A null CommandText becomes "", and a DBNull
            // Params becomes "", which the next step wraps as a one-element array holding "". An
            // object[] passes through unchanged, and any other single value is wrapped the same
            // way.
            if (CommandText == null)
                CommandText = "";
            //VerificAR si se debe enviar un objeto generico o si es null
            if (Params is DBNull)
                Params = "";
            object[] oParam;
            if (Params is object[])
                oParam = (object[])Params;
            else
            {
                oParam = new object[1];
                oParam[0] = Params;
            }

            try
            {
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParam, ref OwnerData);
                // The caller's Params is reset to "" after the call, so values the service returns
                // through the ref array are not handed back.
                Params = "";
                return ret;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParam, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParam, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // DBNull becomes a one-element array holding "". Any other Data is cast to object[],
            // and that cast runs before the try, so a non-array value throws InvalidCastException
            // unwrapped.
            object[] oData;
            if (!(Data is DBNull))
                oData = (object[])Data;
            else
            {
                oData = new object[1];
                oData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, oData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, oData);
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
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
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

        /// <summary>
        /// OwnerData goes to the service by ref, so any value the service assigns reaches the COM
        /// caller. Error handling matches AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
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

        /// <summary>
        /// Row and RequestType are passed to the service unchanged. As in AS_GetParams, only
        /// communication errors trigger a reconnect.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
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
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.Message);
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

        #endregion

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call so InicializaServer can replay this login later, even if
                // this attempt fails.
                g_data_in = p_data_in;
                object[] pStArrDataOUT;

                // p_data_in is cast to object[] inside the try, so any other type surfaces as a
                // COMException carrying the cast error's message.
                int ret_ = com.ProgramLogin((object[])p_data_in, out pStArrDataOUT, out p_txtError);

                p_data_out = pStArrDataOUT;
                return ret_;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                // Connection and timeout failures do not throw. The caller gets a return of 0, the
                // boxed integer 0 as output data and the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 0;
            }
            catch (TimeoutException tex)
            {
                p_data_out = 0;
                p_txtError = tex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pStdataIN;
            // DBNull is sent as a one-element array holding "". Other input is cast to object[]
            // outside the try, so a non-array throws InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            {
                pStdataIN = new object[1];
                pStdataIN[0] = "";
            }
            else
                pStdataIN = (object[])pDataIN;
            try
            {
                object[] pDataOUT_;

                int ret_ = com.Generic(pStdataIN, out pDataOUT_);
                pDataOUT = pDataOUT_;
                return ret_;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                // No reconnect here: communication and timeout errors both report the type name
                // directly followed by Message.
                throw new COMException(cex.GetType().FullName + Message);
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
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                // From here to AsignaEmpresa, handlers put two spaces between the type name and
                // the text, and no failure leads to a reconnect.
                throw new COMException(cex.GetType().FullName + "  " + Message);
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
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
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
                object[] pDataOUT_;

                // pArrPrograma is cast inside the try, so a wrong type becomes a COMException. The
                // returned array is handed back as a plain object.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT_);
                pDataOUT = pDataOUT_;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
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
                // Returns the service's integer result unchanged.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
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
                // pDataIN is sent as object[] and nothing is returned; error handling matches
                // GenerarRMT.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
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

        #region Ejecutar SQL

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] p_data_out;

                // Returns the service's integer result, output array and error text. A
                // communication or timeout error leads to a reconnect and a single retry.
                int r = com.EjecutarSQL((object[])pDataIN, out p_data_out, out pStError);
                pDataOUT = p_data_out;
                return r;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                // The retry repeats the cast and the call with the original input, and an
                // exception raised by it is not caught here.
                InicializaServer();
                object[] p_data_out;

                int r = com.EjecutarSQL((object[])pDataIN, out p_data_out, out pStError);
                pDataOUT = p_data_out;
                return r;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] p_data_out;

                int r = com.EjecutarSQL((object[])pDataIN, out p_data_out, out pStError);
                pDataOUT = p_data_out;
                return r;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Aborts a faulted channel, because Close on a faulted WCF channel throws, and closes it
        /// otherwise. If Set_Appserver never ran, com is null and nothing is done.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
    }
}
