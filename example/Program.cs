/*
 * Connects a KGnGfidi to the application server given on the command line, logs in with the given
 * user and password, then prints the login result, the server's date and one provider's records.
 * Texto turns the nested object arrays that come back into braced text.
 */
using System;
using KGnGfidiBD;

namespace Example
{
/// <summary>
/// Does the COM client's part: dotnet run --project example -- host:port user password
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        using (KGnGfidi l_kgn = new KGnGfidi())
        {
            // args[0] is the host and port, joined with the service name into the server address.
            l_kgn.Set_Appserver(args[0], "KGnGfidiWCF");

            object l_dataOut;
            string l_error;
            Console.WriteLine("ProgramLogin: " + l_kgn.ProgramLogin(new object[] { args[1], args[2] }, out l_dataOut, out l_error) + " " + l_error);
            Console.WriteLine("BuscarFechaServidor: " + l_kgn.BuscarFechaServidor());

            int l_recsOut;
            // Params and OwnerData are ref arguments of type object, so they need object variables
            // rather than literals.
            object l_params = "PARAM1";
            object l_ownerData = "";
            object l_records = l_kgn.AS_GetRecords("dspEmpleados", -1, out l_recsOut, 0, "", ref l_params, ref l_ownerData);
            Console.WriteLine("AS_GetRecords: " + l_recsOut + " " + Texto(l_records));
        }
    }

    private static string Texto(object pValor)
    {
        object[] l_arreglo = pValor as object[];

        // Recursive: for {1, {"a", "b"}}, the inner array becomes "{a, b}" and the result is "{1,
        // {a, b}}".
        return l_arreglo == null ? Convert.ToString(pValor) : "{" + string.Join(", ", Array.ConvertAll(l_arreglo, Texto)) + "}";
    }
}
}
