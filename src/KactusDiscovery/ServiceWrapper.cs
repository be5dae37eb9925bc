namespace KactusDiscovery
{
    using System.ServiceModel;

    // Abre el canal WCF al servidor de aplicaciones en net.tcp://host:port/.
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            // The binding must match the server's endpoint, which also uses NetTcpBinding with
            // Transport security.
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
