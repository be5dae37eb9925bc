// Does the Delphi client's part: creates the gateway as COM would, logs in and makes each call once.
// Uso: mono Example.exe HOST PUERTO USUARIO
namespace Example
{
    using System;
    using System.Text;
    using KactusGateway;

    public static class Program
    {
        /// <summary>
        /// Expects at least three arguments: args[0] is the host, args[1] the port (both passed as
        /// text) and args[2] the user name, which is also reused as the user code for
        /// BuscarPathProgramaArreglo.
        /// </summary>
        public static int Main(string[] args)
        {
            var gateway = new AppServerGateway();
            gateway.Set_Appserver(args[0], args[1]);

            // owner starts as null and is passed by ref to each AS_ call, the way the client
            // threads its OwnerData through them.
            object datos, owner = null, parametros;
            string mensaje;
            int cantidad;
            // Any nonzero code counts as a rejection: the program prints the server's message,
            // disposes the gateway and exits with 1.
            if (gateway.ProgramLogin(new object[] { args[2], "clave" }, out datos, out mensaje) != 0)
            {
                Console.WriteLine("Ingreso rechazado: " + mensaje);
                gateway.Dispose();
                return 1;
            }

            Mostrar("ProgramLogin", datos);
            Console.WriteLine("  mensaje: " + mensaje);

            gateway.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: EMP01");

            // A delta packet is UTF-8 text with one record per line; Mostrar splits answers in
            // this format back into lines.
            var delta = Encoding.UTF8.GetBytes("1;Ana;Bogota\n2;Luis;Cali\n3;Eva;Cali");
            Mostrar("AS_ApplyUpdates", gateway.AS_ApplyUpdates("EMPLEADOS", delta, 0, out cantidad, ref owner));
            Console.WriteLine("  errores: " + cantidad);

            Mostrar("AS_GetProviderNames", gateway.AS_GetProviderNames());
            Mostrar("AS_GetParams", gateway.AS_GetParams("EMPLEADOS", ref owner));

            parametros = DBNull.Value;
            // Count -1 asks for every record; a null CommandText and DBNull Params are handed to
            // the gateway unchanged.
            Mostrar("AS_GetRecords", gateway.AS_GetRecords("EMPLEADOS", -1, out cantidad, 0, null, ref parametros, ref owner));
            Console.WriteLine("  registros: " + cantidad);

            // The row is a one-line packet, 2;, which names the record to fetch.
            Mostrar("AS_RowRequest", gateway.AS_RowRequest("EMPLEADOS", Encoding.UTF8.GetBytes("2;"), 1, ref owner));
            Mostrar("AS_DataRequest", gateway.AS_DataRequest("EMPLEADOS", DBNull.Value));

            // Params goes in as an empty string, and the command's result comes back through the
            // same ref argument.
            parametros = "";
            gateway.AS_Execute("EMPLEADOS", "Eva", ref parametros, ref owner);
            Mostrar("AS_Execute", parametros);

            Console.WriteLine("Generic: " + gateway.Generic(new object[] { "hola" }, out datos));
            Mostrar("  datos", datos);

            Console.WriteLine("BuscarFechaServidor: " + gateway.BuscarFechaServidor());

            gateway.ActualizarSalidas("NM001");
            Console.WriteLine("ActualizarSalidas: NM001");

            gateway.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-v", "ADM", args[2], out datos);
            Mostrar("BuscarPathProgramaArreglo", datos);

            Console.WriteLine("GenerarRMT: " + gateway.GenerarRMT(new object[] { "2026", "12", "NM001" }));

            Console.WriteLine("EjecutarSQL: " + gateway.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out datos, out mensaje));
            Mostrar("  datos", datos);

            gateway.Dispose();
            return 0;
        }

        // Muestra los arreglos item por item y los paquetes byte[] como texto.
        private static void Mostrar(string llamada, object valor)
        {
            // A byte[] packet is decoded and split on line breaks, so it prints as a list of
            // records.
            if (valor is byte[])
            {
                valor = Encoding.UTF8.GetString((byte[])valor).Split('\n');
            }

            // Arrays print their items joined by " | ", so the bytes of "1;Ana\n2;Luis" print as
            // "1;Ana | 2;Luis"; DBNull prints as the word DBNull.
            Console.WriteLine(llamada + ": " + (valor is object[] ? string.Join(" | ", (object[])valor) : valor is DBNull ? "DBNull" : Convert.ToString(valor)));
        }
    }
}
