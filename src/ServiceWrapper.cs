using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the channel of contract T to the service serviceName at the application server's base
    /// address serverAddress (net.tcp://host:port).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string serverAddress, string serviceName)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(serverAddress + "/" + serviceName)).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
