// Stand-in for the Kactus app server, which can't be had here: hosts the stand-in service
// KNmRAnFTServicio on net.tcp://localhost:PORT/ until Enter is pressed or it is stopped.
namespace AppServer
{
    using System;
    using System.ServiceModel;
    using System.Threading;
    using KactusGateway.ServiceReference;

    public static class Program
    {
        public static ServiceHost Hospedar(int puerto)
        {
            var host = new ServiceHost(typeof(KNmRAnFTServicio));
            host.AddServiceEndpoint(typeof(IKNmRAnFTWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Hospedar(int.Parse(args[0]));
            Console.WriteLine("Servidor de aplicaciones en net.tcp://localhost:{0}/ (Enter para detener)", args[0]);

            if (Console.ReadLine() == null)
            {
                // Sin consola: sirve hasta que lo detengan.
                Thread.Sleep(Timeout.Infinite);
            }

            host.Close();
        }
    }
}
