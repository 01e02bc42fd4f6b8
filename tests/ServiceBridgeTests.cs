using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using KactusServiceBridge;
using KNmHReajServer;
using Xunit;

// Each test drives ServiceBridge as its COM host does (Set_Appserver, ProgramLogin, the calls)
// against its own stand-in application server on a free loopback port.
public class ServiceBridgeTests : IDisposable
{
	/// <summary>
	/// Port 0 lets the system pick a free port, read back through Port; LoseConnection replaces
	/// this server, and each new one starts with no rows or Lines.
	/// </summary>
	StandInServer server = new StandInServer(0);
	readonly ServiceBridge bridge = new ServiceBridge();
	/// <summary>
	/// Expected in the exception of Generic and BuscarFechaServidor after a lost connection, and
	/// absent from AS_Execute's.
	/// </summary>
	const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

	public ServiceBridgeTests()
	{
		bridge.Set_Appserver("localhost:" + server.Port, "KNmHReajWCF");
	}

	public void Dispose()
	{
		server.Dispose();
	}

	int Login(string user, out object dataOut, out string error)
	{
		return bridge.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
	}

	void Login()
	{
		Assert.Equal(0, Login("ana", out _, out _));
	}

	string LastLine()
	{
		return server.Lines.Last();
	}

	void Apply(string provider, params object[] rows)
	{
		int errors;
		object owner = null;
		Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates(provider, rows, 0, out errors, ref owner));
		Assert.Equal(0, errors);
	}

	[Fact]
	public void Set_Appserver_PointsTheBridgeAtTheNamedServerAndReleasesTheOldChannel()
	{
		Login();
		using (var other = new StandInServer(0))
		{
			bridge.Set_Appserver("localhost:" + other.Port, "KNmHReajWCF");
			Login();
			Assert.Equal("ProgramLogin [ana,clave]", other.Lines.Single());
			Assert.Equal(new[] { "ProgramLogin [ana,clave]" }, server.Lines);
			Assert.True(SpinWait.SpinUntil(() => server.Connections == 0, 5000));
		}
	}

	[Fact]
	public void ProgramLogin_ReturnsTheServersResultDataAndReason()
	{
		object dataOut;
		string error;
		Assert.Equal(1, Login("", out dataOut, out error));
		Assert.Equal("No user was given", error);
		Assert.Equal(0, Login("ana", out dataOut, out error));
		Assert.Equal(new object[] { "ana" }, dataOut);
	}

	[Fact]
	public void ProgramLogin_WhenNothingListens_ReturnsZeroWithTheConnectionError()
	{
		server.Dispose();
		object dataOut;
		string error;
		// With nothing listening the result is still 0, so only the non-empty error shows the
		// failure; example Program checks both.
		Assert.Equal(0, Login("ana", out dataOut, out error));
		Assert.Equal(0, dataOut);
		Assert.False(string.IsNullOrEmpty(error));
	}

	[Fact]
	public void AS_ApplyUpdates_AddsTheRowsAndANullResultBecomesDBNull()
	{
		Login();
		Apply("Empleados", "Ana", "Luis");
		// OwnerData is logged as an input because it is ref; null formats as empty, hence the
		// trailing space.
		Assert.Equal("AS_ApplyUpdates Empleados [Ana,Luis] 0 ", LastLine());
	}

	[Fact]
	public void AS_GetRecords_ConvertsParamsAndResetsThem()
	{
		Login();
		Apply("Empleados", "Ana", "Luis", "Eva");
		int recsOut;
		object owner = null;
		// Params given as DBNull, a scalar and an array should reach the server as an empty array,
		// a one-item array and the array unchanged.
		foreach (var (given, sent) in new[] { (DBNull.Value, "[]"), ((object)5, "[5]"), (new object[] { 1, "x" }, "[1,x]") })
		{
			object parameters = given;
			Assert.Equal(new object[] { "Ana", "Luis" }, bridge.AS_GetRecords("Empleados", 2, out recsOut, 0, null, ref parameters, ref owner));
			Assert.Equal(2, recsOut);
			// Whatever Params held, the bridge sets it to an empty string afterwards.
			Assert.Equal("", parameters);
			Assert.Equal("AS_GetRecords Empleados 2 0  " + sent + " ", LastLine());
		}
	}

	[Fact]
	public void AS_GetProviderNames_ReturnsTheServersProviders()
	{
		Login();
		Apply("Empleados", "Ana");
		Apply("Cargos", "Jefe");
		Assert.Equal("Empleados,Cargos", bridge.AS_GetProviderNames());
	}

	[Fact]
	public void AS_GetParams_ReturnsTheServersAnswer()
	{
		Login();
		object owner = "o";
		Assert.Equal(new object[] { "Empleados", "o" }, bridge.AS_GetParams("Empleados", ref owner));
	}

	[Fact]
	public void AS_RowRequest_ReturnsTheServersAnswer()
	{
		Login();
		object owner = null;
		Assert.Equal(new object[] { "Empleados", "fila", 3 }, bridge.AS_RowRequest("Empleados", "fila", 3, ref owner));
	}

	[Fact]
	public void AS_DataRequest_SendsDataAndDBNullAsAnEmptyItem()
	{
		Login();
		Assert.Equal(new object[] { "Empleados", new object[] { 7 } }, bridge.AS_DataRequest("Empleados", new object[] { 7 }));
		Assert.Equal(new object[] { "Empleados", new object[] { "" } }, bridge.AS_DataRequest("Empleados", DBNull.Value));
	}

	[Fact]
	public void AS_Execute_ReturnsTheServersOwnerData()
	{
		Login();
		object parameters = 4, owner = null;
		bridge.AS_Execute("Empleados", "borrar", ref parameters, ref owner);
		Assert.Equal(new object[] { "Empleados", "borrar", 4 }, owner);
	}

	[Fact]
	public void Generic_SendsTheItemsAndDBNullAsAnEmptyItem()
	{
		Login();
		object dataOut;
		Assert.Equal(2, bridge.Generic(new object[] { "a", 1 }, out dataOut));
		Assert.Equal(new object[] { "a", 1 }, dataOut);
		Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
		Assert.Equal(new object[] { "" }, dataOut);
	}

	[Fact]
	public void BuscarFechaServidor_ReturnsTheServersClock()
	{
		Login();
		Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
	}

	[Fact]
	public void ActualizarSalidas_ReachesTheServer()
	{
		Login();
		bridge.ActualizarSalidas("P001");
		Assert.Equal("ActualizarSalidas P001", LastLine());
	}

	[Fact]
	public void BuscarPathProgramaArreglo_ReturnsTheServersItems()
	{
		Login();
		object dataOut;
		bridge.BuscarPathProgramaArreglo(new object[] { "P001" }, "x", "A", "ana", out dataOut);
		Assert.Equal(new object[] { "P001", "x", "A", "ana" }, dataOut);
	}

	[Fact]
	public void GenerarRMT_ReturnsTheServersCount()
	{
		Login();
		Assert.Equal(3, bridge.GenerarRMT(new object[] { 1, 2, 3 }));
	}

	[Fact]
	public void AsignaEmpresa_ReachesTheServer()
	{
		Login();
		bridge.AsignaEmpresa(new object[] { "E01" });
		Assert.Equal("AsignaEmpresa [E01]", LastLine());
	}

	[Fact]
	public void EjecutarSQL_ReturnsTheServersAnswer()
	{
		Login();
		object dataOut;
		string error;
		Assert.Equal(2, bridge.EjecutarSQL(new object[] { "SELECT 1", 5 }, out dataOut, out error));
		Assert.Equal(new object[] { "SELECT 1", 5 }, dataOut);
		Assert.Equal("", error);
	}

	void LoseConnection()
	{
		server.Dispose();
		// Port is read from the old server before the field is replaced, so the bridge's address
		// reaches the new one.
		server = new StandInServer(server.Port);
	}

	[Fact]
	public void AfterALostConnection_RetryingCallsLogInAgainAndTheOthersRaise()
	{
		Login();
		LoseConnection();
		object parameters = null, owner = null, dataOut;
		Assert.DoesNotContain(Inactivity, Assert.Throws<COMException>(() => bridge.AS_Execute("E", "c", ref parameters, ref owner)).Message);
		Assert.Contains(Inactivity, Assert.Throws<COMException>(() => bridge.Generic(new object[0], out dataOut)).Message);
		Assert.Contains(Inactivity, Assert.Throws<COMException>(() => bridge.BuscarFechaServidor()).Message);
		// Empty Lines shows that none of the raising calls reached the new server.
		Assert.Empty(server.Lines);
		// EjecutarSQL logs in again with the arguments of the last ProgramLogin and then runs, so
		// the new server sees both in that order.
		Assert.Equal(1, bridge.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out _));
		Assert.Equal(new[] { "ProgramLogin [ana,clave]", "EjecutarSQL [SELECT 1]" }, server.Lines);
	}

	[Fact]
	public void AfterALostConnection_ARefusedStoredLoginRaisesTheServersReason()
	{
		// The refused login's arguments are still kept; after the loss AS_GetProviderNames replays
		// them, and the refusal reason becomes the exception message.
		Login("", out _, out _);
		LoseConnection();
		Assert.Equal("No user was given", Assert.Throws<COMException>(() => bridge.AS_GetProviderNames()).Message);
	}

	[Fact]
	public void AServerFault_RaisesTheServersReasonWithoutReconnecting()
	{
		Assert.Equal("The session has not logged in", Assert.Throws<COMException>(() => bridge.AS_GetProviderNames()).Message);
		Assert.Equal(new[] { "AS_GetProviderNames " }, server.Lines);
	}

	[Fact]
	public void Dispose_ClosesAnOpenChannelAndAbortsAFaultedOne()
	{
		Login();
		bridge.Dispose();
		Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => bridge.BuscarFechaServidor()).Message);

		bridge.Set_Appserver("localhost:" + server.Port, "KNmHReajWCF");
		Login();
		LoseConnection();
		// The second failed call leaves the channel faulted, where Close would throw.
		Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
		Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
		// The test passes only if Dispose does not throw on the faulted channel.
		bridge.Dispose();
	}
}
