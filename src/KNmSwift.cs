/*
 * Exposes a WCF service channel to COM clients. Each public method unpacks its loosely typed
 * arguments, forwards them to the matching operation on the channel held in com, and turns
 * failures into COMException. Set_Appserver must run first: it stores the address and service name
 * and opens the channel. ProgramLogin records its input so that InicializaServer can rebuild the
 * channel and log in again. Several methods answer a CommunicationException by reconnecting that
 * way and repeating the call once; AS_GetRecords does the same on TimeoutException. Other methods
 * report the failure as a COMException, ProgramLogin returns 0 instead, and Dispose closes or
 * aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmSwiftBD
{
    [Guid("E0ED1AA0-10F5-414B-805B-84B4BB1A1971")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmSwiftBD.KNmSwift")]
    public class KNmSwift : IKNmSwift, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Session-mode channel to the remote service. It is null until Set_Appserver runs and is
        /// replaced on each reconnect, so every method reads it fresh at call time.
        /// </summary>
        private KNmSwiftBD.ServiceReference.IKNmSwiftWCF com;

        //----- Variables para no tener problemas
        private object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login; nothing else in this class reads it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Address and service name from the last Set_Appserver call, kept so InicializaServer can
        /// rebuild a channel to the same endpoint.
        /// </summary>
        private string g_serverAddress;
        private string g_serviceName;
        /// <summary>
        /// User-facing inactivity text. On a timeout, or in several methods a communication error,
        /// it is appended to the exception type name in place of the exception's own message.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        //

        public KNmSwift() {}

        //******************************************************************************************************

        private void InicializaServer()
        {
            // Rebuilds the channel from the stored address and name. The contract requires
            // sessions, so the new channel starts a new session and the login below has to be
            // repeated.
            Set_Appserver(g_serverAddress, g_serviceName);

            // Replays the last login input. Only a result of 1 counts as failure here.
            // ProgramLogin returns 0 on communication or timeout errors, so in those cases the
            // caller goes on to repeat its own call on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }

        }

        //****************************************************************************************************

        public void Set_Appserver(string serverAddress, string serviceName)
        {
            g_serverAddress = serverAddress;
            g_serviceName = serviceName;
            if (com != null)
            {
                // The channel being replaced is aborted, so its session and socket are released.
                ((IClientChannel)com).Abort();
            }
            // Every other method calls through this channel, so this must run before any of them;
            // until then com is null and their calls end in a COMException.
            com = new KactusDiscovery.ServiceWrapper<KNmSwiftBD.ServiceReference.IKNmSwiftWCF>(serverAddress, serviceName).Channel;
        }//client

        //****************************************************************************************************

        #region Metodos del AppServer - Solution Downsizing

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object objReturn = null;

            try
            {
                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop hands to the client as a
                // null variant.
                if (objReturn == null)
                {
                    return DBNull.Value;
                }
                else {
                    return objReturn;
                }
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, logs in again, then repeats the call once. A second
                // CommunicationException raised inside this catch is not handled by the sibling
                // catches and reaches the COM caller as it is.
                InicializaServer();

                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objReturn == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return objReturn;
                }
            }
            catch (TimeoutException e)
            {
                // Not retried: the server may already have applied the delta before the timeout.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other failure is reported as the exception type name followed directly by
                // its message, with no separator between them.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Adapts the COM arguments to the typed contract, which needs a non-null command text and
        /// an object array of parameters.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object objReturn = null;

            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull is first turned into an empty string, so the wrapping below sends { "" }.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] ParamsConvert;
            // An existing object array is passed through as is; any single value is wrapped. For
            // example, a scalar 5 becomes { 5 }.
            if (Params is object[])
            {
                ParamsConvert = (Object[])Params;
            }
            else
            {
                ParamsConvert = new object[1];
                ParamsConvert[0] = Params;
            }

            try
            {
                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsConvert, ref OwnerData);
                // After each completed call the caller's Params is set to an empty string, so
                // values the remote side writes back into ParamsConvert do not reach the caller.
                Params = "";
                return objReturn;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the read once with the same converted parameters.
                InicializaServer();

                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsConvert, ref OwnerData);

                Params = "";


                return objReturn;
            }
            catch (TimeoutException)
            {
                // Unlike the other AS_ methods, a timeout here is also answered by reconnecting
                // and repeating the read once.
                InicializaServer();

                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsConvert, ref OwnerData);

                Params = "";
                

                return objReturn;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] Params;
            // Any non-DBNull Data must already be an object array. The cast sits before the try,
            // so another type raises InvalidCastException without conversion to COMException.
            if (!(Data is DBNull))
            {
                Params = (Object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string, so the remote
                // operation always receives an array.
                Params = new object[1];
                Params[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, Params);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                // Repeats the request once on the rebuilt channel, with the same Params array.
                return com.AS_DataRequest(ProviderName, Params);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no arguments, so the retry after a reconnect sends exactly the same
                // request.
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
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
                // OwnerData travels by reference on both attempts, so the caller sees whatever the
                // last completed call wrote back.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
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
                // Row is forwarded as it is, with none of the DBNull or array conversion done in
                // AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Unlike the other AS_ methods, a communication failure is not retried here and is
                // reported with only the exception's own message.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion 

        //****************************************************************************************************

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the remote call, even if this login then fails, so a later
                // InicializaServer replays this input.
                g_data_in = p_data_in;

                // p_data_in must be an object array. Any other type fails this cast and is
                // reported through the last catch as a COMException carrying only the message.
                object[] Params = (Object[])p_data_in;
                Object[] PcObj = null;

                // The integer result is passed straight through; InicializaServer treats 1 as a
                // failed login.
                int intResultado = com.ProgramLogin(Params, out PcObj, out p_txtError);

                p_data_out = PcObj;

                return intResultado;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e) //IMPORTANTE se sacaron estos xq no hay forma de llamar a la clase q inicia con multiserver (InicializaServer)
            {
                // Communication and timeout errors are not thrown here. The caller gets 0, a boxed
                // 0 as output and the exception message as error text, which also lets
                // InicializaServer continue.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        //****************************************************************************************************

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] Params;
            // DBNull is sent as { "" }; any other value must be an object array. The cast runs
            // before the try, so a wrong type raises InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            {
                Params = new object[1];
                Params[0] = "";
            }
            else
            {
                Params = (Object[])pDataIN;
            }

            try
            {
                Object[] PcObj = null;

                int intResultado = com.Generic(Params, out PcObj);
                pDataOUT = PcObj;

                return intResultado;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No reconnect here: a communication error is reported as the type name followed
                // by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        //****************************************************************************************************

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the remote DateTime unchanged. From this method on, error messages join
                // the type name and text with two spaces.
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //****************************************************************************************************

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // The code is forwarded without checks, and no failure of any kind is retried.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //****************************************************************************************************

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {

                // pArrPrograma must be an object array. The three strings go through unchanged,
                // and the result array comes back through pDataOUT.
                object[] Params = (Object[])pArrPrograma;
                Object[] PcObj = null;

                com.BuscarPathProgramaArreglo(Params, pStParams, pStTipUsua, pStCodUsua, out PcObj);

                pDataOUT = PcObj;

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //****************************************************************************************************

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] Params = (Object[])pDataIN;
                // The remote integer result is returned unchanged, and the input must be an object
                // array.
                return com.GenerarRMT(Params);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //****************************************************************************************************

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] Params = (Object[])pDataIN;
                // Forwards the array without returning anything, so a completed call is the only
                // sign of success.
                com.AsignaEmpresa(Params);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        //****************************************************************************************************

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] Params = (Object[])pDataIN;
                Object[] PcObj = null;

                int intResultado = com.EjecutarSQL(Params, out PcObj, out pStError);
                pDataOUT = PcObj;

                return intResultado;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and replays the statement. The input is cast again because the try
                // block's locals are out of scope here; a failure during this retry is not caught
                // by the sibling handlers.
                InicializaServer();

                Object[] Params = (Object[])pDataIN;
                Object[] PcObj = null;

                int intResultado = com.EjecutarSQL(Params, out PcObj, out pStError);
                pDataOUT = PcObj;

                return intResultado;
            }
            catch (TimeoutException e)
            {
                // Not retried: the server may already have run the statement before the timeout.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //****************************************************************************************************

        public int GenericMethod(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                Object[] Params = (Object[])pDataIn;
                Object[] PcObj = null;

                // Same shape as EjecutarSQL but with no reconnect. pStError is set only when the
                // remote call completes; on any failure a COMException is thrown instead.
                int intResultado = com.GenericMethod(Params, out PcObj, out pStError);
                pDataOut = PcObj;

                return intResultado;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //****************************************************************************************************

        private void OnChannelFaulted(Object sender, EventArgs e)
        {
        }

        //*****************************Administrador de Memoria****************************************

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close on a faulted WCF channel throws.
                // Otherwise Close ends the session gracefully. com keeps its reference afterwards.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

    }   //Fin de la clase principal

}//Namespace
