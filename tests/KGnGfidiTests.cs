/*
 * Each test takes a logged-in KGnGfidi from the shared fixture, calls one group of its methods and
 * compares the result with the echo the server builds: the operation's name followed by the
 * arguments that reached it. Operations that return nothing are checked through the line the
 * server prints, read with SiguienteLinea. Other tests cover the conversions made on the way
 * (DBNull, null text, non-array input), server faults raised as COMException, Dispose, and a
 * server restart. The restart test stops and starts the shared process, and Inicia reuses the same
 * Puerto, so later tests can still connect.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KGnGfidiBD;
using Xunit;

namespace KGnGfidiBD.Tests
{
/// <summary>
/// The calls of KGnGfidi, made as a COM client makes them, against the stand-in application
/// server, which hands back the operation's name and the arguments that reached it.
/// </summary>
[Collection("AppServer")]
public class KGnGfidiTests
{
    /// <summary>
    /// The end of the message KGnGfidi raises when a call is lost to a timeout or a dropped
    /// connection; tests check only the ending.
    /// </summary>
    private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

    private readonly AppServerFixture g_server;

    public KGnGfidiTests(AppServerFixture pServer)
    {
        g_server = pServer;
    }

    /// <summary>
    /// AS_GetProviderNames returns a plain string because the server returns only the first element
    /// of its echo.
    /// </summary>
    [Fact]
    public void ReadThroughProviders()
    {
        using (KGnGfidi l_kgn = g_server.Ingresa())
        {
            object l_owner = "o";
            Assert.Equal("AS_GetProviderNames", l_kgn.AS_GetProviderNames());
            Assert.Equal(new object[] { "AS_GetParams", "dsp", "o" }, l_kgn.AS_GetParams("dsp", ref l_owner));
            Assert.Equal(new object[] { "AS_RowRequest", "dsp", "fila", 3, "o" }, l_kgn.AS_RowRequest("dsp", "fila", 3, ref l_owner));
            Assert.Equal(new object[] { "AS_DataRequest", "dsp", new object[] { "x" } }, l_kgn.AS_DataRequest("dsp", new object[] { "x" }));
            // OwnerData comes back unchanged because none of these server operations assigns it.
            Assert.Equal("o", l_owner);
        }
    }

    /// <summary>
    /// Three shapes of Params are sent: an array arrives as it is, a single value arrives wrapped
    /// in a one-element array, and DBNull arrives as an array holding one empty string; l_llegan
    /// holds what the server sees for each.
    /// </summary>
    [Fact]
    public void AS_GetRecords_SendsParamsAsAnArrayAndGivesBackEmpty()
    {
        using (KGnGfidi l_kgn = g_server.Ingresa())
        {
            int l_recsOut;
            object l_owner = "o";
            object[][] l_llegan = { new object[] { 1, "a" }, new object[] { "v" }, new object[] { "" } };
            object[] l_params = { new object[] { 1, "a" }, "v", DBNull.Value };

            for (int i = 0; i < l_params.Length; i++)
            {
                object l_param = l_params[i];
                // CommandText is null here, yet the expected echo holds "", so null arrives as an
                // empty string.
                object l_records = l_kgn.AS_GetRecords("dsp", -1, out l_recsOut, 0, null, ref l_param, ref l_owner);

                Assert.Equal(new object[] { "AS_GetRecords", "dsp", -1, 0, "", l_llegan[i], "o" }, l_records);
                // The server sets RecsOut to the length of the Params array it received, so 2 for
                // {1, "a"} and 1 for the other two.
                Assert.Equal(l_llegan[i].Length, l_recsOut);
                // After every call the caller's Params variable is left as "", whatever was passed
                // in.
                Assert.Equal("", l_param);
            }
        }
    }

    [Fact]
    public void DataRequestAndGeneric_SendDBNullAsEmptyAndRejectNonArrays()
    {
        using (KGnGfidi l_kgn = g_server.Ingresa())
        {
            object l_out;
            // DBNull data arrives as {""}, as with AS_GetRecords' Params, so Generic's count is 1.
            Assert.Equal(new object[] { "AS_DataRequest", "dsp", new object[] { "" } }, l_kgn.AS_DataRequest("dsp", DBNull.Value));
            Assert.Equal(1, l_kgn.Generic(DBNull.Value, out l_out));
            Assert.Equal(new object[] { "Generic", new object[] { "" } }, l_out);

            // A plain string, which AS_GetRecords wraps, is refused by these two calls with
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => l_kgn.AS_DataRequest("dsp", "x"));
            Assert.Throws<InvalidCastException>(() => l_kgn.Generic("x", out l_out));
        }
    }

    [Fact]
    public void WriteThroughProviders()
    {
        using (KGnGfidi l_kgn = g_server.Ingresa())
        {
            int l_errorCount;
            object l_owner = "o";
            // The server returns null, which reaches the caller as DBNull.Value, and its echo
            // replaces OwnerData.
            Assert.Equal(DBNull.Value, l_kgn.AS_ApplyUpdates("dsp", "delta", 5, out l_errorCount, ref l_owner));
            Assert.Equal(0, l_errorCount);
            Assert.Equal(new object[] { "AS_ApplyUpdates", "dsp", "delta", 5, "o" }, l_owner);

            object l_params = "p";
            l_owner = "o";
            l_kgn.AS_Execute("dsp", "DELETE", ref l_params, ref l_owner);
            // AS_Execute returns nothing, so the check reads the server's output line, where the
            // echo is joined with spaces.
            Assert.Equal("AS_Execute dsp DELETE p o", g_server.SiguienteLinea());
        }
    }

    [Fact]
    public void Generic()
    {
        using (KGnGfidi l_kgn = g_server.Ingresa())
        {
            object l_out;
            Assert.Equal(2, l_kgn.Generic(new object[] { "a", "b" }, out l_out));
            Assert.Equal(new object[] { "Generic", new object[] { "a", "b" } }, l_out);
        }
    }

    [Fact]
    public void BuscarFechaServidor()
    {
        using (KGnGfidi l_kgn = g_server.Ingresa())
        {
            // The server returns its own DateTime.Now, so a minute either way leaves room for the
            // call's duration.
            Assert.InRange(l_kgn.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }
    }

    [Fact]
    public void BuscarPathProgramaArreglo()
    {
        using (KGnGfidi l_kgn = g_server.Ingresa())
        {
            object l_out;
            l_kgn.BuscarPathProgramaArreglo(new object[] { "P1" }, "par", "T", "U", out l_out);
            Assert.Equal(new object[] { "BuscarPathProgramaArreglo", new object[] { "P1" }, "par", "T", "U" }, l_out);
        }
    }

    [Fact]
    public void ActualizarSalidasAndAsignaEmpresa()
    {
        using (KGnGfidi l_kgn = g_server.Ingresa())
        {
            l_kgn.ActualizarSalidas("NOM001");
            Assert.Equal("ActualizarSalidas NOM001", g_server.SiguienteLinea());

            l_kgn.AsignaEmpresa(new object[] { "01", 2 });
            // The server's output prints an array argument in braces with its items joined by
            // commas.
            Assert.Equal("AsignaEmpresa {01, 2}", g_server.SiguienteLinea());
        }
    }

    [Fact]
    public void GenerarRMT_CountsTheInputAndRejectsNonArrays()
    {
        using (KGnGfidi l_kgn = g_server.Ingresa())
        {
            Assert.Equal(3, l_kgn.GenerarRMT(new object[] { 1, 2, 3 }));
            // Here a non-array is refused with COMException, unlike AS_DataRequest and Generic
            // above.
            Assert.Throws<COMException>(() => l_kgn.GenerarRMT("x"));
        }
    }

    [Fact]
    public void EjecutarSQL()
    {
        using (KGnGfidi l_kgn = g_server.Ingresa())
        {
            object l_out;
            string l_error;
            // The server returns the input's length, 1 for this one-element array.
            Assert.Equal(1, l_kgn.EjecutarSQL(new object[] { "SELECT 1" }, out l_out, out l_error));
            Assert.Equal(new object[] { "EjecutarSQL", new object[] { "SELECT 1" } }, l_out);
        }
    }

    [Fact]
    public void ServerFault_ReachesComWithItsText()
    {
        // Conecta does not log in, so the server faults the call, and the COMException carries the
        // fault's text unchanged.
        using (KGnGfidi l_kgn = g_server.Conecta())
        {
            COMException l_error = Assert.Throws<COMException>(() => l_kgn.BuscarFechaServidor());
            Assert.Equal("La sesion no ha iniciado: llame primero a ProgramLogin (BuscarFechaServidor)", l_error.Message);
        }
    }

    [Fact]
    public void Dispose_ClosesAnOpenChannel()
    {
        KGnGfidi l_kgn = g_server.Ingresa();
        l_kgn.Dispose();

        // After Dispose, calls fail with a COMException whose message names
        // ObjectDisposedException.
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => l_kgn.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void LostConnection_RetryingCallsLogInAgainAndOthersRaise()
    {
        // Both clients log in to the process that is restarted below.
        KGnGfidi l_noReintenta = g_server.Ingresa();
        KGnGfidi l_reintenta = g_server.Ingresa();

        // A write whose reply times out may have been applied: it raises and is not sent again.
        int l_errorCount;
        object l_owner = "o";
        ((IContextChannel)typeof(KGnGfidi).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l_reintenta)).OperationTimeout = TimeSpan.FromSeconds(1);
        Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => l_reintenta.AS_ApplyUpdates("dsp", "lento", 5, out l_errorCount, ref l_owner)).Message);

        // The new process starts with no logged-in sessions, and both clients' connections to the
        // old process are gone.
        g_server.Detiene();
        g_server.Inicia();

        object l_out;
        // Generic and AS_Execute on the other client both raise after the restart.
        Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => l_noReintenta.Generic(new object[] { "a" }, out l_out)).Message);
        object l_params = "p";
        Assert.Throws<COMException>(() => l_noReintenta.AS_Execute("dsp", "DELETE", ref l_params, ref l_owner));
        l_noReintenta.Dispose();

        string l_error;
        // The new process faults any operation before ProgramLogin, so a successful EjecutarSQL
        // shows this client reached a logged-in session again.
        Assert.Equal(1, l_reintenta.EjecutarSQL(new object[] { "SELECT 1" }, out l_out, out l_error));
        Assert.Equal(new object[] { "EjecutarSQL", new object[] { "SELECT 1" } }, l_out);
        l_reintenta.Dispose();
    }
}
}
