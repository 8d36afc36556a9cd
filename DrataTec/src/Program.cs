/*
 * Runs DrataTec as a Windows service by registering one instance with the service control manager.
 */
using System.ServiceProcess;

namespace DrataTec
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new DrataTec()
            };
            // Blocks until the service stops.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
