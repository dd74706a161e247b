// Stand-in for the application server that KGnGfidi talks to, which can't be had here. It does no
// ERP work: it logs a session in on the user and password of its command line and hands back what
// reached it. Runs under Mono: mono AppServer.exe <port> <user> <password>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Xml;

using KGnGfidiBD.ServiceReference;

namespace AppServer
{
[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
public class KGnGfidiWCF : IKGnGfidiWCF
{
    public static string Usuario;
    public static string Clave;

    private bool g_logueado;

    public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
        pDataOUT = null;
        pStError = "";

        if (pDataIN.Length < 2 || !Usuario.Equals(pDataIN[0]) || !Clave.Equals(pDataIN[1]))
        {
            pStError = "Usuario o clave no validos";
            return 1;
        }

        g_logueado = true;
        pDataOUT = new object[] { Usuario };
        return 2;
    }

    /// <summary>
    /// Faults the call unless this session has logged in, then gives back the operation's name
    /// followed by the arguments as received.
    /// </summary>
    private object[] Eco(string pOperacion, params object[] pArgs)
    {
        if (!g_logueado)
            throw new FaultException("La sesion no ha iniciado: llame primero a ProgramLogin (" + pOperacion + ")");

        return new object[] { pOperacion }.Concat(pArgs).ToArray();
    }

    private void Escribe(object[] pEco)
    {
        Console.WriteLine(string.Join(" ", pEco.Select(a => a is object[] ? "{" + string.Join(", ", (object[])a) + "}" : Convert.ToString(a))));
    }

    public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
    {
        OwnerData = Eco("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
        ErrorCount = 0;

        // A delta of "lento" is applied slowly, so that the client's timeout passes first.
        if ("lento".Equals(Delta))
            Thread.Sleep(3000);

        return null;
    }

    public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
    {
        RecsOut = Params.Length;
        return Eco("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
    }

    public object AS_DataRequest(string ProviderName, object[] Data)
    {
        return Eco("AS_DataRequest", ProviderName, Data);
    }

    /// <summary>
    /// The contract names no known type here, so the answer is the operation's name as text.
    /// </summary>
    public object AS_GetProviderNames()
    {
        return Eco("AS_GetProviderNames")[0];
    }

    public object AS_GetParams(string ProviderName, ref object OwnerData)
    {
        return Eco("AS_GetParams", ProviderName, OwnerData);
    }

    public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
    {
        return Eco("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
    }

    public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
    {
        Escribe(Eco("AS_Execute", ProviderName, CommandText, Params, OwnerData));
    }

    public int Generic(object[] pDataIN, out object[] pDataOUT)
    {
        pDataOUT = Eco("Generic", (object)pDataIN);
        return pDataIN.Length;
    }

    public DateTime BuscarFechaServidor()
    {
        Eco("BuscarFechaServidor");
        return DateTime.Now;
    }

    public void ActualizarSalidas(string pStCodProg)
    {
        Escribe(Eco("ActualizarSalidas", pStCodProg));
    }

    public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
    {
        pDataOUT = Eco("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
    }

    public int GenerarRMT(object[] pDataIN)
    {
        Eco("GenerarRMT", (object)pDataIN);
        return pDataIN.Length;
    }

    public void AsignaEmpresa(object[] pDataIN)
    {
        Escribe(Eco("AsignaEmpresa", (object)pDataIN));
    }

    public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
    {
        pDataOUT = Eco("EjecutarSQL", (object)pDataIN);
        pStError = "";
        return pDataIN.Length;
    }
}

/// <summary>
/// Mono ignores [ServiceKnownType] on synchronous operations: the serializer gets the operation's
/// known types here.
/// </summary>
public class SerializadorConTipos : DataContractSerializerOperationBehavior
{
    private OperationDescription g_operacion;

    public SerializadorConTipos(OperationDescription pOperacion) : base(pOperacion)
    {
        g_operacion = pOperacion;
    }

    public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
    {
        return new DataContractSerializer(type, name, ns, g_operacion.KnownTypes);
    }

    public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
    {
        return new DataContractSerializer(type, name, ns, g_operacion.KnownTypes);
    }
}

/// <summary>
/// Mono's replies, faults among them, lack the RelatesTo header that the .NET client needs.
/// </summary>
public class RelatesToInspector : IDispatchMessageInspector, IEndpointBehavior
{
    public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
    {
        return request.Headers.MessageId;
    }

    public void BeforeSendReply(ref Message reply, object correlationState)
    {
        if (reply != null && reply.Headers.RelatesTo == null)
            reply.Headers.RelatesTo = (UniqueId)correlationState;
    }

    public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
    {
        endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
    }

    public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
    public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
    public void Validate(ServiceEndpoint endpoint) { }
}

public static class Program
{
    public static void Main(string[] args)
    {
        KGnGfidiWCF.Usuario = args[1];
        KGnGfidiWCF.Clave = args[2];

        string l_direccion = "net.tcp://127.0.0.1:" + args[0] + "/KGnGfidiWCF";
        ServiceHost l_host = new ServiceHost(typeof(KGnGfidiWCF));
        ServiceEndpoint l_endpoint = l_host.AddServiceEndpoint(typeof(IKGnGfidiWCF), new NetTcpBinding(SecurityMode.None), l_direccion);

        foreach (OperationDescription l_operacion in l_endpoint.Contract.Operations)
        {
            l_operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
            l_operacion.Behaviors.Add(new SerializadorConTipos(l_operacion));
        }
        l_endpoint.Behaviors.Add(new RelatesToInspector());

        l_host.Open();
        Console.WriteLine("Escuchando en " + l_direccion);

        Thread.Sleep(Timeout.Infinite);
    }
}
}
