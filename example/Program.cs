// Plays the COM host's part: creates ServiceBridge, connects, logs in and makes the calls a host
// makes after login. Arguments: host:port service user password.
using System;
using KactusServiceBridge;

static class Program
{
	/// <summary>
	/// Exits with 1 if the login fails and with 0 once every call has been made.
	/// </summary>
	static int Main(string[] args)
	{
		var bridge = new ServiceBridge();
		bridge.Set_Appserver(args[0], args[1]);
		object dataOut;
		string error;
		// Both values are checked: a refused login gives a nonzero result, but a server that
		// cannot be reached still gives 0, with the reason in error.
		if (bridge.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) != 0 || !string.IsNullOrEmpty(error))
		{
			Console.WriteLine("Login failed: " + error);
			bridge.Dispose();
			return 1;
		}
		Console.WriteLine("Logged in: " + Format(dataOut));
		Console.WriteLine("Server date: " + bridge.BuscarFechaServidor());

		int errorCount, recsOut;
		// A DBNull Params reaches the server as an empty array, and the bridge sets Params to an
		// empty string after AS_GetRecords.
		object ownerData = "", parameters = DBNull.Value;
		bridge.AS_ApplyUpdates("Empleados", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, 0, out errorCount, ref ownerData);
		Console.WriteLine("AS_ApplyUpdates errors: " + errorCount);
		object records = bridge.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parameters, ref ownerData);
		Console.WriteLine("AS_GetRecords " + recsOut + " rows: " + Format(records));
		Console.WriteLine("AS_GetProviderNames: " + Format(bridge.AS_GetProviderNames()));

		int rows = bridge.EjecutarSQL(new object[] { "UPDATE Empleados SET Activo = 1 WHERE Codigo = @p0", 1 }, out dataOut, out error);
		Console.WriteLine("EjecutarSQL: " + rows + " " + Format(dataOut) + " " + error);
		bridge.Dispose();
		return 0;
	}

	static string Format(object value)
	{
		// Nested arrays are written recursively, so { 1, { 2, "a" } } prints as [1, [2, a]], and
		// null prints as an empty string.
		return value is object[] items ? "[" + string.Join(", ", Array.ConvertAll(items, Format)) + "]" : Convert.ToString(value);
	}
}
