using System;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace MinoTia.EVS.EVSWrapper
{
    /// <summary>
    /// Hosts the service on the endpoints that App.config configures, until Enter is pressed.
    /// </summary>
    public class Program
    {
        public static void Main(String[] args)
        {
            ServiceHost host = new ServiceHost(typeof(EVSWrapper));
            host.Open();
            foreach (ServiceEndpoint endpoint in host.Description.Endpoints)
            {
                Console.WriteLine("Listening on " + endpoint.Address);
            }
            Console.WriteLine("Press Enter to stop.");
            Console.ReadLine();
            host.Close();
        }
    }
}
