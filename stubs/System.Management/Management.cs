// Stand-in for WMI's System.Management, which Mono leaves unimplemented. Only the members that
// OrbitReader40Setup calls. It answers "SELECT * FROM Win32_ComputerSystem" with one object whose
// UserName is the user running this process, as DOMAIN\user. Mono loads this unsigned assembly,
// put beside the one that uses it, in place of its own.
using System;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementScope
    {
        public ManagementScope(string path)
        {
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        internal string QueryString { get; private set; }
    }

    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return Properties[propertyName]; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class ManagementObjectSearcher
    {
        private readonly ObjectQuery _query;

        /// <summary>
        /// The scope is ignored here, whereas System.Management runs the query in the namespace
        /// that the scope names.
        /// </summary>
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            _query = query;
        }

        public ManagementObjectCollection Get()
        {
            if (!_query.QueryString.Trim().Equals("SELECT * FROM Win32_ComputerSystem", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("This stand-in answers only SELECT * FROM Win32_ComputerSystem.");
            ManagementObject computerSystem = new ManagementObject();
            // UserName is the process user here, while on Windows Win32_ComputerSystem reports the
            // user logged on to the console, who can differ.
            computerSystem.Properties["UserName"] = Environment.UserDomainName + "\\" + Environment.UserName;
            return new ManagementObjectCollection(new List<ManagementBaseObject> { computerSystem });
        }
    }

    public class ManagementObjectCollection
    {
        private readonly List<ManagementBaseObject> _objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            _objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(_objects.GetEnumerator());
        }

        public class ManagementObjectEnumerator : IDisposable
        {
            private List<ManagementBaseObject>.Enumerator _enumerator;

            internal ManagementObjectEnumerator(List<ManagementBaseObject>.Enumerator enumerator)
            {
                _enumerator = enumerator;
            }

            public ManagementBaseObject Current
            {
                get { return _enumerator.Current; }
            }

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }

            public void Dispose()
            {
                _enumerator.Dispose();
            }
        }
    }
}
