namespace KactusGateway.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using System.Text;

    // Hospeda en el proceso el servicio del servidor de aplicaciones de prueba, en un puerto libre de localhost.
    public sealed class Servidor : IDisposable
    {
        public readonly int Puerto = PuertoLibre();
        private ServiceHost host;

        public Servidor()
        {
            host = AppServer.Program.Hospedar(Puerto);
        }

        // Corta la conexion: aborta el host y abre uno nuevo en el mismo puerto.
        public void Reiniciar()
        {
            // Abort drops open sessions at once. The service keeps one instance a session, so the
            // new host starts with no login and no providers.
            host.Abort();
            host = AppServer.Program.Hospedar(Puerto);
        }

        public AppServerGateway Ingresar(string usuario)
        {
            var gateway = new AppServerGateway();
            gateway.Set_Appserver("localhost", Puerto.ToString());
            object datos;
            string mensaje;
            // The result is not checked; the tests assume the login succeeds.
            gateway.ProgramLogin(new object[] { usuario, "clave" }, out datos, out mensaje);
            return gateway;
        }

        public void Dispose()
        {
            host.Abort();
        }

        public static int PuertoLibre()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so the host can
            // bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return puerto;
        }

        public static byte[] Paquete(params string[] registros)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", registros));
        }

        public static string Texto(object paquete)
        {
            return Encoding.UTF8.GetString((byte[])paquete);
        }
    }
}
