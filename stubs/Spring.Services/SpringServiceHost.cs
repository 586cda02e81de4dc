// Stand-in for Spring.NET's SpringServiceHost (Spring.Services is not served): a WCF ServiceHost
// for the object that the program has registered under a name, the part a Spring context plays.
// That object is hosted as one shared instance; its endpoints come from the program's .config,
// under the service named after the object's full type name.
using System.Collections.Generic;
using System.ServiceModel;

namespace Spring.ServiceModel
{
    public class SpringServiceHost : ServiceHost
    {
        private static readonly Dictionary<string, object> _Objects = new Dictionary<string, object>();

        public static void Register(string Name, object Instance)
        {
            lock (_Objects) _Objects[Name] = Instance;
        }

        public SpringServiceHost(string Name) : base(Find(Name))
        {
            Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
        }

        private static object Find(string Name)
        {
            lock (_Objects) return _Objects[Name];
        }
    }
}
