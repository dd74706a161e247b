using System.ServiceModel;

namespace KactusDiscovery
{
/// <summary>
/// Opens a channel of contract T to the service valueB on the server valueA (host and port),
/// over net.tcp without security.
/// </summary>
public class ServiceWrapper<T>
{
    public T Channel { get; private set; }

    public ServiceWrapper(string valueA, string valueB)
    {
        ChannelFactory<T> l_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));

        Channel = l_factory.CreateChannel();
    }
}
}
