using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel to the service named valueB at the host and port in valueA, over net.tcp
    /// so that the contract's required session is given.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }
    }
}
