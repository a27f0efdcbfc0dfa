namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Opens a channel of contract T to the application server at valueA (host name or address),
    /// TCP port valueB, endpoint net.tcp://valueA:valueB/KSoEllerixWCF.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KSoEllerixWCF"));
            Channel = factory.CreateChannel();
        }
    }
}
