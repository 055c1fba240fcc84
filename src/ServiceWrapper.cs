using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Clase <code>ServiceWrapper</code> que crea el canal WCF hacia el Adminitrador de Servicios
    /// </summary>
    /// <typeparam name="T">Contrato del servicio</typeparam>
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        /// <summary>
        /// Crear la fábrica de canales para net.tcp://servidor:puerto/T
        /// </summary>
        /// <param name="servidor">Nombre del Adminitrador de Servicios</param>
        /// <param name="puerto">Puerto de comunicación</param>
        public ServiceWrapper(string servidor, string puerto)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name));
        }

        /// <summary>
        /// Canal nuevo hacia el servicio
        /// </summary>
        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
