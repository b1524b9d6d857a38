using System;
using System.IO;
using System.Runtime.InteropServices;
using AppServer;
using KIgPgrupBD;
using Xunit;

public class KIgPgrupTests
{
    /// <summary>
    /// Port 0 lets the listener take any free port; Iniciar stores the real one in Puerto, which
    /// every client then uses.
    /// </summary>
    static Servidor servidor = Arrancar();

    static Servidor Arrancar()
    {
        var nuevo = new Servidor(0);
        nuevo.Iniciar();
        return nuevo;
    }

    static KIgPgrup Conectar(string usuario)
    {
        var objeto = new KIgPgrup();
        object datos;
        string error;
        objeto.Set_Appserver("localhost", servidor.Puerto.ToString());
        objeto.ProgramLogin(new object[] { usuario, "x" }, out datos, out error);
        return objeto;
    }

    /// <summary>What the stand-in server prints while the action runs.</summary>
    static string Consola(Action accion)
    {
        var antes = Console.Out;
        var escrito = new StringWriter();
        // Console.SetOut is process-wide, so lines printed by the server's connection threads land
        // in this writer too. The server prints while handling the request, before writing the
        // reply, so the output is complete once the call returns.
        Console.SetOut(escrito);
        try { accion(); }
        finally { Console.SetOut(antes); }
        return escrito.ToString();
    }

    [Fact]
    public void ProgramLoginDevuelveElUsuarioOElErrorDelServidor()
    {
        IKIgPgrup kigpgrup = new KIgPgrup();
        object datos;
        string error;
        kigpgrup.Set_Appserver("localhost", servidor.Puerto.ToString());
        Assert.Equal(0, kigpgrup.ProgramLogin(new object[] { "ana", "x" }, out datos, out error));
        Assert.Equal("ana", ((object[])datos)[0]);
        Assert.NotEqual(0, kigpgrup.ProgramLogin(new object[] { "", "x" }, out datos, out error));
        Assert.Equal("Usuario no indicado", error);
    }

    [Fact]
    public void GenericEnviaDBNullComoCadenaVaciaYNoCapturaElCast()
    {
        IKIgPgrup kigpgrup = Conectar("ana");
        object salida;
        Assert.Equal(2, kigpgrup.Generic(new object[] { "a", 1 }, out salida));
        Assert.Equal(new object[] { "a", 1 }, salida);
        Assert.Equal(1, kigpgrup.Generic(DBNull.Value, out salida));
        Assert.Equal(new object[] { "" }, salida);
        // A non-array argument is expected to surface as the bare InvalidCastException, whereas
        // GenerarRMT reports the same cast failure inside a COMException.
        Assert.Throws<InvalidCastException>(() => kigpgrup.Generic("a", out salida));
    }

