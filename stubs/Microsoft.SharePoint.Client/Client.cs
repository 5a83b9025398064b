// Stand-in for the SharePoint client library and server, which no registry here serves: a site is one
// XML document, read from the site address at ExecuteQuery. Only the members that GetListIDs calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Client
{
    public class ClientContext : IDisposable
    {
        readonly Uri url;
        readonly List<ClientObject> queue = new List<ClientObject>();

        public ClientContext(Uri webFullUrl)
        {
            url = webFullUrl;
            Web = new Web { Find = site => site };
        }

        public Web Web { get; private set; }

        public void Load(ClientObject clientObject) { queue.Add(clientObject); }

        public IEnumerable<T> LoadQuery<T>(ClientObjectCollection<T> clientObjects) where T : ClientObject, new()
        {
            Load(clientObjects);
            return clientObjects;
        }

        public void ExecuteQuery()
        {
            XElement site = XDocument.Load(url.AbsoluteUri, LoadOptions.SetBaseUri).Root;
            foreach (ClientObject clientObject in queue)
                clientObject.Fill(site);
            queue.Clear();
        }

        public void Dispose() { }
    }

    public class ClientObject
    {
        internal Func<XElement, XElement> Find;
        internal XElement Element;

        internal virtual void Fill(XElement site) { Element = Find(site); }

        internal string Get(string name) { return (string)Element.Attribute(name); }
    }

    public class ClientObjectCollection<T> : ClientObject, IEnumerable<T> where T : ClientObject, new()
    {
        internal string Tag;
        readonly List<T> items = new List<T>();

        internal override void Fill(XElement site)
        {
            base.Fill(site);
            items.Clear();
            items.AddRange(Element.Elements(Tag).Select(e => new T { Element = e }));
        }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Web : ClientObject
    {
        public ListCollection Lists { get { return new ListCollection { Find = Find, Tag = "List" }; } }
    }

    public class ListCollection : ClientObjectCollection<List>
    {
        /// <summary>
        /// A missing title throws InvalidOperationException here when the query runs, while the
        /// real library reports a ServerException at ExecuteQuery.
        /// </summary>
        public List GetByTitle(string title)
        {
            return new List
            {
                Find = site => Find(site).Elements("List").FirstOrDefault(l => (string)l.Attribute("Title") == title)
                    ?? throw new InvalidOperationException("List '" + title + "' does not exist at site with URL '" + site.BaseUri + "'.")
            };
        }
    }

    public class List : ClientObject
    {
        public string Title { get { return Get("Title"); } }
        public Guid Id { get { return new Guid(Get("Id")); } }
        public FieldCollection Fields { get { return new FieldCollection { Find = Find, Tag = "Field" }; } }
        public FormCollection Forms { get { return new FormCollection { Find = Find, Tag = "Form" }; } }

        public ListItemCollection GetItems(CamlQuery query)
        {
            // Any view other than an empty <View/> throws here, while the real GetItems runs the
            // CAML query on the server.
            if (query.ViewXml != "<View/>")
                throw new NotSupportedException("Only an empty <View/> is supported.");
            return new ListItemCollection { Find = Find, Tag = "Item" };
        }
    }

    public class FieldCollection : ClientObjectCollection<Field> { }
    public class FormCollection : ClientObjectCollection<Form> { }
    public class ListItemCollection : ClientObjectCollection<ListItem> { }

    public class Field : ClientObject
    {
        public string Title { get { return Get("Title"); } }
        public string InternalName { get { return Get("InternalName"); } }
        public Guid Id { get { return new Guid(Get("Id")); } }
    }

    public class Form : ClientObject
    {
        public string ServerRelativeUrl { get { return Get("ServerRelativeUrl"); } }
        public Guid Id { get { return new Guid(Get("Id")); } }
    }

    public class ListItem : ClientObject
    {
        public int Id { get { return int.Parse(Get("Id")); } }
        /// <summary>
        /// The indexer gives the raw attribute string, or null if there is none, while the real
        /// ListItem gives the field's typed value.
        /// </summary>
        public object this[string fieldName] { get { return Get(fieldName); } }
    }

    public class CamlQuery
    {
        public string ViewXml { get; set; }
    }
}
