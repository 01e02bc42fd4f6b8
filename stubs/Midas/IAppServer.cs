// Stand-in for MIDAS's IAppServer, the interface of the midas.dll type library's interop.
// It holds only the members that ServiceBridge implements.
using System;

namespace Midas
{
	public interface IAppServer
	{
		object AS_ApplyUpdates(String ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData);
		object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref Object Params, ref Object OwnerData);
		object AS_DataRequest(String ProviderName, object Data);
		object AS_GetProviderNames();
		object AS_GetParams(String ProviderName, ref Object OwnerData);
		object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData);
		void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData);
	}
}
