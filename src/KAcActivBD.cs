/*
 * Gives COM clients an object whose methods pass each call on to a WCF service channel and turn
 * the service's results and failures into forms COM accepts. Set_Appserver must run first, because
 * it builds the channel that every other method uses. The data given to ProgramLogin is kept so
 * that InicializaServer can log in again when a session is lost. Some data methods catch
 * communication or timeout failures, rebuild the channel, log in again and retry once; the other
 * methods wrap the failure in a COMException. Some methods replace a DBNull argument with a
 * placeholder array before sending it.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KAcActivBD.ServiceReference;
using KactusDiscovery;

namespace KAcActivBD
{
    /// <summary>
    /// COM clients bind to this interface by its GUID. Because the interface is dual by default,
    /// they also bind by the order of its members, so changing the GUID, a signature or the member
    /// order breaks clients built against it.
    /// </summary>
    [ComVisible(true), Guid("559FD035-142B-41D4-AA5E-0C82169B7C14")]
    public interface IKAcActiv
    {
        //Set_Appserver
        void Set_Appserver(string valueA, string valueB);

        //ProgramLogin
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);

        //Generic
        int Generic(Object pDataIN, out Object pDataOUT);

        //BuscarFechaServidor
        DateTime BuscarFechaServidor();

        //ActualizarSalidas
        void ActualizarSalidas(string pStCodProg);

        //BuscarPathProgramaArreglo
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        //GenerarRMT
        int GenerarRMT(Object pDataIN);

        //AsignaEmpresa
        void AsignaEmpresa(Object pDataIN);

        //EjecutarSQL
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }

    /// <summary>
    /// Registered for late binding under this ProgId and GUID. AutoDual also publishes a class
    /// interface built from the public members, so its layout shifts when public members are added,
    /// removed or reordered.
    /// </summary>
    [Guid("4E42A199-D3D8-435D-8C64-B1230D2B9DD0")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KAcActivBD.KAcActiv")]
    public class KAcActiv : IKAcActiv, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The channel to the service, built by Set_Appserver and replaced on each reconnect. It is
        /// null until Set_Appserver runs, so a call made earlier fails with a
        /// NullReferenceException, which the catch-all blocks turn into a COMException.
        /// </summary>
        private IKAcActivWCF com;
        /// <summary>
        /// Holds the last input passed to ProgramLogin, which InicializaServer replays on the new
        /// channel; before any ProgramLogin call it is still null.
        /// </summary>
        object g_data_in;
        object g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// The endpoint values from the last Set_Appserver call, which InicializaServer reuses to
        /// build a replacement channel.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Text placed after the exception type name when a communication or timeout failure is
        /// reported without a retry. Generic and the AS_ methods join the two with no separator,
        /// while BuscarFechaServidor and the methods after it put two spaces between them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// Rebuilds a lost session: it creates a new channel and then logs in again on that
        /// channel, so the two steps must run in this order. A login that returns 1 is treated as
        /// failure. Communication or timeout errors inside ProgramLogin return 0 instead, so they
        /// do not stop the caller's retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Set_Appserver
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // These are stored before the channel is built, so InicializaServer can later rebuild
            // it with the same endpoint values.
            g_host = valueA;
            g_port = valueB;

            // The previous channel is aborted, since it may be faulted, so its session does not
            // stay open.
            ((IClientChannel)com)?.Abort();
            com = new ServiceWrapper<IKAcActivWCF>(valueA, valueB).Channel; 
        }


        //ProgramLogin
        /// <summary>
        /// Metodo que llama a la funcion ProgramLogin del servidor de aplicaciones
        /// </summary>
        public Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so even a failed login leaves this as the input that
                // InicializaServer will replay.
                g_data_in = p_data_in;

                // The caller must pass an object array. Any other type throws an
                // InvalidCastException, which the last catch turns into a COMException.
                System.Object[] arrDataIN = (System.Object[])p_data_in;
                System.Object[] arrDataOUT;
                // The service returns an object[], which is passed back as object so that COM
                // receives a variant array.
                Int32 iRetorno = com.ProgramLogin(arrDataIN, out arrDataOUT, out p_txtError);
                p_data_out = arrDataOUT;

                return iRetorno;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so it has to be caught
                // first. The service's own fault text then goes to COM unchanged instead of being
                // handled as a lost connection.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection and timeout failures are not thrown here. The out data becomes a
                // boxed 0, the error text goes to p_txtError and the method returns 0, so COM
                // callers must check p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }


        ////Generic
        /// <summary>
        /// Metodo que llama a la funcion Generic del servidor de aplicaciones
        /// </summary>
        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {
            System.Object[] arrDataIN;
            // COM passes an empty variant as DBNull. It is sent as a one-element array holding an
            // empty string, so the service always receives an array.
            if (pDataIN is DBNull)
            {
                arrDataIN = new System.Object[1];
                arrDataIN[0] = "";
            }
            else
            {
                // This cast sits outside the try, so a non-array argument throws an
                // InvalidCastException straight to the caller rather than a COMException.
                arrDataIN = (System.Object[])pDataIN;
            }
            try
            {
                System.Object[] pArrDataOUT;
                Int32 iRetorno = com.Generic(arrDataIN, out pArrDataOUT);
                pDataOUT = pArrDataOUT;
                return iRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // There is no retry here. A lost connection is reported as the exception's full
                // type name immediately followed by the inactivity text.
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
        /// Sends a delta to the service and returns its result, mapping null to DBNull.Value so
        /// that COM receives a null variant. On a communication or timeout failure the session is
        /// rebuilt and the call is made once more with the same arguments. The retry runs outside
        /// any try, so its exceptions reach the caller without the COMException wrapping.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object ret;

            try
            {
                ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return DBNull.Value;
                else
                    return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // InicializaServer throws a COMException if the replayed login returns 1, and in
                // that case no retry is made.
                InicializaServer();
                ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return DBNull.Value;
                else
                    return ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return DBNull.Value;
                else
                    return ret;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Fetches records from the named provider. CommandText and Params are normalised first, so
        /// the service never receives null text or a parameter list that is not an array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // Worked cases: a DBNull Params becomes the empty string here and then the one-element
            // array {""} below; a single value such as 5 becomes {5}; an object array is sent
            // unchanged.
            if (Params is DBNull)
                Params = "";

            object[] arrParams;
            if (Params is object[] && !(Params is DBNull))
                arrParams = (object[])Params;
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            object resultado;
            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // Parameters the service returns by reference in arrParams are not copied back,
                // and Params is set to the empty string after every successful call.
                Params = "";
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Maps DBNull to a one-element array holding an empty string; any other value is cast to
        /// an object array outside the try. Only a communication failure leads to a reconnect and
        /// retry, while a timeout is reported with the inactivity text.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] arDataRequest;

            if (!(Data is DBNull))
                arDataRequest = (object[])Data;
            else
            {
                arDataRequest = new System.Object[1];
                arDataRequest[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arDataRequest);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arDataRequest);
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
        /// AS_GetParams and AS_RowRequest follow the same rule as this method: they reconnect and
        /// retry once on a communication failure, but a timeout is not retried.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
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
        /// OwnerData travels by reference to the service and back to the caller, including on the
        /// retried call.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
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

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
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

        /// <summary>
        /// Unlike the other AS_ methods, this one does not retry after a communication failure. It
        /// reports that failure with its own message instead of the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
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


        //BuscarFechaServidor
        /// <summary>
        /// Metodo que llama a la funcion BuscarFechaServidor del servidor de aplicaciones
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            // None of the methods from here on reconnect. Communication and timeout failures are
            // reported as the type name, two spaces and the inactivity text.
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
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


        //ActualizarSalidas
        /// <summary>
        /// Metodo que llama a la funcion ActualizarSalidas del servidor de aplicaciones
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {   
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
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


        //BuscarPathProgramaArreglo
        /// <summary>
        /// Metodo que llama a la funcion BuscarPathProgramaArreglo del servidor de aplicaciones
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so an argument of the wrong type becomes a
                // COMException whose text names InvalidCastException.
                System.Object[] arrPrograma = (System.Object[])pArrPrograma;
                System.Object[] pArrDataOUT;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out pArrDataOUT);
                pDataOUT = pArrDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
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

        //GenerarRMT
        /// <summary>
        /// Metodo que llama a la funcion GenerarRMT del servidor de aplicaciones
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {   
            try
            {
                // The input must be an object array; any other type ends in a COMException from
                // the last catch.
                System.Object[] pArrDataIN = (System.Object[])pDataIN;
                return com.GenerarRMT(pArrDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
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


        //AsignaEmpresa
        /// <summary>
        /// Metodo que llama a la funcion AsignaEmpresa del servidor de aplicaciones
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                System.Object[] pArrDataIN = (System.Object[])pDataIN;
                com.AsignaEmpresa(pArrDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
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


        //EjecutarSQL
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            // Runs the request on the service and returns the service's result code, with the
            // output array and error text coming back through the out parameters.
            try
            {
                System.Object[] pArrDataIN = (System.Object[])pDataIN;
                System.Object[] pArrDataOUT;
                Int32 iRetorno = com.EjecutarSQL(pArrDataIN, out pArrDataOUT, out pStError);
                pDataOUT = pArrDataOUT;
                return iRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The input is cast again because the first cast's variable is out of scope here.
                // If the replayed login returns 1, InicializaServer throws before the retry is
                // made.
                InicializaServer();
                System.Object[] pArrDataIN = (System.Object[])pDataIN;
                System.Object[] pArrDataOUT;
                Int32 iRetorno = com.EjecutarSQL(pArrDataIN, out pArrDataOUT, out pStError);
                pDataOUT = pArrDataOUT;
                return iRetorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                System.Object[] pArrDataIN = (System.Object[])pDataIN;
                System.Object[] pArrDataOUT;
                Int32 iRetorno = com.EjecutarSQL(pArrDataIN, out pArrDataOUT, out pStError);
                pDataOUT = pArrDataOUT;
                return iRetorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Closes the channel if there is one. A channel in the Faulted state throws on Close, so
        /// it is aborted instead.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
    }
    
}
