// Stand-in for the application service that LiquidationClient reaches: it hosts the ILiquidationWcf
// contract at net.tcp://localhost:PORT/KNmLiqfpWCF until it is killed.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using Liquidation.ServiceReference;

namespace LiquidationService
{
    public static class Program
    {
        /// <summary>
        /// Opens the host on the given port, one service instance per session, with the service's
        /// fault texts sent to the client.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(LiquidationWcf));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(ILiquidationWcf),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmLiqfpWCF");
            KnownTypesSerializerBehavior.Apply(endpoint.Contract);
            ServiceDebugBehavior debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug == null)
            {
                host.Description.Behaviors.Add(debug = new ServiceDebugBehavior());
            }
            debug.IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            ServiceHost host = Open(port);
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
