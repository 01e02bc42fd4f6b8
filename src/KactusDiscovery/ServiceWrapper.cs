using System;
using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Opens a WCF channel of contract T to the application server: valueA is its host and port
	/// (localhost:8523), valueB the service's name there (KNmHReajWCF). The binding is net.tcp,
	/// which gives the session the contract requires. The factory is released when its channel closes.
	/// </summary>
	public class ServiceWrapper<T>
	{
		public ServiceWrapper(String valueA, String valueB)
		{
			var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
			Channel = factory.CreateChannel();
			((ICommunicationObject)Channel).Closed += (sender, e) => factory.Abort();
		}

		public T Channel { get; private set; }
	}
}
