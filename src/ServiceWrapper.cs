using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF session channel to the application server: valueA is its host, valueB its port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel;

        public ServiceWrapper(string valueA, string valueB)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/")).CreateChannel();
        }
    }
}
