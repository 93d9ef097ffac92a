// Stand-in for Microsoft.Web.Administration, IIS's configuration API, which only talks to IIS on Windows.
// It keeps IIS's configuration in the applicationHost.config file named by the environment variable
// APPHOST_CONFIG, in IIS's own XML layout, and each site's running state in the file beside it
// (<config>.state). Only the members that the programs call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public enum ObjectState { Starting, Started, Stopping, Stopped }

    public enum ManagedPipelineMode { Integrated, Classic }

    public class ServerManager : IDisposable
    {
        private readonly string strConfigPath;
        private readonly XDocument doc;
        private bool bChanged;

        public ServerManager()
        {
            strConfigPath = Environment.GetEnvironmentVariable("APPHOST_CONFIG");
            doc = XDocument.Load(strConfigPath);
            doc.Changed += (sender, e) => bChanged = true;
        }

        /// <summary>
        /// The serverName argument is ignored, and the local file named by APPHOST_CONFIG is
        /// opened. The library instead opens the configuration of the named remote server.
        /// </summary>
        public static ServerManager OpenRemote(string serverName)
        {
            return new ServerManager();
        }

        public SiteCollection Sites
        {
            get { return new SiteCollection(Child(doc.Root, "system.applicationHost/sites"), this); }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get { return new ApplicationPoolCollection(Child(doc.Root, "system.applicationHost/applicationPools"), this); }
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(doc.Root, this);
        }

        // Writes the file only when this manager changed something, so that it does not overwrite what another wrote.
        public void CommitChanges()
        {
            if (bChanged)
            {
                doc.Save(strConfigPath);
                bChanged = false;
            }
        }

        public void Dispose()
        {
        }

        // The element at the path of child names under parent, made where it is not there yet; making it is no change.
        internal XElement Child(XElement parent, string strPath, string strAttribute = null, string strValue = null)
        {
            bool bWasChanged = bChanged;
            foreach (string strName in strPath.Split('/'))
            {
                XElement child = parent.Elements(strName).FirstOrDefault(e => strAttribute == null || string.Equals((string)e.Attribute(strAttribute), strValue, StringComparison.OrdinalIgnoreCase));
                if (child == null)
                {
                    child = new XElement(strName);
                    if (strAttribute != null)
                    {
                        child.SetAttributeValue(strAttribute, strValue);
                    }
                    parent.Add(child);
                }
                parent = child;
            }
            bChanged = bWasChanged;
            return parent;
        }

        private string StateFile
        {
            get { return strConfigPath + ".state"; }
        }

        private List<string> StateLines()
        {
            return File.Exists(StateFile) ? File.ReadAllLines(StateFile).ToList() : new List<string>();
        }

        // A site never stopped reports Started.
        internal ObjectState GetState(long id)
        {
            string strLine = StateLines().FirstOrDefault(l => l.StartsWith(id + "="));
            return strLine == null ? ObjectState.Started : Enum.Parse<ObjectState>(strLine.Substring(strLine.IndexOf('=') + 1));
        }

        internal void SetState(long id, ObjectState state)
        {
            List<string> lines = StateLines();
            lines.RemoveAll(l => l.StartsWith(id + "="));
            lines.Add(id + "=" + state);
            File.WriteAllLines(StateFile, lines);
        }
    }

    public class Configuration
    {
        private readonly XElement root;
        private readonly ServerManager manager;

        internal Configuration(XElement root, ServerManager manager)
        {
            this.root = root;
            this.manager = manager;
        }

        /// <summary>
        /// Any section path is created on demand here, so a misspelt path yields an empty section.
        /// The library raises an error for a section that its schema does not declare.
        /// </summary>
        public ConfigurationSection GetSection(string sectionPath)
        {
            return new ConfigurationSection(manager.Child(root, sectionPath), manager);
        }

        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            return new ConfigurationSection(manager.Child(manager.Child(root, "location", "path", locationPath), sectionPath), manager);
        }
    }

    public class ConfigurationAttribute
    {
        private readonly XElement element;
        private readonly string strName;

        internal ConfigurationAttribute(XElement element, string strName)
        {
            this.element = element;
            this.strName = strName;
        }

        public object Value
        {
            // This always returns a string, and an absent attribute gives an empty string. The
            // library returns the value typed by the schema (bool, long and so on), or the
            // schema's default when the attribute is unset.
            get { return (string)element.Attribute(strName) ?? ""; }
            set { element.SetAttributeValue(strName, ConfigurationElement.Format(value)); }
        }
    }

    public class ConfigurationAttributeCollection
    {
        private readonly XElement element;

        internal ConfigurationAttributeCollection(XElement element)
        {
            this.element = element;
        }

        public int Count
        {
            get { return element.Attributes().Count(); }
        }

        public ConfigurationAttribute this[int index]
        {
            get { return new ConfigurationAttribute(element, element.Attributes().ElementAt(index).Name.LocalName); }
        }

        public ConfigurationAttribute this[string name]
        {
            get { return new ConfigurationAttribute(element, name); }
        }
    }

    public class ConfigurationElement
    {
        internal readonly XElement Element;
        internal readonly ServerManager Manager;

        internal ConfigurationElement(XElement element, ServerManager manager)
        {
            Element = element;
            Manager = manager;
        }

        // Values are kept as the strings in the file, booleans in lower case.
        internal static string Format(object value)
        {
            string strValue = Convert.ToString(value, CultureInfo.InvariantCulture);
            return value is bool ? strValue.ToLowerInvariant() : strValue;
        }

        public object this[string attributeName]
        {
            get { return GetAttributeValue(attributeName); }
            set { SetAttributeValue(attributeName, value); }
        }

        public ConfigurationAttributeCollection Attributes
        {
            get { return new ConfigurationAttributeCollection(Element); }
        }

        public ConfigurationAttribute GetAttribute(string attributeName)
        {
            return new ConfigurationAttribute(Element, attributeName);
        }

        public object GetAttributeValue(string attributeName)
        {
            return GetAttribute(attributeName).Value;
        }

        public void SetAttributeValue(string attributeName, object value)
        {
            GetAttribute(attributeName).Value = value;
        }

        public ConfigurationElementCollection GetCollection()
        {
            return new ConfigurationElementCollection(Element, Manager);
        }

        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            return new ConfigurationElementCollection(Manager.Child(Element, collectionName), Manager);
        }
    }

    public class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XElement element, ServerManager manager) : base(element, manager)
        {
        }
    }

    // The child elements named strTag (all of them where strTag is null) of one element, as a collection.
    public class ConfigurationElementCollectionBase<T> : ConfigurationElement, IEnumerable<T> where T : ConfigurationElement
    {
        private readonly string strTag;
        private readonly Func<XElement, ServerManager, T> create;

        internal ConfigurationElementCollectionBase(XElement element, ServerManager manager, string strTag, Func<XElement, ServerManager, T> create) : base(element, manager)
        {
            this.strTag = strTag;
            this.create = create;
        }

        private List<XElement> Items
        {
            get { return (strTag == null ? Element.Elements() : Element.Elements(strTag)).ToList(); }
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public T this[int index]
        {
            get { return create(Items[index], Manager); }
        }

        // The item whose key attribute matches without regard to case, as IIS compares names; null when absent.
        protected T Find(string strKeyAttribute, string strKey)
        {
            XElement item = Items.FirstOrDefault(e => string.Equals((string)e.Attribute(strKeyAttribute), strKey, StringComparison.OrdinalIgnoreCase));
            return item == null ? null : create(item, Manager);
        }

        /// <summary>
        /// No key is checked here, so an entry whose key already exists is added a second time. The
        /// library throws for a duplicate collection entry.
        /// </summary>
        public T Add(T element)
        {
            Element.Add(element.Element);
            return element;
        }

        public T AddAt(int index, T element)
        {
            if (index < Count)
            {
                Items[index].AddBeforeSelf(element.Element);
                return element;
            }
            return Add(element);
        }

        public void Remove(T element)
        {
            element.Element.Remove();
        }

        public void RemoveAt(int index)
        {
            Items[index].Remove();
        }

        public void Clear()
        {
            Items.ForEach(e => e.Remove());
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.Select(e => create(e, Manager)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationElementCollection : ConfigurationElementCollectionBase<ConfigurationElement>
    {
        internal ConfigurationElementCollection(XElement element, ServerManager manager) : base(element, manager, null, (e, m) => new ConfigurationElement(e, m))
        {
        }

        public ConfigurationElement CreateElement(string elementTagName)
        {
            return new ConfigurationElement(new XElement(elementTagName), Manager);
        }
    }
}
