using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using KGnGfidiBD;
using Xunit;

namespace KGnGfidiBD.Tests
{
[CollectionDefinition("AppServer")]
public class AppServerCollection : ICollectionFixture<AppServerFixture>
{
}

/// <summary>
/// Runs the stand-in application server under mono on a free port of 127.0.0.1 for the tests of
/// the "AppServer" collection, and keeps the lines it writes.
/// </summary>
public class AppServerFixture : IDisposable
{
    public const string Usuario = "demo";
    public const string Clave = "secret";

    public readonly int Puerto = PuertoLibre();
    private BlockingCollection<string> g_lineas;
    private Process g_proceso;

    public AppServerFixture()
    {
        Inicia();
    }

    public static int PuertoLibre()
    {
        TcpListener l_listener = new TcpListener(IPAddress.Loopback, 0);
        l_listener.Start();
        int l_port = ((IPEndPoint)l_listener.LocalEndpoint).Port;
        l_listener.Stop();

        return l_port;
    }

    public void Inicia()
    {
        string l_exe = typeof(AppServerFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "AppServer").Value;
        ProcessStartInfo l_info = new ProcessStartInfo("mono", "\"" + l_exe + "\" " + Puerto + " " + Usuario + " " + Clave);
        l_info.RedirectStandardOutput = true;

        BlockingCollection<string> l_lineas = new BlockingCollection<string>();
        g_lineas = l_lineas;
        g_proceso = Process.Start(l_info);
        g_proceso.OutputDataReceived += (s, e) => { if (e.Data != null) l_lineas.Add(e.Data); };
        g_proceso.BeginOutputReadLine();

        Assert.StartsWith("Escuchando", SiguienteLinea());
    }

    public void Detiene()
    {
        g_proceso.Kill();
        g_proceso.WaitForExit();
    }

    /// <summary>
    /// The next line that the stand-in writes, waiting for it up to 20 seconds.
    /// </summary>
    public string SiguienteLinea()
    {
        string l_linea;
        Assert.True(g_lineas.TryTake(out l_linea, 20000), "the stand-in wrote no line");

        return l_linea;
    }

    /// <summary>
    /// A KGnGfidi connected to the stand-in. Mono's listener drops a connection that arrives while
    /// it is closing the previous session's socket, and the client then waits a minute for the open
    /// to time out: the pause lets that close finish first.
    /// </summary>
    public KGnGfidi Conecta()
    {
        Thread.Sleep(200);

        KGnGfidi l_kgn = new KGnGfidi();
        l_kgn.Set_Appserver("127.0.0.1:" + Puerto, "KGnGfidiWCF");

        return l_kgn;
    }

    /// <summary>
    /// A KGnGfidi connected to the stand-in, after ProgramLogin with the given password.
    /// </summary>
    public KGnGfidi Ingresa(string pClave, out int pResultado, out object pDataOut, out string pError)
    {
        KGnGfidi l_kgn = Conecta();
        pResultado = l_kgn.ProgramLogin(new object[] { Usuario, pClave }, out pDataOut, out pError);

        return l_kgn;
    }

    public KGnGfidi Ingresa()
    {
        int l_resultado;
        object l_dataOut;
        string l_error;
        KGnGfidi l_kgn = Ingresa(Clave, out l_resultado, out l_dataOut, out l_error);
        Assert.Equal(2, l_resultado);

        return l_kgn;
    }

    public void Dispose()
    {
        Detiene();
    }
}
}
