/*
 * Checks each gateway call once against the in-process test server, using a fresh server and a
 * logged-in gateway in each test. Records are sent as packets built by Paquete, one record per
 * line, and answers are read back with Texto. The expected values follow from the test service,
 * which keeps per-session lists of records and filters them by substring. Several tests also check
 * how the gateway turns COM-style arguments such as DBNull, null or a single value into what the
 * service accepts.
 */
namespace KactusGateway.Tests
{
    using System;
    using Xunit;
    using static Servidor;

    // Una prueba por llamada: el gateway como lo usa su cliente COM, contra el servidor de prueba.
    public class LlamadasTests
    {
        /// <summary>
        /// Sends the records as one packet with MaxErrors 0 and fails unless the error count is 0.
        /// It returns the raw answer so that callers can check how a null reply arrives.
        /// </summary>
        private static object Aplicar(AppServerGateway gateway, string proveedor, params string[] registros)
        {
            object owner = null;
            int errores;
            object respuesta = gateway.AS_ApplyUpdates(proveedor, Paquete(registros), 0, out errores, ref owner);
            Assert.Equal(0, errores);
            return respuesta;
        }

        [Fact]
        public void SetAppserver_Y_ProgramLogin_DevuelvenCodigoDatosYMensajeDelServidor()
        {
            using (var servidor = new Servidor())
            {
                var gateway = new AppServerGateway();
                gateway.Set_Appserver("localhost", servidor.Puerto.ToString());
                object datos;
                string mensaje;

                // The login data is the user, then the password; the test service answers code 0,
                // an array holding only the user, and a greeting built from the user.
                Assert.Equal(0, gateway.ProgramLogin(new object[] { "ana", "clave" }, out datos, out mensaje));
                Assert.Equal(new object[] { "ana" }, (object[])datos);
                Assert.Equal("Bienvenido ana", mensaje);
            }
        }

        [Fact]
        public void AS_GetRecords_ConvierteCommandTextNuloParamsDBNullYValorUnico()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                Aplicar(gateway, "EMPLEADOS", "1;Ana;Bogota", "2;Luis;Cali", "3;Eva;Cali", "4;Eva;Cali");
                object parametros = DBNull.Value, owner = null;
                int recs;

                // Count -1 skips the limit. With a null CommandText and DBNull Params there is
                // nothing to filter on, so all four records come back in the order they were
                // written.
                object todos = gateway.AS_GetRecords("EMPLEADOS", -1, out recs, 0, null, ref parametros, ref owner);
                Assert.Equal(4, recs);
                Assert.Equal("1;Ana;Bogota\n2;Luis;Cali\n3;Eva;Cali\n4;Eva;Cali", Texto(todos));
                // After the call, the ref argument is expected to hold an empty string instead of
                // DBNull.
                Assert.Equal("", parametros);

