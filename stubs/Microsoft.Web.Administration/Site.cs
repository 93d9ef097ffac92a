// Stand-in for Microsoft.Web.Administration (see ServerManager.cs): sites, their bindings, applications,
// virtual directories, limits and log settings, and application pools, over applicationHost.config.
using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class SiteCollection : ConfigurationElementCollectionBase<Site>
    {
        internal SiteCollection(XElement element, ServerManager manager) : base(element, manager, "site", (e, m) => new Site(e, m))
        {
        }

        public new Site this[string name]
        {
            get { return Find("name", name); }
        }

        // A new site gets the next free id, the binding, and a "/" application with a "/" virtual directory.
        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            if (this[name] != null)
            {
                throw new ArgumentException("Cannot add duplicate collection entry of type 'site' with unique key attribute 'name' set to '" + name + "'");
            }
            long id = this.Select(s => s.Id).DefaultIfEmpty(0).Max() + 1;
            XElement site = new XElement("site", new XAttribute("name", name), new XAttribute("id", id),
                new XElement("application", new XAttribute("path", "/"),
                    new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath))),
                new XElement("bindings",
                    new XElement("binding", new XAttribute("protocol", bindingProtocol), new XAttribute("bindingInformation", bindingInformation))));
            return Add(new Site(site, Manager));
        }
    }

    public class Site : ConfigurationElement
    {
        internal Site(XElement element, ServerManager manager) : base(element, manager)
        {
        }

        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        public long Id
        {
            get { return long.Parse((string)this["id"]); }
        }

        public bool ServerAutoStart
        {
            get { return (string)this["serverAutoStart"] != "false"; }
            set { this["serverAutoStart"] = value; }
        }

        // IIS's running state, kept beside the config file; Start and Stop take effect at once.
        public ObjectState State
        {
            get { return Manager.GetState(Id); }
        }

        /// <summary>
        /// Start only writes Started to the state file and returns nothing. The library asks IIS to
        /// start the site and returns the site's new ObjectState.
        /// </summary>
        public void Start()
        {
            Manager.SetState(Id, ObjectState.Started);
        }

        public void Stop()
        {
            Manager.SetState(Id, ObjectState.Stopped);
        }

        public BindingCollection Bindings
        {
            get { return new BindingCollection(Manager.Child(Element, "bindings"), Manager); }
        }

        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(Element, Manager); }
        }

        public SiteLimits Limits
        {
            get { return new SiteLimits(Manager.Child(Element, "limits"), Manager); }
        }

        public SiteLogFile LogFile
        {
            get { return new SiteLogFile(Manager.Child(Element, "logFile"), Manager); }
        }
    }

    public class SiteLimits : ConfigurationElement
    {
        internal SiteLimits(XElement element, ServerManager manager) : base(element, manager)
        {
        }

        private long GetLong(string strName)
        {
            string strValue = (string)this[strName];
            return strValue.Length == 0 ? 4294967295 : long.Parse(strValue);
        }

        public long MaxBandwidth
        {
            get { return GetLong("maxBandwidth"); }
            set { this["maxBandwidth"] = value; }
        }

        public long MaxConnections
        {
            get { return GetLong("maxConnections"); }
            set { this["maxConnections"] = value; }
        }

        public TimeSpan ConnectionTimeout
        {
            get
            {
                string strValue = (string)this["connectionTimeout"];
                return strValue.Length == 0 ? TimeSpan.FromMinutes(2) : TimeSpan.Parse(strValue);
            }
        }
    }

    public class SiteLogFile : ConfigurationElement
    {
        internal SiteLogFile(XElement element, ServerManager manager) : base(element, manager)
        {
        }

        public string Directory
        {
            get { return (string)this["directory"]; }
            set { this["directory"] = value; }
        }
    }

    public class BindingCollection : ConfigurationElementCollectionBase<Binding>
    {
        internal BindingCollection(XElement element, ServerManager manager) : base(element, manager, "binding", (e, m) => new Binding(e, m))
        {
        }

        public Binding Add(string bindingInformation, string bindingProtocol)
        {
            Binding binding = new Binding(new XElement("binding"), Manager);
            binding["protocol"] = bindingProtocol;
            binding["bindingInformation"] = bindingInformation;
            return Add(binding);
        }

        // An https binding with the certificate of that hash in that store.
        public Binding Add(string bindingInformation, byte[] certificateHash, string certificateStoreName)
        {
            Binding binding = Add(bindingInformation, "https");
            binding["certificateHash"] = Convert.ToHexString(certificateHash);
            binding["certificateStoreName"] = certificateStoreName;
            return binding;
        }
    }

    public class Binding : ConfigurationElement
    {
        internal Binding(XElement element, ServerManager manager) : base(element, manager)
        {
        }

        public string Protocol
        {
            get { return (string)this["protocol"]; }
        }

        public string BindingInformation
        {
            get { return (string)this["bindingInformation"]; }
            set { this["bindingInformation"] = value; }
        }

        // The address and port of "ip:port:host"; null where they are not an IP endpoint.
        public IPEndPoint EndPoint
        {
            get
            {
                string[] arr = BindingInformation.Split(':');
                IPAddress address = IPAddress.Any;
                if (arr.Length < 2 || !int.TryParse(arr[1], out int iPort) || (arr[0] != "*" && !IPAddress.TryParse(arr[0], out address)))
                {
                    return null;
                }
                return new IPEndPoint(address, iPort);
            }
        }

        public byte[] CertificateHash
        {
            get { return Convert.FromHexString((string)this["certificateHash"]); }
        }
    }

    public class ApplicationCollection : ConfigurationElementCollectionBase<Application>
    {
        internal ApplicationCollection(XElement element, ServerManager manager) : base(element, manager, "application", (e, m) => new Application(e, m))
        {
        }

        public new Application this[string path]
        {
            get { return Find("path", path); }
        }
    }

    public class Application : ConfigurationElement
    {
        internal Application(XElement element, ServerManager manager) : base(element, manager)
        {
        }

        public string ApplicationPoolName
        {
            get { return (string)this["applicationPool"]; }
            set { this["applicationPool"] = value; }
        }

        public VirtualDirectoryCollection VirtualDirectories
        {
            get { return new VirtualDirectoryCollection(Element, Manager); }
        }
    }

    public class VirtualDirectoryCollection : ConfigurationElementCollectionBase<VirtualDirectory>
    {
        internal VirtualDirectoryCollection(XElement element, ServerManager manager) : base(element, manager, "virtualDirectory", (e, m) => new VirtualDirectory(e, m))
        {
        }

        public new VirtualDirectory this[string path]
        {
            get { return Find("path", path); }
        }

        public VirtualDirectory CreateElement()
        {
            return new VirtualDirectory(new XElement("virtualDirectory"), Manager);
        }
    }

    public class VirtualDirectory : ConfigurationElement
    {
        internal VirtualDirectory(XElement element, ServerManager manager) : base(element, manager)
        {
        }

        public string Path
        {
            get { return (string)this["path"]; }
            set { this["path"] = value; }
        }

        public string PhysicalPath
        {
            get { return (string)this["physicalPath"]; }
            set { this["physicalPath"] = value; }
        }

        public string UserName
        {
            get { return (string)this["userName"]; }
            set { this["userName"] = value; }
        }

        public string Password
        {
            get { return (string)this["password"]; }
            set { this["password"] = value; }
        }
    }

    public class ApplicationPoolCollection : ConfigurationElementCollectionBase<ApplicationPool>
    {
        internal ApplicationPoolCollection(XElement element, ServerManager manager) : base(element, manager, "add", (e, m) => new ApplicationPool(e, m))
        {
        }

        public new ApplicationPool this[string name]
        {
            get { return Find("name", name); }
        }

        /// <summary>
        /// A name already in the collection is added again as a second entry, because no check is
        /// made before the base Add. The library refuses a duplicate pool name.
        /// </summary>
        public ApplicationPool Add(string name)
        {
            ApplicationPool pool = new ApplicationPool(new XElement("add"), Manager);
            pool["name"] = name;
            return Add(pool);
        }
    }

    public class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XElement element, ServerManager manager) : base(element, manager)
        {
        }

        public string Name
        {
            get { return (string)this["name"]; }
        }

        public string ManagedRuntimeVersion
        {
            get { return (string)this["managedRuntimeVersion"]; }
            set { this["managedRuntimeVersion"] = value; }
        }

        public ManagedPipelineMode ManagedPipelineMode
        {
            get { return (string)this["managedPipelineMode"] == "Classic" ? ManagedPipelineMode.Classic : ManagedPipelineMode.Integrated; }
            set { this["managedPipelineMode"] = value; }
        }

        public bool Enable32BitAppOnWin64
        {
            get { return (string)this["enable32BitAppOnWin64"] == "true"; }
            set { this["enable32BitAppOnWin64"] = value; }
        }
    }
}
