// Stand-in for the application server's service: one per connection (session). The MIDAS calls
// work on an in-memory table of providers shared by all sessions; the others answer from what
// they receive.
using System;
using System.Collections.Generic;
using System.Linq;
using KactusServiceBridge.ServiceReference;

namespace KNmHReajServer
{
	public class Service : IKNmHReajWCF
	{
		readonly Dictionary<string, List<object>> providers;
		public string User;

		public Service(Dictionary<string, List<object>> providers) { this.providers = providers; }

		List<object> Rows(string name)
		{
			if (!providers.TryGetValue(name, out var rows)) providers[name] = rows = new List<object>();
			return rows;
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			lock (providers) Rows(ProviderName).AddRange((object[])Delta);
			ErrorCount = 0;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			object[] rows;
			lock (providers) rows = Rows(ProviderName).Take(Count == -1 ? int.MaxValue : Count).ToArray();
			RecsOut = rows.Length;
			return rows;
		}

		public object AS_DataRequest(string ProviderName, object[] Data) { return new object[] { ProviderName, Data }; }

		public object AS_GetProviderNames()
		{
			lock (providers) return string.Join(",", providers.Keys);
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData) { return new object[] { ProviderName, OwnerData }; }

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) { return new object[] { ProviderName, Row, RequestType }; }

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) { OwnerData = new object[] { ProviderName, CommandText, Params }; }

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			string user = pDataIN.Length > 0 ? pDataIN[0] as string : null;
			User = string.IsNullOrEmpty(user) ? null : user;
			pDataOUT = User == null ? new object[0] : new object[] { User };
			pStError = User == null ? "No user was given" : "";
			return User == null ? 1 : 0;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			pDataOUT = pDataIN;
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor() { return DateTime.Now; }

		public void ActualizarSalidas(string pStCodProg) { }

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
		}

		public int GenerarRMT(object[] pDataIN) { return pDataIN.Length; }

		public void AsignaEmpresa(object[] pDataIN) { }

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			pDataOUT = pDataIN;
			pStError = "";
			return pDataIN.Length;
		}
	}
}
