namespace KactusDiscovery
{
    using System.ServiceModel;

    // Abre el canal WCF al servidor de aplicaciones en net.tcp://valueA:valueB/ (valueA: host, valueB: puerto).
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
