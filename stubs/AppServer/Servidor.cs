// Stand-in for the application server: a net.tcp listener on 127.0.0.1 that reads and writes WCF's binary
// session messages and dispatches each, by reflection over IAppServerWcf, to the plain Servicio of its connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using KIgPgrupBD.ServiceReference;

namespace AppServer
{
    public class Servidor
    {
        public int Puerto;
        TcpListener escucha;
        List<TcpClient> conexiones = new List<TcpClient>();

        public Servidor(int puerto)
        {
            Puerto = puerto;
        }

        static void Main(string[] args)
        {
            new Servidor(int.Parse(args[0])).Iniciar();
            Thread.Sleep(Timeout.Infinite);
        }

        public void Iniciar()
        {
            var actual = escucha = new TcpListener(IPAddress.Loopback, Puerto);
            actual.Start();
            Puerto = ((IPEndPoint)actual.LocalEndpoint).Port;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var conexion = actual.AcceptTcpClient();
                        lock (conexiones) conexiones.Add(conexion);
                        new Thread(() => Atender(conexion)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops listening and closes every open connection; Iniciar starts again on the same port.
        /// </summary>
        public void Detener()
        {
            escucha.Stop();
            lock (conexiones)
            {
                foreach (var conexion in conexiones) conexion.Close();
                conexiones.Clear();
            }
        }

        void Atender(TcpClient conexion)
        {
            var servicio = new Servicio();
            var codificador = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
            var buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
            try
            {
                var flujo = conexion.GetStream();
                // Preamble: version, mode, via, known encoding, then its end, answered with an ack.
                for (int registro = flujo.ReadByte(); registro != 0x0C; registro = flujo.ReadByte())
                {
                    if (registro == 0x00) flujo.ReadExactly(new byte[2]);
                    else if (registro == 0x01 || registro == 0x03) flujo.ReadByte();
                    else if (registro == 0x02) flujo.ReadExactly(new byte[LeerTamano(flujo)]);
                    else return;
                }
                flujo.WriteByte(0x0B);
                while (flujo.ReadByte() == 0x06)
                {
                    var datos = new byte[LeerTamano(flujo)];
                    flujo.ReadExactly(datos);
                    var respuesta = codificador.WriteMessage(Responder(codificador.ReadMessage(new ArraySegment<byte>(datos), buffers), servicio), int.MaxValue, buffers);
                    flujo.WriteByte(0x06);
                    for (int resto = respuesta.Count; ; resto >>= 7)
                    {
                        if (resto < 0x80) { flujo.WriteByte((byte)resto); break; }
                        flujo.WriteByte((byte)(resto & 0x7F | 0x80));
                    }
                    flujo.Write(respuesta);
                }
                flujo.WriteByte(0x07);
            }
            catch (Exception) { }
            finally
            {
                conexion.Close();
                lock (conexiones) conexiones.Remove(conexion);
            }
        }

        static int LeerTamano(Stream flujo)
        {
            int tamano = 0;
            for (int corrimiento = 0; ; corrimiento += 7)
            {
                int octeto = flujo.ReadByte();
                if (octeto < 0) throw new IOException("Conexion cerrada");
                tamano |= (octeto & 0x7F) << corrimiento;
                if (octeto < 0x80) return tamano;
            }
        }

        static Message Responder(Message pedido, Servicio servicio)
        {
            var contrato = typeof(IAppServerWcf);
            var ns = contrato.GetCustomAttribute<ServiceContractAttribute>().Namespace;
            // A request whose Action matches no contract method makes First throw. The outer catch
            // in Atender swallows that and closes the connection with no reply, whereas a WCF
            // service host would answer with an ActionNotSupported fault.
            var metodo = contrato.GetMethods().First(m => m.GetCustomAttribute<OperationContractAttribute>().Action == pedido.Headers.Action);
            var conocidos = metodo.GetCustomAttributes<ServiceKnownTypeAttribute>().Select(a => a.Type).ToArray();
            Func<Type, string, DataContractSerializer> serializador = (tipo, nombre) => new DataContractSerializer(tipo.IsByRef ? tipo.GetElementType() : tipo, nombre, ns, conocidos);

            var parametros = metodo.GetParameters();
            var argumentos = new object[parametros.Length];
            var cuerpo = pedido.GetReaderAtBodyContents();
            cuerpo.ReadStartElement();
            foreach (var p in parametros.Where(p => !p.IsOut))
                argumentos[p.Position] = serializador(p.ParameterType, p.Name).ReadObject(cuerpo);
            Console.WriteLine(metodo.Name + " " + string.Join(" ", parametros.Where(p => !p.IsOut).Select(p => Texto(argumentos[p.Position]))));

            Message respuesta;
            try
            {
                var resultado = metodo.Invoke(servicio, argumentos);
                var escrito = new MemoryStream();
                using (var escritor = XmlDictionaryWriter.CreateBinaryWriter(escrito))
                {
                    escritor.WriteStartElement(metodo.Name + "Response", ns);
                    if (metodo.ReturnType != typeof(void)) serializador(metodo.ReturnType, metodo.Name + "Result").WriteObject(escritor, resultado);
                    foreach (var p in parametros.Where(p => p.ParameterType.IsByRef))
                        serializador(p.ParameterType, p.Name).WriteObject(escritor, argumentos[p.Position]);
                    escritor.WriteEndElement();
                }
                respuesta = Message.CreateMessage(pedido.Version, metodo.GetCustomAttribute<OperationContractAttribute>().ReplyAction,
                    XmlDictionaryReader.CreateBinaryReader(escrito.ToArray(), XmlDictionaryReaderQuotas.Max));
            }
            catch (TargetInvocationException e)
            {
                // Only exceptions thrown inside the invoked Servicio method become a fault here,
                // and the fault carries their own message. A WCF service host by default replaces
                // that message with a generic internal-error text unless exception details are
                // included in faults.
                respuesta = Message.CreateMessage(pedido.Version, new FaultCode("Receiver"), e.InnerException.Message, "http://www.w3.org/2005/08/addressing/soap/fault");
            }
            respuesta.Headers.RelatesTo = pedido.Headers.MessageId;
            return respuesta;
        }

        static string Texto(object valor)
        {
            if (valor is object[] arreglo) return "{ " + string.Join(", ", arreglo.Select(Texto)) + " }";
            if (valor is string) return "\"" + valor + "\"";
            return valor == null ? "null" : valor.ToString();
        }
    }
}
