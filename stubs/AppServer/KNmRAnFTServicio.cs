// Stand-in for the Kactus app server's service IKNmRAnFTWCF: in memory, one instance a session.
// Providers are lists of records; a data packet is a byte[] of UTF-8 lines, one record a line.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Text;
    using KactusGateway.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmRAnFTServicio : IKNmRAnFTWCF
    {
        private readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>();
        private readonly List<string> salidas = new List<string>();
        private string usuario = null;
        private string empresa = "";

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Verificar("AS_ApplyUpdates");
            Proveedor(ProviderName).AddRange(Leer(Delta));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Verificar("AS_GetRecords");
            var registros = Filtrar(ProviderName, CommandText, Params);
            if (Count >= 0)
            {
                registros = registros.Take(Count).ToList();
            }

            RecsOut = registros.Count;
            return Paquete(registros);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Verificar("AS_DataRequest");
            return Filtrar(ProviderName, "", Data).Count;
        }

        public object AS_GetProviderNames()
        {
            Verificar("AS_GetProviderNames");
            return Paquete(proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Verificar("AS_GetParams");
            return Paquete(new[] { "PROVEEDOR=" + ProviderName, "REGISTROS=" + Proveedor(ProviderName).Count });
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Verificar("AS_RowRequest");
            return Paquete(Filtrar(ProviderName, "", Leer(Row).ToArray()));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Verificar("AS_Execute");
            // Borra los registros que contienen CommandText y devuelve en Params cuantos borro.
            Params = Proveedor(ProviderName).RemoveAll(r => r.Contains(CommandText));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("{0:HH:mm:ss} ProgramLogin", DateTime.Now);
            usuario = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (usuario == "")
            {
                usuario = null;
                pDataOUT = new object[0];
                pStError = "Usuario no valido: los datos de ingreso estan vacios";
                return 1;
            }

            pDataOUT = new object[] { usuario };
            pStError = "Bienvenido " + usuario;
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Verificar("Generic");
            pDataOUT = new object[] { usuario, empresa, string.Join(",", salidas) }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Verificar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Verificar("ActualizarSalidas");
            salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Verificar("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(p => (object)("\\" + empresa + "\\" + pStTipUsua + "\\" + pStCodUsua + "\\" + p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Verificar("GenerarRMT");
            // Devuelve cuantas lineas tiene el RMT generado.
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Verificar("AsignaEmpresa");
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Verificar("EjecutarSQL");
            string sql = Convert.ToString(pDataIN[0]);
            if (sql.Trim() == "")
            {
                pDataOUT = new object[0];
                pStError = "La sentencia SQL esta vacia";
                return 1;
            }

            // Devuelve los registros de los proveedores que la sentencia nombra.
            pDataOUT = proveedores.Where(p => sql.Contains(p.Key)).SelectMany(p => p.Value).ToArray<object>();
            pStError = "";
            return 0;
        }

        private void Verificar(string llamada)
        {
            Console.WriteLine("{0:HH:mm:ss} {1} ({2})", DateTime.Now, llamada, usuario);
            if (usuario == null)
            {
                throw new FaultException("Sesion sin ingreso: ejecute ProgramLogin antes de " + llamada);
            }
        }

        private List<string> Proveedor(string nombre)
        {
            if (!proveedores.ContainsKey(nombre))
            {
                proveedores[nombre] = new List<string>();
            }

            return proveedores[nombre];
        }

        // Registros del proveedor que contienen el texto y cada valor no vacio.
        private List<string> Filtrar(string nombre, string texto, object[] valores)
        {
            return Proveedor(nombre).Where(r => r.Contains(texto) && valores.All(v => r.Contains(Convert.ToString(v)))).ToList();
        }

        private static IEnumerable<string> Leer(object paquete)
        {
            return Encoding.UTF8.GetString((byte[])paquete).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static byte[] Paquete(IEnumerable<string> registros)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", registros));
        }
    }
}
