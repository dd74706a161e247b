/*
 * COM-visible contract, fixed by its GUID, listing the operations COM clients can call; arrays and
 * variants are typed as object so COM arguments pass through unchanged, and KGnGfidi implements
 * every member.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnGfidiBD
{
/// <summary>
/// Interfaz del objeto com BD GnGfidi.
/// </summary>

[ComVisible(true)]
[Guid("906CD1C2-D149-4987-B984-EBD03C3DD096")]

public interface IKGnGfidi
{
    /// <summary>
    /// Must run before any other member, since the others all go through the channel it creates.
    /// </summary>
    void Set_Appserver(string pStServidor, string pStServicio);
    int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
    int Generic(object pDataIN, out object pDataOUT);
    DateTime BuscarFechaServidor();
    void ActualizarSalidas(string pStCodProg);
    void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
    int GenerarRMT(object pDataIN);
    void AsignaEmpresa(object pDataIN);
    int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
}
}
