/*
 * Exposes a WCF service to COM clients. Each method reshapes its variant arguments into the arrays
 * the IKGnGfidiWCF contract expects, calls the channel in com, and turns failures into
 * COMException. Set_Appserver must run first to build the channel, then ProgramLogin, whose input
 * is kept in g_data_in. On a CommunicationException several methods call InicializaServer, which
 * reuses the stored server, service and login data to rebuild the channel, log in again and repeat
 * the call once. Dispose closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;

using KactusDiscovery;
using KGnGfidiBD.ServiceReference;

namespace KGnGfidiBD
{
/// <summary>
/// One instance holds one channel and one login, and the contract requires a session, so every call
/// on an instance goes through that same session.
/// </summary>
[ComVisible(true)]
[Guid("141630E8-1A14-4249-9C5B-3192145688AD")]
[ClassInterface(ClassInterfaceType.AutoDual)]
[ProgId("KGnGfidiBD.KGnGfidi")]
public class KGnGfidi : IKGnGfidi, Midas.IAppServer, IDisposable
{

    /// <summary>
    /// Null until Set_Appserver runs; each reconnect aborts the old channel and stores a new one
    /// here.
    /// </summary>
    private IKGnGfidiWCF com;
    /// <summary>
    /// Last login input, kept so InicializaServer can log in again with the same data.
    /// </summary>
    private object g_data_in;
    private object g_data_out;
    /// <summary>
    /// Error text of the latest login; it becomes the COMException message when a relogin made by
    /// InicializaServer fails.
    /// </summary>
    private string g_Txterror;
    /// <summary>
    /// Server and service names from the last Set_Appserver call, reused to rebuild the channel.
    /// </summary>
    private string g_Servidor;
    private string g_Servicio;

    #region IAppServer Members
    /// <summary>
    /// Spanish user-facing text asking the user to log in again after inactivity, appended after
    /// the exception type name when a timeout or lost connection is reported.
    /// </summary>
    private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

    /// <summary>
    /// Retries once after a CommunicationException: reconnect, log in again, repeat the call. If the
    /// retry fails, its exception leaves the method without conversion to COMException. A timeout is
    /// raised, not retried: the server may already have applied the deltas.
    /// </summary>
    public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
    {

        try
        {
            object l_return = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

            // A null result is returned as DBNull.Value, which COM interop marshals as a null
            // variant rather than an empty one.
            if (l_return == null)
                return (System.DBNull.Value);

            return (l_return);

        }
        catch (FaultException e)
        {
            // FaultException derives from CommunicationException and is caught first, so service
            // faults are never retried; only their message is passed on.
            throw new COMException(e.Message);
        }
        catch (CommunicationException)
        {
            // If the relogin fails, InicializaServer throws COMException from inside this handler
            // and the retry never runs.
            InicializaServer();

            object l_return = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

            if (l_return == null)
                return (System.DBNull.Value);

            return (l_return);
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + Message);
        }
        catch (Exception e2)
        {
            // Any other failure, such as a NullReferenceException when no channel exists yet, is
            // reported with its full type name prefixed.
            throw new COMException(e2.GetType().FullName + e2.Message);
        }
    }

    public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
    {
        // A null CommandText is sent as an empty string.
        if (CommandText == null)
            CommandText = "";

        // A DBNull Params becomes an empty string, which the next step wraps as [""].
        if (Params is System.DBNull)
            Params = "";

        object[] l_param;

        // Arrays pass through as they are; any other single value is wrapped, so an int 5 is sent
        // as [5], because the contract takes object[].
        if ((Params is object[]) && (!(Params is System.DBNull)))
            l_param = (object[])Params;
        else
        {
            l_param = new object[1];
            l_param[0] = Params;
        }

        try
        {
            object l_return = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_param, ref OwnerData);
            // Params is reset to an empty string after the call, so any values the service returns
            // in l_param are not copied back to the caller.
            Params = "";

            return (l_return);
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException)
        {
            InicializaServer();

            // The retry runs inside the catch block, so its exceptions skip the sibling handlers
            // and reach COM unconverted.
            object l_return = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_param, ref OwnerData);
            Params = "";

            return (l_return);
        }
        catch (TimeoutException)
        {
            // A timeout is also retried here after reconnecting; every other AS_ method raises it
            // instead.
            InicializaServer();

            object l_return = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_param, ref OwnerData);
            Params = "";

            return (l_return);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + e.Message);
        }
    }

    public object AS_DataRequest(string ProviderName, object Data)
    {
        object[] l_data;

        // Any non-DBNull Data must already be an object[]; the cast sits before the try, so an
        // InvalidCastException reaches COM unconverted.
        if (!(Data is System.DBNull))
            l_data = (object[])Data;
        else
        {
            // DBNull is sent as [""].
            l_data = new object[1];
            l_data[0] = "";

        }

        try
        {
            return com.AS_DataRequest(ProviderName, l_data);
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException)
        {
            InicializaServer();

            return com.AS_DataRequest(ProviderName, l_data);
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + Message);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + e.Message);
        }
    }

    public object AS_GetProviderNames()
    {
        try
        {
            return com.AS_GetProviderNames();
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException)
        {
            // Same single retry after reconnecting; a second communication failure propagates
            // unconverted.
            InicializaServer();

            return com.AS_GetProviderNames();
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + Message);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + e.Message);
        }
    }

    public object AS_GetParams(string ProviderName, ref object OwnerData)
    {
        try
        {
            return com.AS_GetParams(ProviderName, ref OwnerData);
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException)
        {
            InicializaServer();

            return com.AS_GetParams(ProviderName, ref OwnerData);
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + Message);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + e.Message);
        }
    }

    public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
    {
        try
        {
            return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException)
        {
            InicializaServer();

            return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + Message);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + e.Message);
        }
    }

    public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
    {
        try
        {
            com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException e2)
        {
            // Unlike the other AS_ methods, a lost connection here is not retried but raised with
            // its message.
            throw new COMException(e2.Message);
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + Message);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + e.Message);
        }
    }

    #endregion


    /// <summary>
    /// Parameterless so COM can create the object; no channel exists until Set_Appserver is called.
    /// </summary>
    public KGnGfidi()
    {
    }

    #region IKGnGfidi Members

    /// <summary>
    /// Order matters: a new channel first, then a login on it with the stored g_data_in. A login
    /// result of 1 (refused) or 0 (connection or timeout error) is raised with its error text.
    /// </summary>
    private void InicializaServer()
    {
        Set_Appserver(g_Servidor, g_Servicio);

        // The call overwrites g_data_out and g_Txterror, and because the check is <= 1, a negative
        // login result also counts as failure.
        if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) <= 1)
            throw new COMException(g_Txterror);
    }

    /// <summary>
    /// Aborts the previous channel, if any, and replaces it.
    /// </summary>
    public void Set_Appserver(string pStServidor, string pStServicio)
    {
        // Stored before the channel is built so InicializaServer can repeat this call with the
        // same names.
        g_Servidor = pStServidor;
        g_Servicio = pStServicio;

        // Abort drops the channel at once without a close handshake, so it works even when the
        // channel is faulted.
        if (com != null)
            ((IClientChannel)com).Abort();

        // No handler here: if building the wrapper throws, the exception reaches the caller and
        // com still refers to the aborted channel.
        com = new ServiceWrapper<IKGnGfidiWCF>(pStServidor, pStServicio).Channel;
    }

    public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
    {
        object[] l_result;

        try
        {
            // Stored before the cast and the call, so even a failed login leaves this input for
            // later reconnects.
            g_data_in = p_data_in;

            // Input must be an object[]; any other type throws InvalidCastException, which the
            // last handler converts to COMException.
            object[] data_in = (object[])p_data_in;

            int l_return = com.ProgramLogin(data_in, out l_result, out p_txtError);
            p_data_out = l_result;

            return l_return;
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException e2)
        {
            // Communication and timeout failures are not thrown but returned as 0, with the
            // message in p_txtError and a boxed 0 in p_data_out.
            p_data_out = 0;
            p_txtError = e2.Message;
            return 0;
        }
        catch (TimeoutException e3)
        {
            p_data_out = 0;
            p_txtError = e3.Message;
            return 0;
        }
        catch (Exception e)
        {
            throw new COMException(e.Message);
        }
    }

    public int Generic(object pDataIN, out object pDataOUT)
    {
        object[] l_data;

        // DBNull input is sent as [""]; any other non-array value fails the cast below, which sits
        // outside the try, so the error reaches COM unconverted.
        if (pDataIN is System.DBNull)
        {
            l_data = new object[1];
            l_data[0] = "";
        }
        else
            l_data = (object[])pDataIN;

        try
        {
            object[] Result;
            int l_return = com.Generic(l_data, out Result);
            pDataOUT = Result;

            return l_return;
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException e2)
        {
            // No retry: a lost connection is reported with the inactivity text, and the caller
            // must call Set_Appserver and ProgramLogin again.
            throw new COMException(e2.GetType().FullName + Message);
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + Message);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + e.Message);
        }
    }

    public DateTime BuscarFechaServidor()
    {
        try
        {
            return com.BuscarFechaServidor();
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException e2)
        {
            // Like the other methods up to AsignaEmpresa, a lost connection is not retried; the
            // message is the type name, two spaces, then Message.
            throw new COMException(e2.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + "  " + e.Message);
        }
    }

    public void ActualizarSalidas(string pStCodProg)
    {
        try
        {
            com.ActualizarSalidas(pStCodProg);
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException e2)
        {
            throw new COMException(e2.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + "  " + e.Message);
        }
    }

    public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
    {
        try
        {
            // The cast sits inside the try, so a non-array argument comes back as a COMException
            // naming InvalidCastException.
            object[] arrPrograma = (object[])pArrPrograma;

            object[] Result;
            com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out Result);
            pDataOUT = Result;
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException e2)
        {
            throw new COMException(e2.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + "  " + e.Message);
        }
    }

    public int GenerarRMT(object pDataIN)
    {
        try
        {
            // A non-array input fails here inside the try and is reported as a COMException.
            object[] l_data = (object[])pDataIN;

            return com.GenerarRMT(l_data);
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException e2)
        {
            throw new COMException(e2.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + "  " + e.Message);
        }
    }

    public void AsignaEmpresa(object pDataIN)
    {
        try
        {
            // The cast is inside the try, so a wrong argument type reaches COM as COMException.
            object[] l_changes = (object[])pDataIN;
            com.AsignaEmpresa(l_changes);
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException e2)
        {
            throw new COMException(e2.GetType().FullName + "  " + Message);
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + "  " + e.Message);
        }
    }

    /// <summary>
    /// Retries once after a reconnect and fresh login, like AS_ApplyUpdates, and like it raises a
    /// timeout. The retry runs outside any handler, so its exceptions reach COM unconverted.
    /// </summary>
    public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
    {
        try
        {

            object[] data_in = (object[])pDataIN;

            object[] Result;
            // pStError is assigned only by the service call; every failure path throws instead of
            // setting it.
            int l_return = com.EjecutarSQL(data_in, out Result, out pStError);
            pDataOUT = Result;

            return l_return;
        }
        catch (FaultException e1)
        {
            throw new COMException(e1.Message);
        }
        catch (CommunicationException)
        {
            InicializaServer();

            // Cast again because data_in from the try block is out of scope here; a non-array
            // input would already have failed before the first call.
            object[] data_in = (object[])pDataIN;

            object[] Result;
            int l_return = com.EjecutarSQL(data_in, out Result, out pStError);
            pDataOUT = Result;

            return l_return;
        }
        catch (TimeoutException e3)
        {
            throw new COMException(e3.GetType().FullName + "  " + Message);
        }
        catch (Exception e)
        {
            throw new COMException(e.GetType().FullName + "  " + e.Message);
        }

    }



    private void OnChannelFaulted(object sender, EventArgs e)
    {
        
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
        if (com != null)
        {
            // A faulted channel is aborted, because Close on a faulted channel throws; otherwise
            // Close ends the session normally.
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

    #endregion
}
}
