using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal WCF hacia el servicio T del servidor de aplicaciones Kactus en net.tcp://host:puerto/nombre
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string host, string port)
        {
            string address = string.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name.Substring(1));
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(address));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
