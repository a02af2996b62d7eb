/*
 * Installer class picked up by installation tooling through RunInstaller(true); it registers the
 * service process to run as LocalSystem and the service under a fixed name.
 */
using System.ComponentModel;


namespace TrackIS.Service
{
    [RunInstaller(true)]
    public class TrackISInstaller : System.Configuration.Install.Installer
    {
        // Proces postavitve
        System.ServiceProcess.ServiceProcessInstaller process;
        // storitev installation
        System.ServiceProcess.ServiceInstaller service;

        public TrackISInstaller()
        {
            // instalcija s sistemom kot local system
            process = new System.ServiceProcess.ServiceProcessInstaller();
            process.Account = System.ServiceProcess.ServiceAccount.LocalSystem;

            // storitev installation
            service = new System.ServiceProcess.ServiceInstaller();
            service.ServiceName = "QUANEVEL TrackIS Data Aggregator Service";

            // Both installers must be in Installers for installation to cover them.
            Installers.Add(process);
            Installers.Add(service);
        }
    }
}
