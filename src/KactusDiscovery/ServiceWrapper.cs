using System.ServiceModel;


namespace KactusDiscovery
{
    // Abre el canal WCF (net.tcp) hacia el servidor de aplicaciones Kactus.
    public class ServiceWrapper<T>
    {
        private ChannelFactory<T> g_factory;

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            // The security mode must match the server's NetTcpBinding; the one channel is created
            // here and reused.
            g_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/"));
            Channel = g_factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