                // A single string rather than an array is expected to go out as a one-item list.
                // Filtering keeps the records containing both Cali and Eva, 3;Eva;Cali and
                // 4;Eva;Cali, and Count 1 keeps the first of them.
                parametros = "Eva";
                object uno = gateway.AS_GetRecords("EMPLEADOS", 1, out recs, 0, "Cali", ref parametros, ref owner);
                Assert.Equal(1, recs);
                Assert.Equal("3;Eva;Cali", Texto(uno));
            }
        }

        [Fact]
        public void AS_ApplyUpdates_DevuelveDBNullCuandoElServidorRespondeNulo()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");

                // The test service returns null from AS_ApplyUpdates, and the caller is expected
                // to receive DBNull.Value instead.
                Assert.Equal(DBNull.Value, Aplicar(gateway, "CARGOS", "10;Analista", "20;Gerente"));
            }
        }

        [Fact]
        public void AS_DataRequest_EnviaDBNullComoUnItemVacio()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                Aplicar(gateway, "EMPLEADOS", "1;Ana;Bogota", "2;Luis;Cali", "3;Eva;Cali");

                // DBNull goes out as one empty item, which every record contains, so it matches
                // all 3; the array holding Cali matches records 2 and 3.
                Assert.Equal(3, gateway.AS_DataRequest("EMPLEADOS", DBNull.Value));
                Assert.Equal(2, gateway.AS_DataRequest("EMPLEADOS", new object[] { "Cali" }));
            }
        }

        [Fact]
        public void AS_GetProviderNames_DevuelveLosProveedoresDelServidor()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                Aplicar(gateway, "EMPLEADOS", "1;Ana");
                Aplicar(gateway, "CARGOS", "10;Analista");

                // Names come back one per line, expected in the order the providers were first
                // written.
                Assert.Equal("EMPLEADOS\nCARGOS", Texto(gateway.AS_GetProviderNames()));
            }
        }

        [Fact]
        public void AS_GetParams_DevuelveLosParametrosDelProveedor()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                Aplicar(gateway, "EMPLEADOS", "1;Ana", "2;Luis", "3;Eva");
                object owner = null;

                // Two lines: the provider name and its record count, which is 3 after the three
                // records written above.
                Assert.Equal("PROVEEDOR=EMPLEADOS\nREGISTROS=3", Texto(gateway.AS_GetParams("EMPLEADOS", ref owner)));
            }
        }

        [Fact]
        public void AS_RowRequest_DevuelveElRegistroPedido()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                Aplicar(gateway, "EMPLEADOS", "1;Ana;Bogota", "2;Luis;Cali");
                object owner = null;

                // The row's only line, 2;, is contained in 2;Luis;Cali but not in 1;Ana;Bogota.
                Assert.Equal("2;Luis;Cali", Texto(gateway.AS_RowRequest("EMPLEADOS", Paquete("2;"), 1, ref owner)));
            }
        }

        [Fact]
        public void AS_Execute_DevuelveEnParamsElResultadoDelComando()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                Aplicar(gateway, "EMPLEADOS", "1;Ana;Bogota", "2;Luis;Cali", "3;Eva;Cali");
                object parametros = "", owner = null;

                // The test service deletes each record containing the command text and returns the
                // count: two records contain Cali, so parametros becomes the boxed int 2.
                gateway.AS_Execute("EMPLEADOS", "Cali", ref parametros, ref owner);
                Assert.Equal(2, parametros);
            }
        }

        [Fact]
        public void Generic_EnviaLosDatosYDevuelveLaRespuesta()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                object datos;

                // Returns the number of items sent. The answer is the session's user, company and
                // joined outputs, followed by the items; no company or outputs are set yet, so
                // those are empty strings.
                Assert.Equal(2, gateway.Generic(new object[] { "x", 5 }, out datos));
                Assert.Equal(new object[] { "ana", "", "", "x", 5 }, (object[])datos);
                // DBNull counts as one item, so the return is 1.
                Assert.Equal(1, gateway.Generic(DBNull.Value, out datos));
            }
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");

                // The test and the server share the machine clock, so a one-minute window on
                // either side is enough.
                Assert.InRange(gateway.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas_QuedaEnLaSesion()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                object datos;

                gateway.ActualizarSalidas("NM001");
                gateway.ActualizarSalidas("NM002");
                gateway.Generic(DBNull.Value, out datos);
                // Item 2 joins the outputs with commas in the order they were added, showing that
                // they stay in the server session between calls.
                Assert.Equal("NM001,NM002", ((object[])datos)[2]);
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnPathPorPrograma()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                object paths;

                gateway.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-v", "ADM", "ana", out paths);
                // Each path joins the company, user type, user code and program with backslashes,
                // then adds .exe and the parameters; the company is still empty, so each path
                // starts with two backslashes.
                Assert.Equal(new object[] { "\\\\ADM\\ana\\NM001.exe -v", "\\\\ADM\\ana\\NM002.exe -v" }, (object[])paths);
            }
        }

        [Fact]
        public void GenerarRMT_DevuelveElResultadoDelServidor()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");

                // The test service answers with the number of items, here 3.
                Assert.Equal(3, gateway.GenerarRMT(new object[] { "2026", "12", "NM001" }));
            }
        }

        [Fact]
        public void AsignaEmpresa_QuedaEnLaSesion()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                object datos;

                gateway.AsignaEmpresa(new object[] { "EMP01" });
                gateway.Generic(DBNull.Value, out datos);
                Assert.Equal("EMP01", ((object[])datos)[1]);
            }
        }

        [Fact]
        public void EjecutarSQL_DevuelveCodigoDatosYError()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                Aplicar(gateway, "EMPLEADOS", "1;Ana", "2;Luis");
                object datos;
                string error;

                // Every record of each provider whose name appears in the statement is returned,
                // so EMPLEADOS gives both records and code 0.
                Assert.Equal(0, gateway.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out datos, out error));
                Assert.Equal(new object[] { "1;Ana", "2;Luis" }, (object[])datos);
                // A statement that is blank after trimming gives code 1, no data, and the error
                // text.
                Assert.Equal(1, gateway.EjecutarSQL(new object[] { " " }, out datos, out error));
                Assert.Equal("La sentencia SQL esta vacia", error);
            }
        }
    }
}
