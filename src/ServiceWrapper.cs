using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel to the service serviceName at hostAndPort, over net.tcp so that the
    /// contract's required session is given.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string hostAndPort, string serviceName)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + hostAndPort + "/" + serviceName));
            Channel = factory.CreateChannel();
        }
    }
}
