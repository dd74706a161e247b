using System.ServiceModel;

namespace KactusDiscovery
{
/// <summary>
/// Opens a channel of contract T to the service pStServicio on the server pStServidor (host and
/// port), over net.tcp without security.
/// </summary>
public class ServiceWrapper<T>
{
    public T Channel { get; private set; }

    public ServiceWrapper(string pStServidor, string pStServicio)
    {
        ChannelFactory<T> l_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + pStServidor + "/" + pStServicio));

        Channel = l_factory.CreateChannel();
    }
}
}
