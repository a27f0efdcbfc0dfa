/*
 * Exposes a server reached over a WCF channel to COM clients, through both the IAppServer
 * data-provider calls and IKSoEllerix. Each public method passes its arguments to the channel held
 * in com, turning variant inputs such as DBNull or scalars into the object[] the contract expects,
 * and turns failures into COMException. Set_Appserver has to run before any other call, because
 * com is null until then. ProgramLogin keeps its input, so that InicializaServer can later rebuild
 * the channel and log in again after a communication error, and several methods then retry once.
 */
namespace KSoEllerixBD
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KactusDiscovery;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F2E6936C-DD01-4E9C-B025-DDA34AC7F39F")]
    [ProgId("KSoEllerixBD.KSoEllerix")]
    public class KSoEllerix : IKSoEllerix, Midas.IAppServer, IDisposable
    {
        #region Conexion al Server

        /// <summary>
        /// Channel to the server; it is null until Set_Appserver runs and is replaced each time
        /// that runs, including during a reconnect.
        /// </summary>
        private ServiceReference.IKSoEllerixWCF com;
        /// <summary>
        /// Text appended to the exception type name in the COMException raised on timeouts and, in
        /// most IKSoEllerix methods, on lost connections.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The login input kept by ProgramLogin and the two Set_Appserver values below are what
        /// InicializaServer replays to reconnect; g_data_out and g_Txterror only receive the
        /// results of that replayed login.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        string g_valueA;
        string g_valueB;
        public KSoEllerix()
        {
        }
        /// <summary>
        /// Rebuilds the channel from the last Set_Appserver values and sends the last login input
        /// again, so a retry after a communication error runs on a fresh channel. Only a login
        /// result of 1 is raised as an error, with the server's text. ProgramLogin returns 0 when
        /// its own call hits a communication error or timeout, so in that case nothing is raised
        /// here and the caller goes on to its retry.
        /// </summary>
        void InicializaServer()
        {
            
            Set_Appserver(g_valueA, g_valueB);
            int iRetorno = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (iRetorno == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Stores both values for InicializaServer, then builds a new channel from them with
        /// ServiceWrapper; the reference to any earlier channel is simply replaced.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
			com = new ServiceWrapper<ServiceReference.IKSoEllerixWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        // IDisposable 
        public void Dispose()
        {
            // A faulted channel cannot be closed, because Close would throw, so it is aborted
            // instead. Any other state gets an orderly Close, and an Abort if the Close fails.
            if (com != null)
            {
                // The contract interface has no State member, so com is cast to IClientChannel;
                // this relies on ServiceWrapper.Channel returning a WCF client channel.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                {
                    try { ((IClientChannel)com).Close(); }
                    catch (CommunicationException) { ((IClientChannel)com).Abort(); }
                    catch (TimeoutException) { ((IClientChannel)com).Abort(); }
                }
            }
        }

        #endregion

        #region IAppServer 

        /// <summary>
        /// Retries once after reconnecting on a communication error. A second failure is not caught
        /// here, so it reaches the COM caller as a plain exception. A timeout reconnects but does
        /// not send the updates again, because the server may already have applied them.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object lobjReturn;
            try
            {
                lobjReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value because COM interop marshals null as an empty
                // variant and DBNull.Value as a Null variant, so the caller sees Null.
                if (lobjReturn == null) lobjReturn = DBNull.Value;
                return lobjReturn;
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                lobjReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lobjReturn == null) lobjReturn = DBNull.Value;
                return lobjReturn;
            }
            catch (System.TimeoutException TimeEx)
            {
                InicializaServer();
                // The message is the type name followed directly by Message with no separator, for
                // example "System.TimeoutException" then the text of Message.
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            Object[] lConvertparams;
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // A DBNull Params becomes "" and is then wrapped below, so it is sent as the
            // one-element array { "" }; an object[] such as { 1, 2 } is sent as it is.
            if (Params is DBNull) Params = "";
            // Any value that is not an array is wrapped, so a scalar x is sent as { x }.
            if (Params is object[])
            {
                lConvertparams = (object[])Params;
            }
            else
            {
                lConvertparams = new object[1];
                lConvertparams[0] = Params;
            }
            Object lobjReturn;
            try
            {
                lobjReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lConvertparams, ref OwnerData);
                // After a successful call the caller's Params is set to an empty string, and any
                // values the server returned in lConvertparams are not handed back.
                Params = "";
                return lobjReturn;
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                lobjReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lConvertparams, ref OwnerData);
                Params = "";
                return lobjReturn;
            }
            catch (System.TimeoutException)
            {
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here also reconnects and
                // repeats the call once; an error from the repeated call is not caught.
                InicializaServer();
                lobjReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lConvertparams, ref OwnerData);
                Params = "";
                return lobjReturn;
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lConvertdata;
            // Data must be DBNull or an object[]. The cast runs before the try block, so any other
            // value escapes as an InvalidCastException rather than a COMException. DBNull is sent
            // as { "" }.
            if (!(Data is DBNull))
            {
                lConvertdata = (object[])Data;
            }
            else
            {
                lConvertdata = new object[1];
                lConvertdata[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, lConvertdata);
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A communication error reconnects and repeats the call once; the timeout case
                // below does not reconnect.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lConvertdata);
            }
            catch (System.TimeoutException TimeEx)
            {
                // On a timeout the channel is left as it is and no retry is made.
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single retry as AS_DataRequest; an exception from the second call is not
                // converted to a COMException.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException TimeEx)
            {
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException TimeEx)
            {
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException TimeEx)
            {
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // AS_Execute never retries. A communication error is only reported, and only with
                // the exception's own message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException CommEx)
            {
                throw new System.Runtime.InteropServices.COMException(CommEx.Message);
            }
            catch (System.TimeoutException TimeEx)
            {
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }
        #endregion

        #region IKSoEllerixWCF 

        /// <summary>
        /// Unlike the other methods, communication errors and timeouts are not raised here. The
        /// method returns 0, sets p_data_out to the boxed integer 0 and puts the exception message
        /// in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the call, even if the call then fails, so a later
                // InicializaServer logs in with the same data.
                g_data_in = p_data_in;
                object[] _data_out;
                // p_data_in must be an object[] or null; any other value fails the cast and ends
                // in the last catch as a COMException carrying only the cast error's message.
                int iRetorno = com.ProgramLogin((object[])p_data_in, out _data_out, out p_txtError);
                p_data_out = _data_out;
                return iRetorno;
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException CommEx)
            {
                p_data_out = 0;
                p_txtError = CommEx.Message;
                return 0;
            }
            catch (System.TimeoutException TimeEx)
            {
                p_data_out = 0;
                p_txtError = TimeEx.Message;
                return 0;
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            
            object[] lConvertdata;
            // DBNull is sent as { "" }. Anything else must be an object[], and because that cast
            // sits outside the try, a wrong type escapes as an InvalidCastException.
            if (pDataIN is DBNull)
            {
                lConvertdata = new object[1];
                lConvertdata[0] = "";
            }
            else
            {
                lConvertdata = (object[])pDataIN;
            }
            try
            {
                object[] _data_out;
                int iRetorno = com.Generic(lConvertdata, out _data_out);
                pDataOUT = _data_out;
                return iRetorno;
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException CommEx)
            {
                // Generic does not reconnect; a lost connection is reported with the exception
                // type name and Message.
                throw new System.Runtime.InteropServices.COMException(CommEx.GetType().FullName + Message);
            }
            catch (System.TimeoutException TimeEx)
            {
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }
        

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException CommEx)
            {
                // Here and in the next four methods the type name and the text are joined with two
                // spaces, for example "System.TimeoutException  " followed by Message, and none of
                // them reconnects or retries.
                throw new System.Runtime.InteropServices.COMException(CommEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException TimeEx)
            {
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException CommEx)
            {
                throw new System.Runtime.InteropServices.COMException(CommEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException TimeEx)
            {
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _data_out;
                // The array cast is inside the try, so an argument of the wrong type surfaces
                // through the last catch as "System.InvalidCastException  " plus its message.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _data_out);
                pDataOUT = _data_out;
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException CommEx)
            {
                throw new System.Runtime.InteropServices.COMException(CommEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException TimeEx)
            {
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Same argument conversion and error mapping as BuscarPathProgramaArreglo; the
                // server's integer result is returned unchanged.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException CommEx)
            {
                throw new System.Runtime.InteropServices.COMException(CommEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException TimeEx)
            {
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }




        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Nothing comes back from this call, so success shows only as the absence of an
                // exception.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException CommEx)
            {
                throw new System.Runtime.InteropServices.COMException(CommEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException TimeEx)
            {
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

       

        /// <summary>
        /// Retries once after reconnecting on a communication error. A timeout reconnects but does
        /// not run the statement again, because the server may already have run it. Errors from
        /// the retry itself are not caught.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] _data_out;
                int iRetorno = com.EjecutarSQL((object[])pDataIN, out _data_out, out pStError);
                pDataOUT = _data_out;
                return iRetorno;
            }

            catch (System.ServiceModel.FaultException FEx)
            {
                throw new System.Runtime.InteropServices.COMException(FEx.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and runs the statement once more with the same input; pStError and
                // pDataOUT then come only from the repeated call.
                InicializaServer();
                object[] _data_out;
                int iRetorno = com.EjecutarSQL((object[])pDataIN, out _data_out, out pStError);
                pDataOUT = _data_out;
                return iRetorno;
            }
            catch (System.TimeoutException TimeEx)
            {
                // The channel is rebuilt so that later calls can work, but this call still fails
                // with the timeout message.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(TimeEx.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        
        #endregion

    }
}
