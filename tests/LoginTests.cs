/*
 * Checks ProgramLogin's result codes. The right password gives 2 with the user name back, a wrong
 * one gives 1 with the server's message, and an address where nothing listens gives 0 with an
 * error naming that address.
 */
using KGnGfidiBD;
using Xunit;

namespace KGnGfidiBD.Tests
{
[Collection("AppServer")]
public class LoginTests
{
    private readonly AppServerFixture g_server;

    public LoginTests(AppServerFixture pServer)
    {
        g_server = pServer;
    }

    [Fact]
    public void ProgramLogin_RightAndWrongPassword()
    {
        int l_resultado;
        object l_out;
        string l_error;

        // Each login gets its own KGnGfidi, disposed when its using block ends.
        using (g_server.Ingresa(AppServerFixture.Clave, out l_resultado, out l_out, out l_error))
        {
            Assert.Equal(2, l_resultado);
            Assert.Equal(new object[] { AppServerFixture.Usuario }, l_out);
        }

        using (g_server.Ingresa("wrong", out l_resultado, out l_out, out l_error))
        {
            Assert.Equal(1, l_resultado);
            Assert.Equal("Usuario o clave no validos", l_error);
        }
    }

    [Fact]
    public void ProgramLogin_ServerUnreachable_ReturnsZeroWithTheError()
    {
        // PuertoLibre stops its listener before returning, so normally nothing listens on this
        // port and the connection fails.
        int l_port = AppServerFixture.PuertoLibre();

        using (KGnGfidi l_kgn = new KGnGfidi())
        {
            l_kgn.Set_Appserver("127.0.0.1:" + l_port, "KGnGfidiWCF");

            object l_out;
            string l_error;
            Assert.Equal(0, l_kgn.ProgramLogin(new object[] { "demo", "secret" }, out l_out, out l_error));
            // On this failure the data output is 0, not null.
            Assert.Equal(0, l_out);
            Assert.Contains("127.0.0.1:" + l_port, l_error);
        }
    }
}
}
