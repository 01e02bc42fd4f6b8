using System;
using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Opens a WCF channel of contract T to the application server: server is its host and port
	/// (localhost:8523), service the service's name on it (KNmHReajWCF). The binding is net.tcp,
	/// which gives the session the contract requires. The factory is released when its channel closes.
	/// </summary>
	public class ServiceWrapper<T>
	{
		public ServiceWrapper(String server, String service)
		{
			var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + server + "/" + service));
			Channel = factory.CreateChannel();
			((ICommunicationObject)Channel).Closed += (sender, e) => factory.Abort();
		}

		public T Channel { get; private set; }
	}
}
