/*
 * A COM-registered class that forwards each call from a COM client to a remote WCF service over
 * one session channel held in com, converting the client's loosely typed object arguments to the
 * arrays the contract expects. Set_Appserver has to run first to build the channel, and
 * ProgramLogin then logs in; both record their inputs in fields so InicializaServer can rebuild
 * the channel and repeat the login after a failure. Errors caught here are rethrown as
 * COMException, except that ProgramLogin returns transport failures as a result code. Some read
 * calls retry once after reconnecting, AS_ApplyUpdates and EjecutarSQL reconnect without
 * resending, and the remaining calls only report the failure.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KNmRprceBD
{
    [Guid("5CEF66D5-A148-4BEE-B329-328D4C1B96F1")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmRprceBD.KNmRprce")]

    [ComVisible(true)]
    public class KNmRprce : IKNmRprce, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced as a whole by Set_Appserver and by each reconnect. The channel it replaces is
        /// aborted first.
        /// </summary>
        ServiceReference.IAppServerService com;
        /// <summary>
        /// Login input from the last ProgramLogin call, replayed by InicializaServer; it stays null
        /// until ProgramLogin has run.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login; nothing else here reads it.
        /// </summary>
        object g_data_out;
        /// <summary>
        /// Error text of the replayed login, used as the COMException message when that login
        /// fails.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// Endpoint arguments saved by Set_Appserver so InicializaServer can rebuild the channel
        /// with the same values.
        /// </summary>
        string g_hostAndPort;
        string g_serviceName;
        /// <summary>
        /// Text appended after the exception type name in most COMExceptions raised for
        /// communication and timeout failures.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// COM activation needs this public parameterless constructor. It opens no channel, so
        /// until Set_Appserver runs com is null and any service call fails with a
        /// NullReferenceException, which the general catch turns into a COMException.
        /// </summary>
        public KNmRprce()
        {

        }


        /// <summary>
        /// Rebuilds the channel from the saved endpoint and replays the saved login. It is called
        /// only from catch blocks, so a COMException it throws replaces the transport error being
        /// handled.
        /// </summary>
        private void InicializaServer()
        {
            // Set_Appserver aborts the broken channel before replacing it and stores the same
            // endpoint values again.
            Set_Appserver(g_hostAndPort, g_serviceName);
            // ProgramLogin returns 0 for communication and timeout failures and 1 for a refused
            // login. Both are treated as a failed login. Other codes pass silently.
            int result = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (result == 0 || result == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        #region IKNmRprce Members
        /// <summary>
        /// Every call builds a new channel and therefore a new session under the contract's
        /// required session mode, which is why InicializaServer logs in again after calling this.
        /// Abort is used on the old channel because it works in any channel state, Faulted
        /// included.
        /// </summary>
        public void Set_Appserver(string hostAndPort, string serviceName)
        {
            g_hostAndPort = hostAndPort;
            g_serviceName = serviceName;
            if (com != null)
                ((IClientChannel)com).Abort();
            // The casts to IClientChannel here and in Dispose require the channel object to
            // implement that interface, as WCF client channels do.
            com = new ServiceWrapper<ServiceReference.IAppServerService>(hostAndPort, serviceName).Channel;
            ((IClientChannel)com).Faulted += OnChannelFaulted;
        }
        #endregion

        /// <summary>
        /// Takes no action: a faulted channel is only dealt with when a later call throws and its
        /// catch block reconnects or reports.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel has to be aborted, because Close on it throws. A channel that
                // is open or still opening is closed gracefully, and aborted if that close fails.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                {
                    // Close can fail with either of the two exceptions caught below; aborting then
                    // releases the channel without a further wait.
                    try
                    {
                        ((IClientChannel)com).Close();
                    }
                    catch (CommunicationException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                    catch (TimeoutException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                }
            }
        }
        #endregion

        #region IAppServer members
        /// <summary>
        /// Sends a client change set to the server. A null result becomes DBNull.Value, which COM
        /// receives as a null variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var toReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out   ErrorCount, ref OwnerData);
                if (toReturn == null)
                    return DBNull.Value;
                else
                    return toReturn;

            }
            catch (FaultException fexc)
            {
                // FaultException derives from CommunicationException, so it has to be caught
                // first: a server-side fault is reported with its message alone and never triggers
                // a reconnect. The same order holds in every method below.
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException excps)
            {
                // The server may already have applied the delta, so it is not sent again. The
                // channel is rebuilt and logged in for the caller's next call.
                InicializaServer();
                throw new COMException(excps.GetType().FullName + Message);
            }
            catch (TimeoutException timeout)
            {
                // A timeout is handled like a transport failure, since the delta may also have
                // been applied before the reply was lost.
                InicializaServer();
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                // Any other error, such as a null channel, keeps its type name at the front of the
                // message.
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Reads records. Params is normalised to an object array: DBNull becomes [""], an object
        /// array passes as it is, and any other value is wrapped, so 5 becomes [5].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                // The service receives an empty command rather than null.
                CommandText = "";
            }
            if (Params is System.DBNull)
            {
                // DBNull is replaced here so the next test wraps it as a one-element array holding
                // an empty string.
                Params = "";
            }
            object[] m_Params;
            if ((Params is object[]) && !(Params is System.DBNull))
            {
                m_Params = (object[])Params;
            }
            else
            {
                m_Params = new object[1];
                m_Params[0] = Params;
            }
            try
            {
                var toReturn = com.AS_GetRecords(ProviderName, Count, out   RecsOut, Options, CommandText, ref   m_Params, ref OwnerData);
                // The caller's Params is overwritten with an empty string, so any parameters the
                // server returned in m_Params are not passed back.
                Params = "";
                return toReturn;
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException)
            {
                // A read changes no server data, so after reconnecting the request is sent once
                // more. This second call is outside the try, so an exception from it reaches the
                // caller as it is, not as COMException.
                InicializaServer();
                var toReturn = com.AS_GetRecords(ProviderName, Count, out   RecsOut, Options, CommandText, ref   m_Params, ref OwnerData);
                Params = "";
                return toReturn;
            }
            catch (TimeoutException)
            {
                // Unlike the other reads below, a timeout here also reconnects and retries.
                InicializaServer();
                var toReturn = com.AS_GetRecords(ProviderName, Count, out   RecsOut, Options, CommandText, ref   m_Params, ref OwnerData);
                Params = "";
                return toReturn;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Data other than DBNull must already be an object array; the cast runs before the try, so
        /// a failed cast is not turned into a COMException. DBNull is sent as [""].
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] m_Data;
            if (!(Data is System.DBNull))
            {
                m_Data = (object[])Data;
            }
            else
            {
                m_Data = new object[1];
                m_Data[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, m_Data);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Retried once after reconnecting, with the same uncaught second call as in
                // AS_GetRecords; a timeout below is only reported and leaves the channel as it is.
                return com.AS_DataRequest(ProviderName, m_Data);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_GetProviderNames()
        {

            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException)
            {
                // Only a transport failure reconnects and retries; timeouts and other errors are
                // reported without touching the channel.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference, so the value the server sets comes back to the COM
        /// caller, both on the first call and on the retry.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Row is passed without conversion; the contract lists object[] as a known type so an
        /// array held in it can be serialized.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref   OwnerData);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref   OwnerData);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Nothing here reconnects: every failure is rethrown, and the communication case carries
        /// the exception's own message instead of Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref   OwnerData);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException excps)
            {
                throw new COMException(excps.Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }
        #endregion

        #region IKNmRprce Members

        /// <summary>
        /// The input is stored before anything else so InicializaServer can replay it, and it is
        /// stored even if the cast or call then fails. A transport failure or timeout is returned
        /// as 0, with p_data_out set to a boxed 0 and the error text in p_txtError, which
        /// InicializaServer treats as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // p_data_in has to be an object array; otherwise the cast throws inside the try
                // and the last catch reports it.
                object[] m_p_data_in = (object[])p_data_in;
                object[] m_p_data_out;

                int result = com.ProgramLogin(m_p_data_in, out m_p_data_out, out p_txtError);

                p_data_out = m_p_data_out;
                return result;
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException excps)
            {
                p_data_out = 0;
                p_txtError = excps.Message;
                return 0;
            }
            catch (TimeoutException timeout)
            {
                p_data_out = 0;
                p_txtError = timeout.Message;
                return 0;
            }
            catch (Exception exc)
            {
                // Unlike the other methods, this message omits the exception type name.
                throw new COMException(exc.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as [""]; any other value must be an object array, and a failed cast
        /// happens before the try. No failure here reconnects the channel.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] p_data_in;
            if (pDataIN is System.DBNull)
            {
                p_data_in = new object[1];
                p_data_in[0] = "";
            }
            else
            {
                p_data_in = (object[])pDataIN;
            }
            try
            {
                object[] m_p_data_out;
                int result = com.Generic(p_data_in, out m_p_data_out);
                pDataOUT = m_p_data_out;
                return result;
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException excps)
            {
                throw new COMException(excps.GetType().FullName + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException excps)
            {
                // From here on, messages put two spaces between the exception type name and the
                // text.
                throw new COMException(excps.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException excps)
            {
                throw new COMException(excps.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // A non-array argument fails this cast inside the try and is reported through the
                // last catch with its type name; GenerarRMT, AsignaEmpresa, EjecutarSQL and
                // PNmDiasTrabajados cast their input the same way.
                object[] p_pArrPrograma = (object[])pArrPrograma;
                object[] m_pDataOUT;
                com.BuscarPathProgramaArreglo(p_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out m_pDataOUT);
                pDataOUT = m_pDataOUT;
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException excps)
            {
                throw new COMException(excps.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] p_pDataIN = (object[])pDataIN;
                // The server's result code is returned unchanged; failures throw instead of
                // returning a code.
                return com.GenerarRMT(p_pDataIN);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException excps)
            {
                throw new COMException(excps.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] p_pDataIN = (object[])pDataIN;
                // Nothing is returned, so a completed call is the only sign of success; every
                // failure is rethrown without reconnecting.
                com.AsignaEmpresa(p_pDataIN);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException excps)
            {
                throw new COMException(excps.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] p_pDataIN = (object[])pDataIN;
                object[] m_pDataOUT;
                int result = com.EjecutarSQL(p_pDataIN, out m_pDataOUT, out pStError);
                pDataOUT = m_pDataOUT;
                return result;
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException excps)
            {
                // The server may already have run the statement, so it is not run again. The
                // channel is rebuilt and logged in for the caller's next call.
                InicializaServer();
                throw new COMException(excps.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeout)
            {
                // A timeout is handled the same way, since the statement may have run on the
                // server before the reply was lost.
                InicializaServer();
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// No failure here reconnects; the result and pStError come straight from the server when
        /// the call completes.
        /// </summary>
        public int PNmDiasTrabajados(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] p_pDataIN = (object[])pDataIn;
                object[] m_ObjData;
                int result = com.PNmDiasTrabajados(p_pDataIN, out m_ObjData, out pStError);
                pDataOut = m_ObjData;
                return result;
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException excps)
            {
                throw new COMException(excps.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        #endregion
    }
}
