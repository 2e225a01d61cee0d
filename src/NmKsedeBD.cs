/*
 * Exposes a COM-visible object that forwards each call from a COM client to a WCF service channel,
 * turning variant arguments into object arrays and service errors into COMException. Set_Appserver
 * must run first, since it stores the server and port and builds the channel held in com.
 * ProgramLogin records its input so that InicializaServer can rebuild the channel and log in
 * again. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL rebuild and retry once on a communication
 * failure or a timeout. AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest retry
 * only on communication failures, and the other calls fail at once. Dispose closes or aborts the
 * channel.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;


namespace KNmKsedeBD
{
    /// <summary>
    /// COM interface for the calls that are not part of Midas.IAppServer. The fixed Guid identifies
    /// it to registered COM clients, so changing the Guid or reordering members changes what those
    /// clients see.
    /// </summary>
    [ComVisible(true)]
    [Guid("A515FBC0-F010-4FC0-BEEF-8D5449CA654E")]
    public interface IKNmKsede
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        /// <summary>
        /// Returns the service's login code. InicializaServer treats 1 as a failed login, and 0 is
        /// what the wrapper returns on a communication failure or timeout.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }


    /// <summary>
    /// AutoDual generates a class interface that works both by late binding and through a vtable.
    /// The ProgId lets COM clients create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("94D38DE2-542B-4DAE-ADC8-849F89994FA4")]
    [ProgId("KNmKsedeBD.KNmKsede")]
    public class KNmKsede : IKNmKsede, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Service channel. It is null until Set_Appserver runs and is replaced on every
        /// Set_Appserver call, including the calls InicializaServer makes.
        /// </summary>
        private ServiceReference.IKactusWcfService com;
        /// <summary>
        /// Last login payload given to ProgramLogin, replayed by InicializaServer after a
        /// reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login. g_Txterror becomes the COMException text when
        /// that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer.
        /// </summary>
        private string g_servidor;
        private string g_puerto;
        /// <summary>
        /// Text appended after the exception type name when a timeout is reported to the COM
        /// caller, and in the later methods also when a communication failure is reported.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves the channel null, so Set_Appserver must be called before any service call.
        /// Otherwise the null channel raises a NullReferenceException, which the catch-all clauses
        /// report as a COMException.
        /// </summary>
        public KNmKsede()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the saved server and port, then repeats the last login with
        /// the saved payload. It throws only when that login returns 1. A login that itself cannot
        /// reach the server returns 0, so the caller's retry still goes ahead on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor; 
            g_puerto = pStPuerto;

            // Replaces the channel in com. The service contract declares SessionMode.Required, so
            // each new channel starts its own session.
            com = new ServiceWrapper<ServiceReference.IKactusWcfService>(pStServidor, pStPuerto).Channel;
        }

        //----------------------------------------------------------------------------------------------------

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object rt;
            try
            {
                // A null service result is returned as DBNull.Value, which COM interop marshals as
                // a Null variant; null itself would arrive as Empty.
                rt = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rt == null) return System.DBNull.Value; else return rt;
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // first. Otherwise an error reported by the service would trigger a reconnect and
                // retry.
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // On a dropped connection the channel is rebuilt and logged in again, then the
                // call is repeated once. An exception from this retry is not handled by the later
                // catch clauses and reaches the caller unwrapped.
                InicializaServer();
                rt = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rt == null) return System.DBNull.Value; else return rt;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                rt = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rt == null) return System.DBNull.Value; else return rt;
            }
            catch (Exception hE)
            {
                // Other errors keep their type name, joined directly to the message with no
                // separator.
                throw new COMException(hE.GetType().FullName + hE.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service contract expects a string and an object array, so COM Null and missing
            // values are normalised first.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            object[] vaparams;

            if (Params is object[] && !(Params is DBNull))
            {
                vaparams = (object[])Params;
            }
            else
            {
                // Anything that is not already an array is wrapped as a single element. DBNull
                // becomes "" and then { "" }, 5 becomes { 5 } and null becomes { null }, while an
                // object[] such as { 1, 2 } goes through unchanged.
                vaparams = new object[] { Params };
            }

            object rt;
            try
            {
                rt = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vaparams, ref OwnerData);
                // The caller's Params comes back as an empty string after every successful call.
                // Values the service writes into vaparams are not copied back.
                Params = "";
                return rt;
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single rebuild and retry as in AS_ApplyUpdates, with the already normalised
                // vaparams.
                InicializaServer();
                rt = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vaparams, ref OwnerData);
                Params = "";
                return rt;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                rt = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vaparams, ref OwnerData);
                Params = "";
                return rt;
            }
            catch (Exception hE)
            {
                throw new COMException(hE.GetType().FullName + hE.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data;

            // The cast runs outside the try, so a Data value that is neither DBNull nor an object
            // array raises InvalidCastException without COMException wrapping. Null passes the
            // test and is sent as a null array.
            if (!(Data is DBNull))
            {
                data = (object[])Data;
            }
            else
            {
                data = new object[1] { "" };
            }
            
            try
            {
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (TimeoutException hTE)
            {
                // Unlike AS_ApplyUpdates, a timeout here is not retried. The caller gets the
                // exception type name followed by the inactivity text.
                throw new COMException(hTE.GetType().FullName + this.Message);
            }
            catch (Exception hE)
            {
                throw new COMException(hE.GetType().FullName + hE.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only communication failures trigger a reconnect and retry here. A timeout is
                // reported as in AS_DataRequest.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException hTE)
            {
                throw new COMException(hTE.GetType().FullName + this.Message);
            }
            catch (Exception hE)
            {
                throw new COMException(hE.GetType().FullName + hE.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same pattern as AS_GetProviderNames, with OwnerData passed by reference again on
                // the retry.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException hTE)
            {
                throw new COMException(hTE.GetType().FullName + this.Message);
            }
            catch (Exception hE)
            {
                throw new COMException(hE.GetType().FullName + hE.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is passed through as given, without the array conversion used in
                // AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException hTE)
            {
                throw new COMException(hTE.GetType().FullName + this.Message);
            }
            catch (Exception hE)
            {
                throw new COMException(hE.GetType().FullName + hE.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException hCE)
            {
                // No reconnect here. A communication failure is reported with its own message
                // rather than the inactivity text.
                throw new COMException(hCE.Message);
            }
            catch (TimeoutException hTE)
            {
                throw new COMException(hTE.GetType().FullName + this.Message);
            }
            catch (Exception hE)
            {
                throw new COMException(hE.GetType().FullName + hE.Message);
            }
        }

        //--------------------------------------------------------------------------------------------

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) 
        {
            try
            {
                // Stored before the call so that InicializaServer can replay this payload even if
                // this login fails.
                g_data_in = p_data_in;

                object[] pVADataout;

                // The cast is inside the try, so a non-array input becomes a COMException carrying
                // only the cast error's message.
                int rt = com.ProgramLogin((object[])p_data_in, out pVADataout, out p_txtError);

                p_data_out = pVADataout;
                return rt;
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException hCE)
            {
                // Connection failures and timeouts are not thrown. The method returns 0, with 0 as
                // output data and the exception text as the error, and InicializaServer does not
                // treat that as a failure.
                p_data_out = 0;
                p_txtError = hCE.Message;
                return 0;
            }
            catch (TimeoutException hTE)
            {
                p_data_out = 0;
                p_txtError = hTE.Message;
                return 0;
            }
            catch (Exception hE)
            {
                throw new COMException(hE.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIn;
            // COM Null becomes the one-element array { "" }. The cast of any other value runs
            // before the try, so a non-array input raises InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            {
                pDataIn = new object[1] { "" };
            }
            else
            {
                pDataIn = (object[])pDataIN;
            }
            try
            {
                object[] pDatOut;
                int rt = com.Generic(pDataIn, out pDatOut);
                pDataOUT = pDatOut;
                return rt;
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException hCE)
            {
                // No retry. Both communication failures and timeouts become a COMException with
                // the type name and the inactivity text.
                throw new COMException(hCE.GetType().FullName + this.Message);
            }
            catch (TimeoutException hTE)
            {
                throw new COMException(hTE.GetType().FullName + this.Message);
            }
            catch (Exception hE) 
            {
                throw new COMException(hE.GetType().FullName + hE.Message);
            }
        }

        //++++++++++++++++++++++++++++++++++++++ NUEVOS METODOS +++++++++++++++++++++++++++++
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException hCE)
            {
                // From here on, the non-fault messages put two spaces between type name and text.
                // Among these later methods, only EjecutarSQL reconnects.
                throw new COMException(hCE.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException hTE)
            {
                throw new COMException(hTE.GetType().FullName + "  " + this.Message);
            }
            catch (Exception hE)
            {
                throw new COMException(hE.GetType().FullName + "  " + hE.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException hCE)
            {
                throw new COMException(hCE.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException hTE)
            {
                throw new COMException(hTE.GetType().FullName + "  " + this.Message);
            }
            catch (Exception hE)
            {
                throw new COMException(hE.GetType().FullName + "  " + hE.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOut;
                // pArrPrograma must be an object array. The cast sits inside the try, so a wrong
                // type reaches the caller as a COMException through the catch-all.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOut);
                pDataOUT = pDataOut;
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException hCE)
            {
                throw new COMException(hCE.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException hTE)
            {
                throw new COMException(hTE.GetType().FullName + "  " + this.Message);
            }
            catch (Exception hE)
            {
                throw new COMException(hE.GetType().FullName + "  " + hE.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException hCE)
            {
                throw new COMException(hCE.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException hTE)
            {
                throw new COMException(hTE.GetType().FullName + "  " + this.Message);
            }
            catch (Exception hE)
            {
                throw new COMException(hE.GetType().FullName + "  " + hE.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException hCE)
            {
                throw new COMException(hCE.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException hTE)
            {
                throw new COMException(hTE.GetType().FullName + "  " + this.Message);
            }
            catch (Exception hE)
            {
                throw new COMException(hE.GetType().FullName + "  " + hE.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDatOut;
                // The service sets both the output array and pStError, and rt is passed back
                // unchanged.
                int rt = com.EjecutarSQL((object[])pDataIN, out pDatOut, out pStError);
                pDataOUT = pDatOut;
                return rt;
            }
            catch (System.ServiceModel.FaultException hFE)
            {
                throw new COMException(hFE.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Rebuilds and retries once as in AS_ApplyUpdates, casting the input again for the
                // retry.
                InicializaServer();
                object[] pDatOut;
                int rt = com.EjecutarSQL((object[])pDataIN, out pDatOut, out pStError);
                pDataOUT = pDatOut;
                return rt;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pDatOut;
                int rt = com.EjecutarSQL((object[])pDataIN, out pDatOut, out pStError);
                pDataOUT = pDatOut;
                return rt;
            }
            catch (Exception hE)
            {
                throw new COMException(hE.GetType().FullName + "  " + hE.Message);
            }
        }

        //++++++++++++++++++++++++++++++++++++++ NUEVOS METODOS +++++++++++++++++++++++++++++


        public void Dispose()
        {
            // Nothing to release when Set_Appserver was never called.
            if (com == null) return;

            // A faulted WCF channel cannot be closed gracefully, because Close would throw, so it
            // is aborted instead. Otherwise Close ends the session normally.
            if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            else
            {
                ((System.ServiceModel.IClientChannel)com).Close();
            }
        }
    }
}
