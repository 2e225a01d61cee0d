using System.ServiceModel;


namespace KactusDiscovery
{
    // Abre el canal WCF (net.tcp) hacia el servidor de aplicaciones Kactus.
    // valueA es el equipo del servidor y valueB su puerto TCP.
    public class ServiceWrapper<T>
    {
        private ChannelFactory<T> g_factory;

        public ServiceWrapper(string valueA, string valueB)
        {
            g_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = g_factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
