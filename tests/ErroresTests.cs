/*
 * Checks how the gateway reports failures and recovers from a lost connection, against the
 * in-process test server. Server faults and failed logins are expected to arrive as COMException
 * carrying the server's text. Servidor.Reiniciar aborts the host and opens a new one; because the
 * test service keeps its state per session, the new session starts with no login and no records.
 * The tests check which calls are repeated after the gateway reconnects and logs in again, and
 * which fail with the Inactividad message instead.
 */
namespace KactusGateway.Tests
{
    using System;
    using System.Runtime.InteropServices;
    using Xunit;

    // Los caminos de error de AppServerGateway: fallas del servidor, reconexion y nuevo ingreso, cierre.
    public class ErroresTests
    {
        /// <summary>
        /// Expected ending of the error text when a call fails on a lost connection and is not
        /// repeated.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Reads every EMPLEADOS record: Count -1, an empty CommandText and DBNull Params.
        /// </summary>
        private static object Registros(AppServerGateway gateway, out int recs)
        {
            object parametros = DBNull.Value, owner = null;
            return gateway.AS_GetRecords("EMPLEADOS", -1, out recs, 0, "", ref parametros, ref owner);
        }

        [Fact]
        public void FaultException_LlegaComoCOMExceptionConElMensajeDelServidor()
        {
            using (var servidor = new Servidor())
            {
                var gateway = new AppServerGateway();
                gateway.Set_Appserver("localhost", servidor.Puerto.ToString());
                int recs;

                // No ProgramLogin was made, so the test service throws a FaultException; the
                // caller should see exactly that text as a COMException.
                var ex = Assert.Throws<COMException>(() => Registros(gateway, out recs));
                Assert.Equal("Sesion sin ingreso: ejecute ProgramLogin antes de AS_GetRecords", ex.Message);
            }
        }

        [Fact]
        public void ConexionCaida_ReconectaEIngresaDeNuevo_YLaLlamadaSinReintentoFalla()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                object owner = null, datos;
                int recs;
                gateway.AS_ApplyUpdates("EMPLEADOS", Servidor.Paquete("1;Ana"), 0, out recs, ref owner);

                // The new host starts a session with no records, so a read that succeeds with 0
                // records shows the gateway reconnected and logged in again; Generic then confirms
                // that the user is still ana.
                servidor.Reiniciar();
                Registros(gateway, out recs);
                Assert.Equal(0, recs);
                gateway.Generic(DBNull.Value, out datos);
                Assert.Equal("ana", ((object[])datos)[0]);

                // Sin respuesta no se sabe si el servidor ya aplico los cambios: no se reenvian.
                servidor.Reiniciar();
                // The next read still finds 0 records, showing that 2;Luis never reached the new
                // session.
                var ex = Assert.Throws<COMException>(() => gateway.AS_ApplyUpdates("EMPLEADOS", Servidor.Paquete("2;Luis"), 0, out recs, ref owner));
                Assert.EndsWith(Inactividad, ex.Message);
                Registros(gateway, out recs);
                Assert.Equal(0, recs);
                servidor.Reiniciar();
                string error;
                // EjecutarSQL is expected to fail in the same way.
                ex = Assert.Throws<COMException>(() => gateway.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out datos, out error));
                Assert.EndsWith(Inactividad, ex.Message);

                servidor.Reiniciar();
                // Generic fails here as the first call after a restart, whereas earlier it
                // succeeded after a read had already reconnected.
                ex = Assert.Throws<COMException>(() => gateway.Generic(DBNull.Value, out datos));
                Assert.EndsWith(Inactividad, ex.Message);
            }
        }

        [Fact]
        public void IngresoRechazadoAlReconectar_LlegaComoCOMExceptionConElMensajeDelServidor()
        {
            using (var servidor = new Servidor())
            {
                var gateway = new AppServerGateway();
                gateway.Set_Appserver("localhost", servidor.Puerto.ToString());
                object datos;
                string mensaje;
                int recs;
                // An empty user is rejected with code 1, and the reason is kept in mensaje.
                Assert.Equal(1, gateway.ProgramLogin(new object[] { "" }, out datos, out mensaje));

                servidor.Reiniciar();
                // After the restart, the reconnect's login is rejected again, and the rejection
                // should surface as a COMException whose text equals that login message.
                var ex = Assert.Throws<COMException>(() => Registros(gateway, out recs));
                Assert.Equal(mensaje, ex.Message);
            }
        }

        [Fact]
        public void ProgramLogin_SinServidor_DevuelveCeroConElError()
        {
            // Not in a using block, because the server is disposed partway through the test.
            var servidor = new Servidor();
            var gateway = servidor.Ingresar("ana");
            object datos;
            string error;

            servidor.Dispose();
            // With no server listening, ProgramLogin is expected to return 0 and report the
            // failure in the error text rather than throw.
            Assert.Equal(0, gateway.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            using (var servidor = new Servidor())
            {
                var gateway = servidor.Ingresar("ana");
                object datos;

                // After Dispose, any call is expected to fail with COMException.
                gateway.Dispose();
                Assert.Throws<COMException>(() => gateway.Generic(DBNull.Value, out datos));
            }
        }
    }
}
