// Stand-in for the IIS metabase as ADSI shows it (DirectoryEntry over "IIS://localhost/..."), with
// the members that 035 UnInstall and 036 WebShopInstaller call. IIS is a host that is not here: the
// metabase lives in this process and holds the W3SVC node and what callers add to it; a change is
// in place at once (CommitChanges has nothing left to write). Other schemes (LDAP) are refused.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace System.DirectoryServices
{
    public class DirectoryEntry
    {
        private class Node
        {
            public string Name, SchemaClassName;
            public Node Parent;
            public readonly List<Node> Children = new List<Node>();
            public readonly Dictionary<string, PropertyValueCollection> Properties =
                new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);
        }

        private static readonly Node Metabase = NewRoot();
        private readonly string path;

        private static Node NewRoot()
        {
            var root = new Node { Name = "localhost", SchemaClassName = "IIsComputer" };
            root.Children.Add(new Node { Name = "W3SVC", SchemaClassName = "IIsWebService", Parent = root });
            return root;
        }

        public DirectoryEntry(string path)
        {
            this.path = path;
        }

        private static Node Find(string path)
        {
            const string scheme = "IIS://";
            if (path == null || !path.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Only the IIS metabase (IIS://localhost/...) is here: " + path);
            string[] parts = path.Substring(scheme.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || !parts[0].Equals(Metabase.Name, StringComparison.OrdinalIgnoreCase))
                return null;
            Node node = Metabase;
            lock (Metabase)
            {
                for (int i = 1; i < parts.Length && node != null; i++)
                    node = node.Children.FirstOrDefault(c => c.Name.Equals(parts[i], StringComparison.OrdinalIgnoreCase));
            }
            return node;
        }

        private Node Bound
        {
            get
            {
                Node node = Find(path);
                if (node == null)
                    throw new COMException("The system cannot find the path specified: " + path, unchecked((int)0x80070003));
                return node;
            }
        }

        public static bool Exists(string path)
        {
            return Find(path) != null;
        }

        public string Name { get { return Bound.Name; } }

        public string SchemaClassName { get { return Bound.SchemaClassName; } }

        public DirectoryEntries Children { get { return new DirectoryEntries(this); } }

        /// <summary>
        /// Properties reads and writes the shared node itself, so a value set here is seen at once
        /// by every entry for that path; System.DirectoryServices keeps such changes in the entry's
        /// own cache until CommitChanges.
        /// </summary>
        public PropertyCollection Properties { get { return new PropertyCollection(Bound.Properties); } }

        /// <summary>Changes are in place already; binding still fails for a missing entry.</summary>
        public void CommitChanges()
        {
            Node bound = Bound;
        }

        public void DeleteTree()
        {
            Node node = Bound;
            lock (Metabase)
                node.Parent.Children.Remove(node);
        }

        /// <summary>AppCreate makes the node an application: AppRoot is its metabase path.</summary>
        public object Invoke(string methodName, params object[] args)
        {
            // args is never read, so the in-process flag that IIS's AppCreate takes has no effect
            // in this stub.
            Node node = Bound;
            if (!methodName.Equals("AppCreate", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("The IIS stand-in has no method " + methodName);
            var names = new List<string>();
            for (Node n = node; n.Parent != null; n = n.Parent)
                names.Insert(0, n.Name);
            Properties["AppRoot"].Value = "/LM/" + string.Join("/", names);
            return null;
        }

        public object InvokeGet(string propertyName)
        {
            return Properties[propertyName].Value;
        }

        public class DirectoryEntries : IEnumerable
        {
            private readonly DirectoryEntry parent;

            internal DirectoryEntries(DirectoryEntry parent)
            {
                this.parent = parent;
            }

            public DirectoryEntry Add(string name, string schemaClassName)
            {
                Node node = parent.Bound;
                lock (Metabase)
                {
                    if (node.Children.Any(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                        throw new COMException("Cannot create a file when that file already exists: " + name, unchecked((int)0x800700B7));
                    // The child exists as soon as Add returns, whereas System.DirectoryServices
                    // creates it in the directory only when CommitChanges is called on the
                    // returned entry.
                    node.Children.Add(new Node { Name = name, SchemaClassName = schemaClassName, Parent = node });
                }
                return new DirectoryEntry(parent.path.TrimEnd('/') + "/" + name);
            }

            public IEnumerator GetEnumerator()
            {
                Node node = parent.Bound;
                string prefix = parent.path.TrimEnd('/') + "/";
                lock (Metabase)
                    return node.Children.Select(c => new DirectoryEntry(prefix + c.Name)).ToList().GetEnumerator();
            }
        }
    }

    public class PropertyCollection : IEnumerable
    {
        private readonly Dictionary<string, PropertyValueCollection> values;

        internal PropertyCollection(Dictionary<string, PropertyValueCollection> values)
        {
            this.values = values;
        }

        public PropertyValueCollection this[string propertyName]
        {
            get
            {
                lock (values)
                {
                    PropertyValueCollection pvc;
                    if (!values.TryGetValue(propertyName, out pvc))
                        values[propertyName] = pvc = new PropertyValueCollection(propertyName);
                    return pvc;
                }
            }
        }

        /// <summary>Yields the PropertyValueCollection of each property that holds a value.</summary>
        public IEnumerator GetEnumerator()
        {
            lock (values)
                return values.Values.Where(v => v.Count > 0).ToList().GetEnumerator();
        }
    }

    public class PropertyValueCollection : CollectionBase
    {
        internal PropertyValueCollection(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }

        /// <summary>Null when empty, the value when single, an object[] when several.</summary>
        public object Value
        {
            get { return Count == 0 ? null : Count == 1 ? List[0] : InnerList.ToArray(); }
            set
            {
                Clear();
                if (value is object[])
                    InnerList.AddRange((object[])value);
                else if (value != null)
                    List.Add(value);
            }
        }

        /// <summary>Setting index 0 of an empty property gives it its first value.</summary>
        public object this[int index]
        {
            get { return List[index]; }
            set
            {
                if (index == Count)
                    List.Add(value);
                else
                    List[index] = value;
            }
        }
    }
}