    [Fact]
    public void BuscarFechaServidorDevuelveElRelojDelServidor()
    {
        IKIgPgrup kigpgrup = Conectar("ana");
        Assert.InRange(kigpgrup.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidasLlegaALaSesionDelUsuario()
    {
        IKIgPgrup kigpgrup = Conectar("ana");
        Assert.Contains("Salida del programa P1 por el usuario ana", Consola(() => kigpgrup.ActualizarSalidas("P1")));
    }

    [Fact]
    public void BuscarPathProgramaArregloDevuelveUnPathPorPrograma()
    {
        IKIgPgrup kigpgrup = Conectar("ana");
        object paths;
        kigpgrup.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "bin", "U", "ana", out paths);
        Assert.Equal(new object[] { "bin/P1", "bin/P2" }, paths);
    }

    [Fact]
    public void GenerarRMTInformaElCastFallidoComoCOMException()
    {
        IKIgPgrup kigpgrup = Conectar("ana");
        Assert.Equal(2, kigpgrup.GenerarRMT(new object[] { "a", "b" }));
        Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => kigpgrup.GenerarRMT("a")).Message);
    }

    [Fact]
    public void AsignaEmpresaConvierteElFaultEnCOMException()
    {
        IKIgPgrup kigpgrup = Conectar("ana");
        kigpgrup.AsignaEmpresa(new object[] { "01" });
        Assert.Equal("No se indicó la empresa", Assert.Throws<COMException>(() => kigpgrup.AsignaEmpresa(new object[0])).Message);
    }

    [Fact]
    public void EjecutarSQLDevuelveLasFilasOElError()
    {
        IKIgPgrup kigpgrup = Conectar("ana");
        object filas;
        string error;
        Assert.Equal(0, kigpgrup.EjecutarSQL(new object[] { "SELECT 1" }, out filas, out error));
        Assert.Equal(new object[] { "SELECT 1" }, filas);
        Assert.Equal(1, kigpgrup.EjecutarSQL(new object[] { "" }, out filas, out error));
        Assert.Equal("Sentencia SQL vacía", error);
    }

    [Fact]
    public void LecturasDelProveedorConviertenLosParametros()
    {
        Midas.IAppServer appServer = Conectar("ana");
        object parametros = DBNull.Value, owner = "o";
        int registros;
        Assert.Equal(new object[] { "Lectura", 5, 0, "", new object[] { "" }, "o" }, appServer.AS_GetRecords("Lectura", 5, out registros, 0, null, ref parametros, ref owner));
        parametros = 7;
        Assert.Equal(new object[] { 7 }, ((object[])appServer.AS_GetRecords("Lectura", 5, out registros, 0, "", ref parametros, ref owner))[4]);
        parametros = new object[] { 1, 2 };
        Assert.Equal(new object[] { 1, 2 }, ((object[])appServer.AS_GetRecords("Lectura", 5, out registros, 0, "", ref parametros, ref owner))[4]);
        // RecsOut comes from the length of the parameter array the server received, 2 here, while
        // the ref argument itself is expected back as an empty string.
        Assert.Equal(2, registros);
        Assert.Equal("", parametros);
        // Contains, not Equal, because the provider list is static on the server and holds names
        // from every session and every earlier test.
        Assert.Contains("Lectura", (string)appServer.AS_GetProviderNames());
        Assert.Equal(new object[] { "Lectura", "o" }, appServer.AS_GetParams("Lectura", ref owner));
        Assert.Equal(new object[] { "Lectura", "fila", 2, "o" }, appServer.AS_RowRequest("Lectura", "fila", 2, ref owner));
        Assert.Equal(new object[] { "Lectura", new object[] { "" } }, appServer.AS_DataRequest("Lectura", DBNull.Value));
    }

    [Fact]
    public void EscriturasDelProveedorDevuelvenDBNullYLosParametros()
    {
        Midas.IAppServer appServer = Conectar("ana");
        object parametros = "p", owner = null;
        int errores;
        Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Escritura", "delta", 0, out errores, ref owner));
        Assert.Equal(0, errores);
        appServer.AS_Execute("Escritura", "UPDATE T", ref parametros, ref owner);
        Assert.Equal(new object[] { "UPDATE T", "p" }, parametros);
    }

    [Fact]
    public void TrasPerderLaConexionReconectaConElLoginGuardado()
    {
        IKIgPgrup kigpgrup = Conectar("ana");
        IKIgPgrup rechazado = Conectar("");
        // Restarting reuses the same port and closes every open connection, so both clients must
        // reconnect on their next call. The refused login is expected to be replayed and its error
        // raised as a COMException.
        servidor.Detener();
        servidor.Iniciar();
        Assert.Contains("por el usuario ana", Consola(() => kigpgrup.ActualizarSalidas("P1")));
        Assert.Equal("Usuario no indicado", Assert.Throws<COMException>(() => rechazado.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void DisposeCierraElCanal()
    {
        var kigpgrup = Conectar("ana");
        kigpgrup.Dispose();
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => kigpgrup.BuscarFechaServidor()).Message);
    }
}
