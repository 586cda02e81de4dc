using System;
using System.Configuration;
using log4net.Config;
using Spring.ServiceModel;

using Lorraro.Pos.Access;
using Lorraro.Pos.Access.CLock;
using Lorraro.Pos.Api.Iface;

namespace Lorraro.Pos.Server.Server
{
    /// <summary>
    /// Console start: the controller that the AccessController setting names, one EzPosServer on it
    /// and one EzPosServerHost on that, which the service host serves as "EzPosServer".
    /// </summary>
    public static class Program
    {
        public static EzPosServerHost CreateHost(string AccessController)
        {
            IAccessController Controller = AccessController == "CLock"
                ? new CLockAccessController(Int16.Parse(ConfigurationManager.AppSettings["Beep"]), ConfigurationManager.AppSettings["DateFormat"])
                : (IAccessController)new RedundantAccessController();

            EzPosServerHost Host = new EzPosServerHost(new EzPosServer(Controller));
            SpringServiceHost.Register("EzPosServer", Host);
            return Host;
        }

        public static void Main()
        {
            XmlConfigurator.Configure();

            EzPosServerHost Host = CreateHost(ConfigurationManager.AppSettings["AccessController"]);
            Host.Start();

            Console.WriteLine("EzPosServer is running; press Enter to stop");
            Console.ReadLine();

            Host.Stop();
        }
    }
}
