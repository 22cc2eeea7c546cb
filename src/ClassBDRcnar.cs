using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KNmRcnarBD.ServiceReference;
using System.ServiceModel;

#region Interfaces
namespace KNmRcnarBD 
{
    [Guid("267A2D48-4CA0-4E83-B573-FC5E4B5EFF59"), ComVisible(true)]
    public interface IKNmRcnar
    {      
        void Set_Appserver(string host, string port);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
		int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
		int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
#endregion

#region Implementaciones
namespace KNmRcnarBD 
{
    [Guid("4963F52B-94C6-4D3F-9FA1-DE463F3B0F1B"), ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmRcnarBD.KNmRcnar")]
    public class KNmRcnar : Midas.IAppServer, IKNmRcnar, IDisposable
    {
        KNmRcnarBD.ServiceReference.IKNmRcnarWCF com;
        Object g_data_in;
        Object g_data_out;
        string g_Txterror;
        String g_host;
        String g_port;

        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            try
            {
                object resp;
                resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resp == null)
                    return DBNull.Value;
                else
                    return resp;
            }           
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException) 
            {
                InicializaServer();
                object resp;
                resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resp == null)
                    return DBNull.Value;
                else
                    return resp;
            }
            catch (TimeoutException ex) 
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            object[] arr;
            if (Params is Object[] && !(Params is DBNull))
                arr = (object[])Params;
            else
            {
                arr = new object[1];
                arr[0] = Params;
            }

            try
            {
                Object resp;
                resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";
                return resp;
            }            
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException) 
            {
                InicializaServer();
                Object resp;
                resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";
                return resp;
            }
            catch (TimeoutException) 
            {
                InicializaServer();
                Object resp;
                resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";
                return resp;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] arr;
            if (!(Data is DBNull))
                arr = (object[])Data;
            else
            {
                arr = new object[1];
                arr[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arr);
            }
            
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException) 
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arr);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex )
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }           
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException) 
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }           
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException) 
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }            
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException) 
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            } 
            catch (CommunicationException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        private void InicializaServer() 
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);          
        }

        public int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                Object[] ptemp;
                int respuesta;
                respuesta = com.ProgramLogin((object[])p_data_in, out ptemp, out p_txtError);
                p_data_out = ptemp;
                return respuesta;
            }            
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex) 
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] temp1; 
            
            if (pDataIN is DBNull) 
            {
                temp1 = new object[1];
                temp1[0] = "";
            }
            else
                temp1 = (object[])pDataIN;
            
            try
            {
                Object[] temp2;
                int respuesta;
                respuesta = com.Generic(temp1, out temp2);
                pDataOUT = temp2;
                return respuesta;
            }            
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            } 
            catch (CommunicationException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<KNmRcnarBD.ServiceReference.IKNmRcnarWCF>(host, port ).Channel;
        }
        
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }           
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex) 
            {
                throw  new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw  new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }           
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex) 
            {
                throw  new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw  new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                Object[] arrTemp;

                com.BuscarPathProgramaArreglo((Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrTemp);

                pDataOUT = arrTemp;
            }            
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            } 
            catch (CommunicationException ex) 
            {
                throw  new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw  new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                return com.GenerarRMT((Object[])pDataIN);
            }            
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            } 
            catch (CommunicationException ex) 
            {
                throw  new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            } 
            catch (Exception ex)
            {
                throw  new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
  
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((Object[])pDataIN);
            }            
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex) 
            {
                throw  new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw  new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
		
		public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                Object[] arrTemp;
				
				int respuesta = com.EjecutarSQL((Object[]) pDataIN, out arrTemp, out pStError);
                
				pDataOUT = arrTemp;
				return respuesta;
            }
            catch (FaultException ex) 
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException) 
            {
                InicializaServer();
                Object[] arrTemp;
                
				int respuesta = com.EjecutarSQL((Object[]) pDataIN, out arrTemp, out pStError);
				
				pDataOUT = arrTemp;
				return respuesta;
            }
            catch (TimeoutException ex) 
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
		
        void OnChannelFaulted(Object sender, EventArgs e)
        {
        }
        
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
			    {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
#endregion

namespace KNmRcnarBD.ServiceReference {
    // NOTA: los atributos de ServiceKnownType deben permanecer aquí para que el servicio pueda serializar correctamente los objetos en el parámetro
    //	del parámetro/nodo <object>.
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmRcnarWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmRcnarWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmRcnarWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmRcnarWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmRcnarWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmRcnarWCF/AS_GetProviderNamesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/AS_GetParams", ReplyAction="http://kactus/IKNmRcnarWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmRcnarWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/AS_Execute", ReplyAction="http://kactus/IKNmRcnarWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/ProgramLogin", ReplyAction="http://kactus/IKNmRcnarWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/Generic", ReplyAction="http://kactus/IKNmRcnarWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmRcnarWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmRcnarWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmRcnarWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/GenerarRMT", ReplyAction="http://kactus/IKNmRcnarWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmRcnarWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcnarWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmRcnarWCF/EjecutarSQLResponse")]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
