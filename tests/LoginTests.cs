using System.Net;
using System.Net.Sockets;
using KGnGfidiBD;
using Xunit;

namespace KGnGfidiBD.Tests
{
public class LoginTests
{
    [Fact]
    public void ProgramLogin_ServerUnreachable_ReturnsZeroWithTheError()
    {
        TcpListener l_listener = new TcpListener(IPAddress.Loopback, 0);
        l_listener.Start();
        int l_port = ((IPEndPoint)l_listener.LocalEndpoint).Port;
        l_listener.Stop();

        using (KGnGfidi l_kgn = new KGnGfidi())
        {
            l_kgn.Set_Appserver("127.0.0.1:" + l_port, "KGnGfidiWCF");

            object l_out;
            string l_error;
            Assert.Equal(0, l_kgn.ProgramLogin(new object[] { "demo", "secret" }, out l_out, out l_error));
            Assert.Equal(0, l_out);
            Assert.Contains("127.0.0.1:" + l_port, l_error);
        }
    }
}
}
