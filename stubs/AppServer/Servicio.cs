// Stand-in for the application server's service: plain answers computed from what it receives; no database behind it.
using System;
using System.Collections.Generic;
using System.Linq;
using KIgPgrupBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// One per connection (the session): keeps the user who logged in and the company assigned.
    /// </summary>
    public class Servicio : IAppServerWcf
    {
        static List<string> proveedores = new List<string>();

        string usuario;
        object empresa;

        object[] Proveedor(string ProviderName, params object[] entradas)
        {
            lock (proveedores) if (!proveedores.Contains(ProviderName)) proveedores.Add(ProviderName);
            return new object[] { ProviderName }.Concat(entradas).ToArray();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Proveedor(ProviderName, Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Proveedor(ProviderName, new object[] { Data });
        }

        public object AS_GetProviderNames()
        {
            lock (proveedores) return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Proveedor(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Proveedor(ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor(ProviderName);
            Params = new object[] { CommandText, Params };
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            usuario = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(usuario))
            {
                pDataOUT = new object[0];
                pStError = "Usuario no indicado";
                return 1;
            }
            pDataOUT = new object[] { usuario, DateTime.Now };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("Salida del programa " + pStCodProg + " por el usuario " + usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(programa => (object)(pStParams + "/" + programa)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            if (pDataIN.Length == 0) throw new Exception("No se indicó la empresa");
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
