// Stand-in for the Kactus application server: a console program that hosts the service
// behind contract IKNmPleduWCF, so that KNmPledu has a server at the other end of its channel.
using System;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmPleduBD.ServiceReference;

namespace KactusServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1:8523";
            string service = args.Length > 1 ? args[1] : "KNmPleduWCF";
            Iniciar(address, service);
            Console.WriteLine("KactusServer escuchando en net.tcp://{0}/{1}", address, service);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Iniciar(string address, string service)
        {
            var host = new ServiceHost(typeof(Servicio));
            var endpoint = host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.Transport),
                string.Format("net.tcp://{0}/{1}", address, service));
            OperationKnownTypesBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }
    }
}
