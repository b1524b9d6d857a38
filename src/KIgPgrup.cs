/*
 * Forwards calls from COM clients to a WCF service channel held in `com`, and turns COM-style
 * arguments (plain objects, DBNull) into the object arrays the service contract expects.
 * Set_Appserver must run first, because it builds the channel from two values that are stored for
 * later reuse. ProgramLogin stores its input in g_data_in so that the session can be replayed.
 * Most forwarding methods turn FaultException, TimeoutException and other exceptions into
 * COMException. On CommunicationException they call InicializaServer to rebuild the channel and
 * log in again, then retry the call once. Exceptions thrown during that retry are not caught and
 * reach the caller as they are.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KIgPgrupBD
{
    /// <summary>
    /// Interface through which COM clients reach the component, identified by its fixed Guid.
    /// Reordering or changing its members changes the layout that early-bound COM clients compiled
    /// against.
    /// </summary>
    [ComVisible(true)]
    [Guid("2D2FD609-4514-487C-A48D-57500CC21D30")]
    public interface IKIgPgrup
    {
        // Metodos  genericos 
        void Set_Appserver(System.String valueA, System.String valueB);
        /// <summary>
        /// p_data_in must be an object array, because it is cast to one before forwarding. A return
        /// value other than zero is treated as a failed login by InicializaServer.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);

        // Metodos especificos
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(System.String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, System.String pStParams, System.String pStTipUsua, System.String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KIgPgrupBD.KIgPgrup")]
    [ComVisible(true)]
    [Guid("0FBF27D5-27E5-4EC8-9498-633D110E5497")]

    // Metodos  genericos 
    public class KIgPgrup : IKIgPgrup, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs. Any call made before then dereferences null, and
        /// the generic catch reports it as a COMException that starts with
        /// "System.NullReferenceException".
        /// </summary>
        KIgPgrupBD.ServiceReference.IAppServerWcf com;

        /// <summary>
        /// The last login input, replayed by InicializaServer when a reconnect is needed.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the outputs of a replayed login. Only g_Txterror is read afterwards, to build
        /// the exception message when the re-login fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Endpoint values from the last Set_Appserver call, passed back into it on reconnect.
        /// </summary>
        string g_valueA;
        string g_valueB;

        /// <summary>
        /// A null result from the service is returned as DBNull.Value, which COM interop hands to
        /// the client as a null variant.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object key;
            // A timeout builds its message by joining the exception type name directly to
            // MensajeSesionExpirada, giving for example "System.TimeoutExceptionSu Sesión ha
            // expirado…", with no separator between the two.
            try { key = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); if (key == null) { return System.DBNull.Value; } else { return key; } }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); key = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); if (key == null) { return System.DBNull.Value; } else { return key; } }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Normalises the arguments before forwarding. CommandText null becomes "". For Params, an
        /// object[] is passed through as is, DBNull becomes [""], and any other value x is wrapped
        /// as [x].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] arrParams;
            object ret;

            if (CommandText == null) CommandText = "";
            // Replacing DBNull with "" sends it down the wrapping branch, so the service receives
            // a one-element array rather than a null.
            if (Params is System.DBNull) Params = "";
            if (Params is object[] && !(Params is System.DBNull))
            {
                arrParams = (object[])Params;
            }
            else{
                arrParams = new object[1];
                arrParams[0] = Params;    
            }

            // After a successful call, Params is reset to "". The COM caller therefore never sees
            // the array the service wrote back into arrParams.
            try { ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData); Params = ""; return ret; }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData); Params = ""; return ret; }            
            catch (TimeoutException e){ throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Data must be an object[] or DBNull. The cast runs outside the try, so any other type
        /// throws InvalidCastException directly to the caller instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;

            if (!(Data is System.DBNull))
                arrData = (object[])Data;
            else
            {
                arrData = new object[1];
                arrData[0] = "";
            }

            try { return com.AS_DataRequest(ProviderName, arrData); }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); return com.AS_DataRequest(ProviderName, arrData); }            
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Takes no arguments, so on a reconnect the retry simply repeats the call.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try { return com.AS_GetProviderNames(); }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); return com.AS_GetProviderNames(); }                        
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try { return com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); return com.AS_GetParams(ProviderName, ref OwnerData); }          
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try { return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }                        
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Params and OwnerData are passed by reference both to the first call and to the retry.
        /// Whatever the service writes into them is what the COM caller sees.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try { com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }                        
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Unlike the other methods, it does not reconnect or retry. Every exception becomes a
        /// COMException carrying only its message, so a re-login failure inside InicializaServer
        /// reaches the caller as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            int ret;
            try
            {
                // The input is stored before the cast and the call. A later reconnect therefore
                // replays the most recent input, even when that login attempt failed.
                g_data_in = p_data_in;
                object[] inData = (object[])p_data_in;
                object[] outData;
                ret = com.ProgramLogin(inData, out outData, out p_txtError);
                p_data_out = outData;
                return ret;
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { if (((IClientChannel)com).State == CommunicationState.Opened) { throw new COMException(e.Message); } else { throw new COMException(e.Message); }} catch (TimeoutException e) { throw new COMException(e.Message); } catch (Exception e) { throw new COMException(e.Message); }
         }

        /// <summary>
        /// A DBNull input becomes [""], the same substitution AS_DataRequest uses. Any other
        /// non-array value throws InvalidCastException outside the try.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrDataIN;
            object[] arrDataOUT;
            int ret;
            if (pDataIN is System.DBNull)
            {
                arrDataIN = new object[1];
                arrDataIN[0] = "";
            }
            else arrDataIN = (object[])pDataIN;
            try { ret = com.Generic(arrDataIN, out arrDataOUT); pDataOUT = arrDataOUT; return ret; }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); ret = com.Generic(arrDataIN, out arrDataOUT); pDataOUT = arrDataOUT; return ret; }            
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        //Propias de la aplicacion
        public System.DateTime BuscarFechaServidor()
        {
            // Returns the service's DateTime unchanged.
            try { return com.BuscarFechaServidor(); }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); return com.BuscarFechaServidor(); }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        public void ActualizarSalidas(System.String pStCodProg)
        {
            try { com.ActualizarSalidas(pStCodProg); }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); com.ActualizarSalidas(pStCodProg); }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        /// <summary>
        /// The cast sits inside the try, so an input that is not an array surfaces as a
        /// COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, System.String pStParams, System.String pStTipUsua, System.String pStCodUsua, out object pDataOUT)
        {
            object[] Programas;
            object[] arrDataOUT;
            try
            {
                Programas = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(Programas, pStParams, pStTipUsua, pStCodUsua, out arrDataOUT); 
                pDataOUT = arrDataOUT;
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); 
                // The retry recasts the input and assigns pDataOUT again, because the out
                // parameter must be set on this path too.
                Programas = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(Programas, pStParams, pStTipUsua, pStCodUsua, out arrDataOUT); 
                pDataOUT = arrDataOUT; }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        /// <summary>
        /// Returns the service's integer result. Only the reconnect path repeats the cast before
        /// calling again.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            object[] arrDataIN;
            try
            {
                arrDataIN = (object[])pDataIN;
                return com.GenerarRMT(arrDataIN); 
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); 
                arrDataIN = (object[])pDataIN;
                return com.GenerarRMT(arrDataIN); }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        /// <summary>
        /// Same cast-and-forward pattern as GenerarRMT, with no result returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            object[] arrDataIN;
            try
            {
                arrDataIN = (object[])pDataIN;
                com.AsignaEmpresa(arrDataIN); 
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); 
                arrDataIN = (object[])pDataIN;
                com.AsignaEmpresa(arrDataIN); 
            }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        /// <summary>
        /// Both out parameters are filled by the service call. The retry sets them again so every
        /// successful path leaves them assigned.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] arrDataIN;
            object[] arrDataOUT;
            int ret;
            try
            {
                arrDataIN = (object[])pDataIN;
                ret = com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT; 
                return ret;
            }
            catch (FaultException e) { throw new COMException(e.Message); }
            catch (CommunicationException e) { InicializaServer(); 
                arrDataIN = (object[])pDataIN;
                ret = com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT; 
                return ret; }
            catch (TimeoutException e) { throw new COMException(e.GetType().FullName + MensajeSesionExpirada); }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        // Metodos  privados

        private string MensajeSesionExpirada = "Su Sesión ha expirado, por favor ingrese nuevamente";

        /// <summary>
        /// Public parameterless constructor that COM uses to create the object. It leaves `com`
        /// null until Set_Appserver is called.
        /// </summary>
        public KIgPgrup()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored endpoint values, then replays the stored login. It
        /// returns normally only when the login code is 0, and only then do callers retry their
        /// operation.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // A non-zero login code raises a COMException whose message is the server's error
            // text. This cuts short the caller's retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the values first, so InicializaServer can later rebuild the same connection.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // The channel being replaced, often faulted after a connection failure, is aborted so
            // it is not left open.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }

            // The new channel comes from the wrapper's Channel property, built with the same two
            // values that were stored above.
            com = new KactusDiscovery.ServiceWrapper<KIgPgrupBD.ServiceReference.IAppServerWcf>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Releases the channel if one was created.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
                // Channels in any other state are closed normally.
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
