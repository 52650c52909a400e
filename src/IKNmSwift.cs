/*
 * Declares the COM-visible contract that client code binds to, under a fixed interface GUID. It
 * covers server selection, login, generic calls, server date lookup and SQL execution, with
 * loosely typed object arguments that implementations unpack as object arrays.
 */
using System.Runtime.InteropServices;

namespace KNmSwiftBD
{
    [Guid("C3438387-FD87-4910-9C48-45DC29701FA9")]
    [ComVisible(true)]

    //Esta interface es necesaria para el consumo del lado del cliente
    public interface IKNmSwift
    {
        /// <summary>
        /// In the shown implementation this must run before any other member, because it creates
        /// the connection they all use.
        /// </summary>
        void Set_Appserver(string serverAddress, string serviceName);

        //Funciones basica de Login
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);

        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int GenericMethod(object pDataIn, out object pDataOut, out string pStError);
    }
}
