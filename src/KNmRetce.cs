using System;
using System.ServiceModel;
using System.Runtime.InteropServices;

using KactusDiscovery;

using KNmRetceBD.ServiceReference;

namespace KNmRetceBD
{
    /// <summary>
    /// Interface <code>IKNmRetce</code> de la clase <code>KNmRetce</code>
    /// </summary>
    [ComVisible(true), Guid("31D98648-D01B-4F7A-978B-338CB1FA4440")]
    public interface IKNmRetce
    {
        /// <summary>
        /// Establecer la dirección del Adminitrador de Servicios
        /// </summary>
        /// <param name="valueA">Nombre del Adminitrador de Servicios</param>
        /// <param name="valueB">Puerto de comunicación</param>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// Login del programa
        /// </summary>
        /// <param name="p_data_in">Parámetros de entrada necesarios para el login</param>
        /// <param name="p_data_out">Parámetros de salida para el programa</param>
        /// <param name="p_txtError">Cadena de error si no se llegue a realizar el login</param>
        /// <returns>Código de error 0 o 1</returns>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// Clase <code>KNmRetce</code> que implementa a la interface <code>IKNmRetce</code>
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("8BEB1369-FC79-4FC3-B618-44C8205460C2"), ProgId("KNmRetceBD.KNmRetce")]
    public class KNmRetce : IKNmRetce, Midas.IAppServer, IDisposable
    {
        #region Adminitración de Conexión

        private IKNmRetceWCF com;
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_servidor;
        private string g_puerto;
               private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        public KNmRetce()
        {
        }

