// Stand-in for the application server behind IKNmHReajWCF: it answers net.tcp on 127.0.0.1 itself
// (framing records, binary session encoding) and runs each request on one Service per connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Xml;
using KactusServiceBridge.ServiceReference;

namespace KNmHReajServer
{
	public class StandInServer : IDisposable
	{
		const string Ns = "http://kactus";
		readonly TcpListener listener;
		readonly List<TcpClient> clients = new List<TcpClient>();
		readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();
		readonly TextWriter output;

		/// <summary>One line for each call served: the operation and the values it received.</summary>
		public readonly List<string> Lines = new List<string>();
		public int Port { get; private set; }
		/// <summary>Connections that neither side has closed yet.</summary>
		public int Connections { get { lock (clients) return clients.Count; } }

		public StandInServer(int port, TextWriter output = null)
		{
			this.output = output;
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Task.Run(Accept);
		}

		async Task Accept()
		{
			try
			{
				while (true)
				{
					var client = await listener.AcceptTcpClientAsync();
					lock (clients) clients.Add(client);
					_ = Task.Run(() => Serve(client));
				}
			}
			catch (Exception) { }
		}

		void Serve(TcpClient client)
		{
			var service = new Service(providers);
			var encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
			var buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
			try
			{
				var s = client.GetStream();
				int record;
				// Preamble records are skipped without checks: the version as two bytes, the via
				// by its size and any other record as one byte. So a channel to any service name
				// on this port is served, unlike a WCF net.tcp listener, which answers a via it
				// does not host with a fault.
				while ((record = s.ReadByte()) != 0x0C)
					Read(s, record == 0x00 ? 2 : record == 0x02 ? ReadSize(s) : 1);
				s.WriteByte(0x0B);
				while ((record = s.ReadByte()) == 0x06)
				{
					var request = encoder.ReadMessage(new ArraySegment<byte>(Read(s, ReadSize(s))), buffers);
					var reply = encoder.WriteMessage(Dispatch(request, service), int.MaxValue, buffers);
					s.WriteByte(0x06);
					for (int n = reply.Count; ; n >>= 7)
					{
						s.WriteByte((byte)(n < 0x80 ? n : (n & 0x7F) | 0x80));
						if (n < 0x80) break;
					}
					s.Write(reply.Array, reply.Offset, reply.Count);
				}
				if (record == 0x07) s.WriteByte(0x07);
			}
			catch (Exception) { }
			client.Close();
			lock (clients) clients.Remove(client);
		}

		static byte[] Read(Stream s, int count)
		{
			var bytes = new byte[count];
			s.ReadExactly(bytes);
			return bytes;
		}

		static int ReadSize(Stream s)
		{
			int size = 0;
			for (int shift = 0; ; shift += 7)
			{
				int b = s.ReadByte();
				if (b < 0) throw new EndOfStreamException();
				size |= (b & 0x7F) << shift;
				if (b < 0x80) return size;
			}
		}

		static DataContractSerializer Serializer(Type type, string name)
		{
			return new DataContractSerializer(type.IsByRef ? type.GetElementType() : type, name, Ns, new[] { typeof(object[]) });
		}

		Message Dispatch(Message request, Service service)
		{
			string action = request.Headers.Action;
			string op = action.Substring(action.LastIndexOf('/') + 1);
			var method = typeof(IKNmHReajWCF).GetMethod(op);
			var parameters = method.GetParameters();
			var inputs = parameters.Where(p => !p.IsOut).ToArray();
			var args = new object[parameters.Length];
			var body = request.GetReaderAtBodyContents();
			body.ReadStartElement(op, Ns);
			foreach (var p in inputs)
				args[p.Position] = Serializer(p.ParameterType, p.Name).ReadObject(body);
			string line = op + " " + string.Join(" ", inputs.Select(p => Format(args[p.Position])));
			lock (Lines) Lines.Add(line);
			if (output != null) output.WriteLine(line);

			Message reply;
			try
			{
				if (op != "ProgramLogin" && service.User == null)
					throw new FaultException("The session has not logged in");
				object result = method.Invoke(service, args);
				reply = Message.CreateMessage(request.Version, action + "Response", new Body(w =>
				{
					w.WriteStartElement(op + "Response", Ns);
					if (method.ReturnType != typeof(void))
						Serializer(method.ReturnType, op + "Result").WriteObject(w, result);
					foreach (var p in parameters.Where(p => p.ParameterType.IsByRef))
						Serializer(p.ParameterType, p.Name).WriteObject(w, args[p.Position]);
					w.WriteEndElement();
				}));
			}
			catch (Exception e)
			{
				reply = Message.CreateMessage(request.Version, new FaultCode("Receiver"), (e.InnerException ?? e).Message, action + "Response");
			}
			reply.Headers.RelatesTo = request.Headers.MessageId;
			return reply;
		}

		static string Format(object value)
		{
			return value is object[] items ? "[" + string.Join(",", items.Select(Format)) + "]" : Convert.ToString(value);
		}

		/// <summary>Stops listening and closes every open connection.</summary>
		public void Dispose()
		{
			listener.Stop();
			lock (clients) clients.ForEach(c => c.Close());
		}

		class Body : BodyWriter
		{
			readonly Action<XmlDictionaryWriter> write;
			public Body(Action<XmlDictionaryWriter> write) : base(true) { this.write = write; }
			protected override void OnWriteBodyContents(XmlDictionaryWriter writer) { write(writer); }
		}
	}
}
