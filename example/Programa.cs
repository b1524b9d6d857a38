// The legacy host's part: creates KIgPgrup as COM activation would, logs in, calls each member once and prints what came back.
using System;
using System.Linq;
using KIgPgrupBD;

class Programa
{
    /// <summary>
    /// Renders a returned value for printing: arrays recursively inside braces, strings in quotes,
    /// DBNull and null by name, anything else by ToString. For example, new object[] { "a", new
    /// object[] { 1, DBNull.Value } } prints as { "a", { 1, DBNull } }.
    /// </summary>
    static string Texto(object valor)
    {
        if (valor is object[] arreglo) return "{ " + string.Join(", ", arreglo.Select(Texto)) + " }";
        if (valor is string) return "\"" + valor + "\"";
        if (valor is DBNull) return "DBNull";
        return valor == null ? "null" : valor.ToString();
    }

    /// <summary>
    /// Expects at least four arguments: args[0] and args[1] go to Set_Appserver, and args[2] and
    /// args[3] form the login array. args[2] is also reused as the argument of most later calls,
    /// and fewer arguments end in IndexOutOfRangeException.
    /// </summary>
    static int Main(string[] args)
    {
        var objeto = new KIgPgrup();
        IKIgPgrup kigpgrup = objeto;
        Midas.IAppServer appServer = objeto;
        // owner and parametros are passed by ref below, so they must be assigned first. parametros
        // starts as DBNull and is rewritten by the calls that take it, so the last print shows
        // what AS_Execute left in it.
        object datos, salida, owner = null, parametros = DBNull.Value;
        string error;
        int ret, errores, registros;

        kigpgrup.Set_Appserver(args[0], args[1]);
        ret = kigpgrup.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
        // A nonzero return means the login was refused: the error is printed and the program exits
        // with 1 before any other call.
        if (ret != 0)
        {
            Console.WriteLine("ProgramLogin: " + error);
            return 1;
        }
        Console.WriteLine("ProgramLogin: " + Texto(datos));
        ret = kigpgrup.Generic(new object[] { args[2] }, out salida);
        Console.WriteLine("Generic: " + ret + " " + Texto(salida));
        Console.WriteLine("BuscarFechaServidor: " + kigpgrup.BuscarFechaServidor());
        kigpgrup.ActualizarSalidas(args[2]);
        Console.WriteLine("ActualizarSalidas: " + args[2]);
        kigpgrup.BuscarPathProgramaArreglo(new object[] { args[2] }, "programas", "U", args[2], out salida);
        Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(salida));
        Console.WriteLine("GenerarRMT: " + kigpgrup.GenerarRMT(new object[] { args[2] }));
        kigpgrup.AsignaEmpresa(new object[] { "01" });
        Console.WriteLine("AsignaEmpresa: 01");
        ret = kigpgrup.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error);
        Console.WriteLine("EjecutarSQL: " + ret + " " + Texto(salida) + " " + error);

        Console.WriteLine("AS_ApplyUpdates: " + Texto(appServer.AS_ApplyUpdates("Usuarios", args[2], 0, out errores, ref owner)) + " " + errores);
        Console.WriteLine("AS_GetRecords: " + Texto(appServer.AS_GetRecords("Usuarios", -1, out registros, 0, "SELECT 1", ref parametros, ref owner)) + " " + registros + " " + Texto(parametros));
        Console.WriteLine("AS_GetProviderNames: " + Texto(appServer.AS_GetProviderNames()));
        Console.WriteLine("AS_GetParams: " + Texto(appServer.AS_GetParams("Usuarios", ref owner)));
        Console.WriteLine("AS_RowRequest: " + Texto(appServer.AS_RowRequest("Usuarios", args[2], 0, ref owner)));
        Console.WriteLine("AS_DataRequest: " + Texto(appServer.AS_DataRequest("Usuarios", DBNull.Value)));
        appServer.AS_Execute("Usuarios", "SELECT 1", ref parametros, ref owner);
        Console.WriteLine("AS_Execute: " + Texto(parametros));
        objeto.Dispose();
        return 0;
    }
}