        /// <summary>
        /// This reconnects with the address and login data saved by the last Set_Appserver and
        /// ProgramLogin calls. Both must have run before any retry path uses it. If ProgramLogin
        /// returns 1, the login error text is raised as a COMException.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // ProgramLogin catches communication and timeout errors itself and returns 1 with the
            // error text, so a failed reconnect is raised here too.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Establecer la dirección del Adminitrador de Servicios
        /// </summary>
        /// <param name="valueA">Nombre del Adminitrador de Servicios</param>
        /// <param name="valueB">Puerto de comunicación</param>
        public void Set_Appserver(string valueA, string valueB)
        {
            // The address is saved so that InicializaServer can rebuild the channel after a fault.
            // A faulted WCF channel cannot be used again, so a new channel is created each time.
            g_servidor = valueA;
            g_puerto = valueB;
            // The old channel is aborted before it is replaced, so channels do not stay open.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKNmRetceWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(Object sender, EventArgs e)
        { }

        #endregion

        #region IAppServer Members  13-04-2016

        /// <summary>
        /// Guardar cambios en la BD enviados por el DataSet
        /// </summary>
        /// <param name="ProviderName">Nombre del Provider</param>
        /// <param name="Delta">El delta que representa los cambios a ser aplicados a la BD</param>
        /// <param name="MaxErrors">Maxima cantidad de errores si es que hay alguno</param>
        /// <param name="ErrorCount">Contador con el numero de errores al guardar en la BD</param>
        /// <param name="OwnerData">Datos que el cliente pasa al servidor y que el servidor no utiliza, solo pasa de regreso al cliente</param>
        /// <returns></returns>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object oReturn;
            try
            {
                oReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller gets an empty
                // variant and not a null reference.
                if (oReturn == null)
                    return DBNull.Value;
                return oReturn;
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException)
            {
                // After a communication failure the code makes a new channel and logs in again,
                // then sends the same update once more. This second call is outside the try, so if
                // it fails the raw WCF exception reaches the caller, not a COMException. If the
                // first call had already been applied, the update can be applied twice.
                InicializaServer();
                object oReturnComun = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (oReturnComun == null)
                    return DBNull.Value;
                return oReturnComun;
            }
            catch (TimeoutException Tex)
            {
                // A timeout does not show whether the update was applied on the server, so it is
                // reported with the inactivity message and not sent again.
                throw new COMException(Tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Obtener el registro de un DataSet
        /// </summary>
        /// <param name="ProviderName">Nombre del Provider</param>
        /// <param name="Count">Numero de registros ya inicializados en el DataSet y que no se deben de procesar de nuevo</param>
        /// <param name="RecsOut">Numero de registros en el DataSet</param>
        /// <param name="Options">Opciones enviados del cliente al Provider para obtener el registro</param>
        /// <param name="CommandText">Consulta</param>
        /// <param name="Params">Parámetros de la consulta</param>
        /// <param name="OwnerData">Datos que el cliente pasa al servidor y que el servidor no utiliza, solo pasa de regreso al cliente</param>
        /// <returns></returns>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // A DBNull Params becomes "", so the array test below wraps it as a one-element array
            // holding "". The DBNull check in that test is therefore redundant and has no effect.
            if (Params is DBNull)
                Params = "";

            object[] pParams;
            if ((Params is object[]) && (!(Params is DBNull)))
                pParams = (object[])Params;
            else
            {
                // The service takes object[], so a single non-array value (or null) is wrapped in
                // a one-element array instead of being cast.
                pParams = new object[1];
                pParams[0] = Params;
            }

            object oReturn;
            try
            {
                oReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // Params is reset to "" after the call, so the caller never gets back the array
                // the service may have changed through ref pParams.
                Params = "";
                return oReturn;
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object oReturnComun = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return oReturnComun;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object oReturnTimeout = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return oReturnTimeout;
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Pedido de datos que no son relativos a los registros
        /// </summary>
        /// <param name="ProviderName">Nombre del Provider</param>
        /// <param name="Data">Datos que no son relativos a los registros</param>
        /// <returns></returns>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pParams;
            // Any value that is not DBNull must be an object[]. A scalar throws
            // InvalidCastException before the try block, so it is not turned into a COMException.
            if (!(Data is DBNull))
                pParams = (object[])Data;
            else
            {
                pParams = new object[1];
                pParams[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pParams);
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Only communication failures get a new login and one retry here. Timeouts are
                // reported with the inactivity message and are not retried.
                return com.AS_DataRequest(ProviderName, pParams);
            }
            catch (TimeoutException Tex)
            {
                // The text is the exception type name followed directly by the fixed inactivity
                // message, with no separator. The timeout's own message is dropped.
                throw new COMException(Tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }


        /// <summary>
        /// Obtener los nombres de los Providers que estan disponibles
        /// </summary>
        /// <returns></returns>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException Tex)
            {
                throw new COMException(Tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }


        /// <summary>
        /// Obtener parámetros de un Provider
        /// </summary>
        /// <param name="ProviderName">Nombre del Provider</param>
        /// <param name="OwnerData">Datos que el cliente pasa al servidor y que el servidor no utiliza, solo pasa de regreso al cliente</param>
        /// <returns></returns>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException Tex)
            {
                throw new COMException(Tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }


        /// <summary>
        /// Aceptar, cancelar o refrescar una actualización en el servidor
        /// </summary>
        /// <param name="ProviderName">Nombre del Provider</param>
        /// <param name="Row">La fila del cliente que tiene los cambios</param>
        /// <param name="RequestType">Indica si es aceptar o no una actualización</param>
        /// <param name="OwnerData">Datos que el cliente pasa al servidor y que el servidor no utiliza, solo pasa de regreso al cliente</param>
        /// <returns></returns>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException Tex)
            {
                throw new COMException(Tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }


        /// <summary>
        /// Ejecutar un comando directamente en el Provider
        /// </summary>
        /// <param name="ProviderName">Nombre del Provider</param>
        /// <param name="CommandText">El texto del comando a ejecutar</param>
        /// <param name="Params">Parámetros opcionales en form de un array o arreglo de variantes</param>
        /// <param name="OwnerData">Datos que el cliente pasa al servidor y que el servidor no utiliza, solo pasa de regreso al cliente</param>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // AS_Execute never reconnects. Communication failures are passed on with their own
                // message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException Cex)
            {
                throw new COMException(Cex.Message);
            }
            catch (TimeoutException Tex)
            {
                throw new COMException(Tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        #endregion

        #region Métodos adicionales  30-11-2015

        /// <summary>
        /// Login del programa
        /// </summary>
        /// <param name="p_data_in">Parámetros de entrada necesarios para el login</param>
        /// <param name="p_data_out">Parámetros de salida para el programa</param>
        /// <param name="p_txtError">Cadena de error si no se llegue a realizar el login</param>
        /// <returns>Código de error 0 o 1</returns>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                // The input is saved before the cast and the call, so InicializaServer replays
                // these same login parameters on reconnect. The value is saved even if this login
                // fails.
                g_data_in = p_data_in;

                object[] pDataOUT;
                int oReturn = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);

                p_data_out = pDataOUT;
                return oReturn;
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException Cex)
            {
                // Communication and timeout errors are not raised here. The method returns 1 with
                // the message in p_txtError, and p_data_out is set to the integer 0 and not to an
                // array.
                p_data_out = 0;
                p_txtError = Cex.Message;
                return 1;
            }
            catch (TimeoutException Tex)
            {
                p_data_out = 0;
                p_txtError = Tex.Message;
                return 1;
            }
             catch (Exception Ex)
            {
                throw new COMException(Ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pIN;
            // DBNull is sent as a one-element array holding "". Any other value must be an
            // object[], or the cast throws before the try block.
            if (pDataIN is DBNull)
            {
                pIN = new object[1];
                pIN[0] = "";
            }
            else
                pIN = (object[])pDataIN;

            try
            {
                object[] pDataOUT1;
                int oReturn = com.Generic(pIN, out pDataOUT1);

                pDataOUT = pDataOUT1;

                return oReturn;
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException Cex)
            {
                // Generic does not retry. A dropped connection is reported with the inactivity
                // message, and the client must log in again itself.
                throw new COMException(Cex.GetType().FullName + Message);
            }
            catch (TimeoutException Tex)
            {
                throw new COMException(Tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        #endregion

        #region Métodos Generales

        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException Cex)
            {
                // The methods in this region put two spaces between the exception type name and
                // the message. The IAppServer methods above put none.
                throw new COMException(Cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tex)
            {
                throw new COMException(Tex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException Cex)
            {
                throw new COMException(Cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tex)
            {
                throw new COMException(Tex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so a value that is not an array becomes a
                // COMException that names InvalidCastException.
                object[] pDataOUT1;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT1);
                pDataOUT = pDataOUT1;
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException Cex)
            {
                throw new COMException(Cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tex)
            {
                throw new COMException(Tex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException Cex)
            {
                throw new COMException(Cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tex)
            {
                throw new COMException(Tex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException Cex)
            {
                throw new COMException(Cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tex)
            {
                throw new COMException(Tex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOUT1;
                int oReturn = com.EjecutarSQL((object[])pDataIN, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return oReturn;
            }
            catch (System.ServiceModel.FaultException Fex)
            {
                throw new COMException(Fex.Message);
            }
            catch (CommunicationException)
            {
                // The retry is outside the try, so a second failure reaches the caller as a raw
                // exception. If the SQL ran before the connection dropped, it can run twice.
                InicializaServer();
                object[] pDataOUT1;
                int oReturn = com.EjecutarSQL((object[])pDataIN, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return oReturn;
            }
            catch (TimeoutException Tex)
            {
                // A timeout does not show whether the statement ran on the server, so it is
                // reported with the inactivity message and not run again.
                throw new COMException(Tex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }
        #endregion

        public void Dispose()
        {
            if (com != null)
            {
                // The WCF channel proxy also implements IClientChannel. A faulted channel must be
                // aborted, because Close on it throws.
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
