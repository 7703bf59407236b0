// Stand-in for the clinic's schedule server, which can't be had here: hosts IMsgService over
// BasicHttpBinding on the localhost address in its config and answers the panel's two requests
// from schedule.xml.
using System;
using System.Configuration;
using System.ServiceModel;
using RaldaVia.Communication;

namespace MsgService
{
    public static class Program
    {
        public static void Main()
        {
            using (var host = new ServiceHost(typeof(ScheduleService), new Uri(ConfigurationManager.AppSettings["Address"])))
            {
                host.AddServiceEndpoint(typeof(IMsgService), new BasicHttpBinding(), string.Empty);
                host.Open();
                Console.WriteLine("Listening on " + host.BaseAddresses[0]);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
