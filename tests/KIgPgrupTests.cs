using System;
using AppServer;
using KIgPgrupBD;
using Xunit;

public class KIgPgrupTests
{
    static Servidor servidor = Arrancar();

    static Servidor Arrancar()
    {
        var nuevo = new Servidor(0);
        nuevo.Iniciar();
        return nuevo;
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
}
