/*
 * Declares the COM-visible contract that LiquidationClient implements, so COM callers reach login,
 * generic calls, SQL execution and the other service operations through a fixed interface
 * identity.
 */
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace Liquidation
{
    [ComVisible(true)]
    [Guid("F55CC99B-3C8D-4893-8D57-8447C209DDD7")]
    public interface ILiquidationClient
    {
        /// <summary>
        /// Call this before any other member, because it builds the channel every other call uses.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
