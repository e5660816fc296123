/*
 * Exposes a COM object that forwards Midas AppServer calls and a set of liquidation operations to
 * a session-based WCF service through one shared channel. Set_Appserver must run first, since
 * every call goes through the channel it creates, and ProgramLogin then records the login data.
 * When some calls hit a CommunicationException or TimeoutException, InicializaServer rebuilds the
 * channel from the stored address values and replays the stored login, and the call is made once
 * more. Other caught failures are rewrapped as COMException, except that ProgramLogin reports
 * connection failures through its return value and error text.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Liquidation.ServiceReference;
using KactusDiscovery;

namespace Liquidation
{
    [ComVisible(true)]
    [ProgId("KNmLiqfpBD.KNmLiqfp")]
    [Guid("CB880E3A-EA4D-4B69-9C2C-190510CF81E8")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class LiquidationClient : ILiquidationClient, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs; a call before that fails on the null channel and, inside
        /// a try block, surfaces as a COMException.
        /// </summary>
        private ILiquidationWcf channel = null;
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer to reopen the session
        /// on a new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the replayed login; g_Txterror becomes the
        /// COMException text when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Address values from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_appServer;
        private string g_serviceName;

        /// <summary>
        /// Session-expiry text appended after the exception type name in COM errors that several
        /// methods raise for timeouts and connection failures; for example, a timeout in
        /// AS_GetParams yields System.TimeoutException followed directly by this text.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region Constructores y Destructores

        /// <summary>
        /// The parameterless constructor lets COM create the object from its ProgId; no channel is
        /// built here, so Set_Appserver must follow.
        /// </summary>
        public LiquidationClient()
        {
        }

        /// <summary>
        /// Reconnects after a dropped session by replacing the channel with the stored address
        /// values and replaying the stored login. A return of 1 is treated as a failed login and
        /// thrown as a COMException with the returned error text. Any other value, including the 0
        /// that ProgramLogin returns when the connection fails again, lets the caller go on to
        /// retry its call.
        /// </summary>
        private void InicializaServer() {
            Set_Appserver(g_appServer, g_serviceName);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Replaces the channel; the previous one, often faulted after a dropped session, is
        /// aborted.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is built so InicializaServer can rebuild the same
            // connection later.
            g_appServer = valueA;
            g_serviceName = valueB;
            if (channel != null)
                ((IClientChannel)channel).Abort();

            channel = new ServiceWrapper<ILiquidationWcf>(valueA, valueB).Channel;
        }

        public void Dispose()
        {
            // Close on a faulted WCF channel throws, so a faulted channel is aborted instead; a
            // null channel, when Set_Appserver never ran, needs no cleanup.
            if (channel != null)
            {
                if (((IClientChannel)channel).State == CommunicationState.Faulted)
                    ((IClientChannel)channel).Abort();
                else
                    ((IClientChannel)channel).Close();
            }
        }

        #endregion


        /// <summary>
        /// Interfaces Minimas Midas.AppServer 
        /// Invoca al metodo AS_ApplyUpdates de la capa habilitadora (WCF)
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            // Connection errors and timeouts both trigger one reconnect and retry. The retry sits
            // inside the catch block, so an exception from it reaches the caller unwrapped.
            try
            {
                object vaAS_ApplyUpdates = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is mapped to DBNull.Value, which COM marshals as a Null variant
                // rather than an empty one.
                if (vaAS_ApplyUpdates == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return vaAS_ApplyUpdates;
                }
            }
            catch (FaultException ex)
            {
                // Service-side faults keep only their message, without the type-name prefix used
                // for unexpected errors.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object vaAS_ApplyUpdates = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (vaAS_ApplyUpdates == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return vaAS_ApplyUpdates;
                }

            }
            catch (TimeoutException ex) 
            {
                InicializaServer();
                object vaAS_ApplyUpdates = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (vaAS_ApplyUpdates == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return vaAS_ApplyUpdates;
                }
            }
            catch (Exception ex)
            {
                // Unexpected errors carry the exception type name followed directly by its
                // message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Interfaces Minimas Midas.AppServer 
        /// Invoca al metodo AS_GetRecords de la capa habilitadora (WCF)
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull Params becomes an empty string so the next step wraps it into a one-element
            // array, because the service contract takes object[]. For example, DBNull yields [""],
            // the integer 5 yields [5], and an existing object[] is passed unchanged.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] vaParams;
            if ((Params is object[]) && !(Params is DBNull))
            {
                vaParams = (object[])Params;
            }
            else
            {
                vaParams = new object[1];
                vaParams[0] = Params;
            }

            try
            {
                object vaAS_GetRecord = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vaParams, ref OwnerData);
                // Params is reset to an empty string after the call, so the caller's ref argument
                // gets "" rather than any array the service returns through vaParams.
                Params = "";

                return vaAS_GetRecord;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // This uses the same reconnect-and-retry path as AS_ApplyUpdates, reusing the
                // vaParams array built before the try.
                InicializaServer();
                object vaAS_GetRecord = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vaParams, ref OwnerData);
                Params = "";

                return vaAS_GetRecord;
            }
            catch (System.TimeoutException ex) 
            {
                InicializaServer();
                object vaAS_GetRecord = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vaParams, ref OwnerData);
                Params = "";

                return vaAS_GetRecord;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
                      
        }

        /// <summary>
        /// Interfaces Minimas Midas.AppServer 
        /// Invoca al metodo AS_DataRequest de la capa habilitadora (WCF)
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] vaData;
            // The cast runs before the try, so a Data value that is neither DBNull nor object[]
            // reaches the caller as an InvalidCastException rather than a COMException; DBNull
            // becomes [""].
            if (!(Data is DBNull))
            {
                vaData = (object[])Data;
            }
            else
            {
                vaData = new object[1];
                vaData[0] = "";
            }

            try
            {
                return channel.AS_DataRequest(ProviderName, vaData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Only connection errors are retried here; a timeout is reported with the
                // session-expiry text instead.
                InicializaServer();
                return channel.AS_DataRequest(ProviderName, vaData);
            }
            catch (System.TimeoutException ex) 
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Interfaces Minimas Midas.AppServer 
        /// Invoca al metodo AS_GetProviderNames de la capa habilitadora (WCF)
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return channel.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Connection errors reconnect and retry once; timeouts are not retried.
                InicializaServer();
                return channel.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex) 
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Interfaces Minimas Midas.AppServer 
        /// Invoca al metodo AS_GetParams de la capa habilitadora (WCF)
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Connection errors reconnect and retry once, passing the same OwnerData reference
                // again.
                InicializaServer();
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex) 
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Interfaces Minimas Midas.AppServer 
        /// Invoca al metodo AS_RowRequest de la capa habilitadora (WCF)
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {

                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Connection errors reconnect and retry once; timeouts are reported with the
                // session-expiry text.
                InicializaServer();
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex) 
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Runs a provider command without any reconnect: connection errors are passed on as a
        /// COMException with their own message, and Params and OwnerData come back as the service
        /// sets them.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                channel.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex) 
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Método para hacer login inicial al programa seleccionado.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call so InicializaServer replays the most recent login input
                // even if this attempt fails.
                g_data_in = p_data_in;
                // A non-array input fails this cast and is rethrown as a COMException carrying
                // only the cast message.
                object[] va_p_data_in = (object[])p_data_in;

                object[] va_p_data_out;
                int err = channel.ProgramLogin(va_p_data_in, out va_p_data_out, out p_txtError);
                p_data_out = va_p_data_out;
                
                return err;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Connection failures and timeouts are not thrown. The method returns 0 with the
                // exception message in p_txtError and 0 in p_data_out, so a 0 return alone does
                // not mean the login reached the service.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex) 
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

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vaDataIn;
            // DBNull input is sent as [""]. Any other value is cast to object[] before the try, so
            // a wrong type escapes as an InvalidCastException.
            if (pDataIN is DBNull)
            {
                vaDataIn = new object[1];
                vaDataIn[0] = "";
            }
            else
            {
                vaDataIn = (object[])pDataIN;
            }

            try
            {
                object[] vaDataOut;
                int err = channel.Generic(vaDataIn, out vaDataOut);
                pDataOUT = vaDataOut;

                return err;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No retry here: both connection errors and timeouts are reported with the
                // session-expiry text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex) 
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's date and time. Errors put two spaces between the type name and the
        /// message, unlike the AS_ methods.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return channel.BuscarFechaServidor();

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex) 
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
                channel.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex) 
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast runs inside the try, so a non-array pArrPrograma becomes a COMException naming
        /// InvalidCastException; pDataOUT is assigned only when the call succeeds.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] va_pArrPrograma = (object[])pArrPrograma;

                object[] va_pDataOUT;
                channel.BuscarPathProgramaArreglo(va_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out va_pDataOUT);
                pDataOUT = va_pDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex) 
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Forwards the input array and returns the service's integer result unchanged; no
        /// reconnect is attempted.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] vaDataIn = (object[])pDataIN;
                return channel.GenerarRMT(vaDataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex) 
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Works like GenerarRMT but has no result; every failure inside the try surfaces as a
        /// COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] vaDataIN = (object[])pDataIN;
                channel.AsignaEmpresa(vaDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex) 
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result, with output data in pDataOUT and error text in
        /// pStError.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] vaDataIN = (object[])pDataIN;

                object[] vaDataOut;
                int err = channel.EjecutarSQL(vaDataIN, out vaDataOut, out pStError);
                pDataOUT = vaDataOut;

                return err;
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Connection errors and timeouts reconnect through InicializaServer and send the
                // request once more. pDataIN is recast because the try block's variable is out of
                // scope here, and a failure on this second attempt is not wrapped.
                InicializaServer();

                object[] vaDataIN = (object[])pDataIN;

                object[] vaDataOut;
                int err = channel.EjecutarSQL(vaDataIN, out vaDataOut, out pStError);
                pDataOUT = vaDataOut;

                return err;
            }
            catch (System.TimeoutException ex) 
            {
                InicializaServer();

                object[] vaDataIN = (object[])pDataIN;

                object[] vaDataOut;
                int err = channel.EjecutarSQL(vaDataIN, out vaDataOut, out pStError);
                pDataOUT = vaDataOut;

                return err;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

    }
}
