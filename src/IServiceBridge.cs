/*
 * Declares the COM-visible contract, under a fixed interface GUID, that ServiceBridge implements.
 * Every member other than Set_Appserver takes loosely typed object arguments so COM clients can
 * pass variant arrays.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KactusServiceBridge
{
	[Guid("9E66D73B-7D16-458B-B32F-C3E8A9A4552B")]
	[ComVisible(true)]
	public interface IServiceBridge
	{
        void Set_Appserver(String server, String service);
        /// <summary>
        /// The implementation keeps this input and replays it when it reconnects.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

	}
}
