/*
 * Exposes a WCF session service to COM clients. Each public member forwards to the channel in
 * appServer, converts variant-style object arguments into the object[] the contract expects, and
 * wraps failures in COMException. Set_Appserver must run first to build the channel, and
 * ProgramLogin then records the login data. When some calls hit a communication error, or for a
 * few also a timeout, InicializaServer rebuilds the channel from the stored server, service and
 * login data, logs in again and retries the call once. Dispose closes or aborts the channel
 * depending on its state.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;



namespace KactusServiceBridge{
	/// <summary>
	/// Registered for COM under this ProgId with an auto-dual class interface, so late-bound
	/// clients can create it by name and call members through IDispatch. It also implements
	/// Midas.IAppServer for the AS_ members.
	/// </summary>
	[Guid("EA2A89BC-DBA3-4609-B4B4-330C0CD2F0FF")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	[ProgId("KNmHReajBD.KNmHReaj")]
	public class ServiceBridge : IServiceBridge , Midas.IAppServer, IDisposable 
	{
		/// <summary>
		/// Null until Set_Appserver runs; it is cast to IClientChannel wherever the channel must be
		/// aborted or closed.
		/// </summary>
		ServiceReference.IKNmHReajWCF appServer;
        /// <summary>
        /// Fixed text shown to COM callers, after the exception type name, when a call fails on
        /// communication or timeout and is not retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// Last login input, kept so InicializaServer can replay the same login after reconnecting.
        /// g_data_out and g_Txterror only receive that replayed login's results.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Endpoint arguments from the last Set_Appserver call, reused to rebuild the channel.
        /// </summary>
        string g_server;
        string g_service;

        /// <summary>
        /// Rebuilds the channel and logs in again with g_data_in. A return of 1 from ProgramLogin
        /// becomes a COMException carrying the server's error text. Any other value, including the
        /// 0 that ProgramLogin returns on its own communication or timeout error, lets the caller
        /// go on to its retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(this.g_server, this.g_service);
            if (ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
                throw new COMException(this.g_Txterror);
        }

		/// <summary>
		/// Leaves every field unset; Dispose does nothing until Set_Appserver has created a
		/// channel.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1013:OverloadOperatorEqualsOnOverloadingAddAndSubtract")]
		public ServiceBridge()
		{
		}

		/// <summary>
		/// Must be called before any other member, because appServer is null until it runs. Each call
		/// aborts the previous channel, which may be broken, and replaces appServer with a new one.
		/// </summary>
		public void Set_Appserver( string server ,  string service)
		{
            g_server = server;
            g_service = service;

            // The new wrapper is built before the old channel is aborted, so if construction
            // throws, the previous channel stays in place.
            var serviceWrapper = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmHReajWCF>(server, service);

            if (appServer != null)
                ((IClientChannel)appServer).Abort();
            appServer = serviceWrapper.Channel;

        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

		/// <summary>
		/// Retries once after reconnecting on both communication errors and timeouts. A failure in
		/// the retried call escapes this method unwrapped, since the catch blocks cover only the
		/// first attempt.
		/// </summary>
		public object AS_ApplyUpdates(String ProviderName, Object Delta, int MaxErrors, out int  ErrorCount, ref Object OwnerData)
		{
            try
            {
                object result = this.appServer.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value so the COM caller receives a Null variant
                // rather than an empty one.
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this earlier handler
                // keeps server-side faults from triggering a reconnect; the fault text passes
                // through as is.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object result = this.appServer.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object result = this.appServer.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (Exception ex)
            {
                // Other failures are reported with the full exception type name directly prefixed
                // to the message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

		}

		/// <summary>
		/// Normalizes the variant inputs before calling. A null CommandText becomes empty, and
		/// Params is sent as an object[]: an array passes through as is, while a scalar is wrapped,
		/// so Params = 5 becomes { 5 } and DBNull becomes { "" }.
		/// </summary>
		public object  AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref Object Params, ref Object OwnerData)
		{


            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            object[] oo;

            if (Params is object[] && !(Params is DBNull))
                oo = (object[])Params;
            else
            {
                oo = new object[1];
                oo[0] = Params;
            }

            try
            {
                object result = this.appServer.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oo, ref OwnerData);
                // Whatever the service writes back into oo is not copied to the caller; the ref
                // Params is reset to an empty string after each successful call.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Both communication errors and timeouts reconnect and repeat the call once with
                // the same normalized arguments.
                InicializaServer();
                object result = this.appServer.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oo, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object result = this.appServer.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oo, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

		}

		 



		public object  AS_DataRequest(String ProviderName, object Data)
		{


            object[] oo;
            // DBNull is replaced by a one-element array holding an empty string; any other Data is
            // cast directly to object[].
            if (!(Data is DBNull))
                oo = (object[])Data;
            else
            {
                oo = new object[1];
                oo[0] = "";
            }

            // Only a communication error reconnects and retries; a timeout is reported with the
            // fixed Message instead.
            try
            {
                return this.appServer.AS_DataRequest(ProviderName, oo);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return this.appServer.AS_DataRequest(ProviderName, oo);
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
		/// Same handling as AS_DataRequest: one retry after reconnecting, on communication errors
		/// only.
		/// </summary>
		public object AS_GetProviderNames()
		{


            try
            {
                return this.appServer.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return this.appServer.AS_GetProviderNames();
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
		/// Forwards OwnerData by ref so the service's changes reach the COM caller; retries once,
		/// only on communication errors.
		/// </summary>
		public object AS_GetParams(String ProviderName, ref Object OwnerData)
		{
            try
            {
                return this.appServer.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return this.appServer.AS_GetParams(ProviderName, ref OwnerData);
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
		/// Row is forwarded untouched, unlike the array normalization in AS_GetRecords and
		/// AS_DataRequest; retries once, only on communication errors.
		/// </summary>
		public object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData)
		{

            try
            {
                return this.appServer.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return this.appServer.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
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
		/// Never reconnects: communication errors surface as a COMException with only their
		/// message, and timeouts with the fixed Message.
		/// </summary>
		public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
		{


            try
            {
                this.appServer.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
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


        /// <summary>
        /// Stores p_data_in in g_data_in before anything else, so the next reconnect replays this
        /// input even if this login fails.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

               
                // Unlike Generic, DBNull is not converted here. Any input that is neither an
                // object[] nor null raises InvalidCastException, which the last handler reports as
                // a COMException.
                object[] oo = (object[])p_data_in;

                object[] outData;

                var result = this.appServer.ProgramLogin(oo, out outData, out p_txtError);

                p_data_out = outData;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication errors and timeouts do not throw: they return 0 with the exception
                // text in p_txtError and a boxed 0 in p_data_out. InicializaServer does not treat
                // that as a failure, since it only checks for 1.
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


        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] oo;
            // A DBNull input becomes { "" }; any other value is cast to object[]. Never
            // reconnects: communication errors and timeouts both report the fixed Message.
            if (pDataIN is DBNull)
            {
                oo = new object[1];
                oo[0] = "";
            }
            else
                oo = (object[])pDataIN;
            try
            {

                object[] outData;
                var result = this.appServer.Generic(oo, out outData);
                pDataOUT = outData;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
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
        /// Returns the server's clock. Never reconnects; this and the remaining members separate
        /// the exception type name from the text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {


            try
            {
                return this.appServer.BuscarFechaServidor();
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

        /// <summary>
        /// Forwards the program code unchanged; never reconnects.
        /// </summary>
        public void ActualizarSalidas(String pStCodProg)
        {


            try
            {
                this.appServer.ActualizarSalidas(pStCodProg);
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


        /// <summary>
        /// pArrPrograma is cast to object[], and the service's output array is returned boxed in
        /// pDataOUT; never reconnects.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {


            try
            {
                object[] oo = (object[])pArrPrograma;

                object[] outData;
                this.appServer.BuscarPathProgramaArreglo(oo, pStParams, pStTipUsua, pStCodUsua, out outData);
                pDataOUT = outData;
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

        /// <summary>
        /// Casts pDataIN to object[] and returns the service's integer result; never reconnects.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {


            try
            {

                object[] oo = (object[])pDataIN;

                return this.appServer.GenerarRMT(oo);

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

        /// <summary>
        /// Casts pDataIN to object[] and forwards it; never reconnects.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] oo = (object[])pDataIN;
                this.appServer.AsignaEmpresa(oo);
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

        /// <summary>
        /// Retries once after reconnecting on both communication errors and timeouts, casting
        /// pDataIN again for the repeated call. Errors from the retry, including a failed re-login,
        /// escape without further wrapping.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] oo = (object[])pDataIN;

                object[] outData;
                // The service's status code and pStError are passed back unchanged; this method
                // does not inspect them.
                var res = this.appServer.EjecutarSQL(oo, out outData, out pStError);
                pDataOUT = outData;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                 InicializaServer();

                    object[] oo = (object[])pDataIN;

                    object[] outData;
                    var res = this.appServer.EjecutarSQL(oo, out outData, out pStError);
                    pDataOUT = outData;
                    return res;
                
            }
            catch (TimeoutException ex)
            {
                InicializaServer();

                object[] oo = (object[])pDataIN;

                object[] outData;
                var res = this.appServer.EjecutarSQL(oo, out outData, out pStError);
                pDataOUT = outData;
                return res;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// A faulted channel is aborted, since WCF's Close throws on a faulted channel; otherwise
        /// it is closed gracefully. appServer is not cleared afterwards.
        /// </summary>
        public void Dispose()
        {
            if (appServer != null)
                if (((IClientChannel)appServer).State == CommunicationState.Faulted)
                    ((IClientChannel)appServer).Abort();
                else
                    ((IClientChannel)appServer).Close();
        }

	}
}
