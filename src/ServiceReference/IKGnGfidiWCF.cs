using System;
using System.CodeDom.Compiler;
using System.Security.Permissions;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace KGnGfidiBD.ServiceReference
{
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKGnGfidiWCF", SessionMode = SessionMode.Required)]
	public interface IKGnGfidiWCF
	{
		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKGnGfidiWCF/AS_ApplyUpdatesResponse"), ServiceKnownType(typeof(object[]))]
		object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/AS_GetRecords", ReplyAction = "http://kactus/IKGnGfidiWCF/AS_GetRecordsResponse"), ServiceKnownType(typeof(object[]))]
		object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/AS_DataRequest", ReplyAction = "http://kactus/IKGnGfidiWCF/AS_DataRequestResponse"), ServiceKnownType(typeof(object[]))]
		object AS_DataRequest(string ProviderName, object[] Data);

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKGnGfidiWCF/AS_GetProviderNamesResponse")]
		object AS_GetProviderNames();

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/AS_GetParams", ReplyAction = "http://kactus/IKGnGfidiWCF/AS_GetParamsResponse"), ServiceKnownType(typeof(object[]))]
		object AS_GetParams(string ProviderName, ref object OwnerData);

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/AS_RowRequest", ReplyAction = "http://kactus/IKGnGfidiWCF/AS_RowRequestResponse"), ServiceKnownType(typeof(object[]))]
		object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/AS_Execute", ReplyAction = "http://kactus/IKGnGfidiWCF/AS_ExecuteResponse"), ServiceKnownType(typeof(object[]))]
		void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/ProgramLogin", ReplyAction = "http://kactus/IKGnGfidiWCF/ProgramLoginResponse"), ServiceKnownType(typeof(object[]))]
		int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/Generic", ReplyAction = "http://kactus/IKGnGfidiWCF/GenericResponse"), ServiceKnownType(typeof(object[]))]
		int Generic(object[] pDataIN, out object[] pDataOUT);

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKGnGfidiWCF/BuscarFechaServidorResponse")]
		DateTime BuscarFechaServidor();

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKGnGfidiWCF/ActualizarSalidasResponse")]
		void ActualizarSalidas(string pStCodProg);

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKGnGfidiWCF/BuscarPathProgramaArregloResponse"), ServiceKnownType(typeof(object[]))]
		void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/GenerarRMT", ReplyAction = "http://kactus/IKGnGfidiWCF/GenerarRMTResponse"), ServiceKnownType(typeof(object[]))]
		int GenerarRMT(object[] pDataIN);

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKGnGfidiWCF/AsignaEmpresaResponse"), ServiceKnownType(typeof(object[]))]
		void AsignaEmpresa(object[] pDataIN);

		[OperationContract(Action = "http://kactus/IKGnGfidiWCF/EjecutarSQL", ReplyAction = "http://kactus/IKGnGfidiWCF/EjecutarSQLResponse"), ServiceKnownType(typeof(object[]))]
		int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
	}
}
