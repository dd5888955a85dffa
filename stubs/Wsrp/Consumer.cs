// Stand-in for the WSRP consumer library and its remote producers: EPiServer.Wsrp.*, and, built
// with BRADEZO by stubs/BradeZo.Wsrp, the older BradeZo.Wsrp.* that the older admin classes use.
// It keeps producers, the client page's portlet windows and their keys in memory. A Producer is a
// plain stand-in for a remote producer server. Written from the add-on's calls.
using System.Collections;
using System.Collections.Generic;
using System.Web;
using EPiServer.BaseLibrary;

#if BRADEZO
namespace BradeZo.Wsrp.V1.Types
#else
namespace EPiServer.Wsrp.V1.Types
#endif
{
    public class LocalizedString
    {
        public string value;
        public string lang;

        public LocalizedString(string value, string lang)
        {
            this.value = value;
            this.lang = lang;
        }
    }

    public class PortletDescription
    {
        public string portletHandle;
        public LocalizedString title;
        public LocalizedString displayName;
    }

    public class ServiceDescription
    {
        public PortletDescription[] offeredPortlets;
    }
}

#if BRADEZO
namespace BradeZo.Wsrp.Consumer.Driver
#else
namespace EPiServer.Wsrp.Consumer.Driver
#endif
{
    /// <summary>
    /// Names a portlet by its producer and handle.
    /// </summary>
    public class DefaultPortletKey : IPortletKey
    {
        private string _producerId;
        private string _portletHandle;

        public DefaultPortletKey(string producerId, string portletHandle)
        {
            _producerId = producerId;
            _portletHandle = portletHandle;
        }

        public string ProducerId
        {
            get { return _producerId; }
        }

        public string PortletHandle
        {
            get { return _portletHandle; }
        }
    }
}

#if BRADEZO
namespace BradeZo.Wsrp.Consumer
#else
namespace EPiServer.Wsrp.Consumer
#endif
{
    public interface IPortletKey
    {
        string ProducerId { get; }
        string PortletHandle { get; }
    }

    /// <summary>
    /// A remote producer as the consumer sees it.
    /// </summary>
    public interface IProducer : IItem
    {
        string ProducerId { get; }

        /// <summary>
        /// Asks the producer for the portlets it offers.
        /// </summary>
        V1.Types.ServiceDescription ServiceDescription { get; }

        /// <summary>
        /// The description of one offered portlet, or null when the producer does not offer it.
        /// </summary>
        V1.Types.PortletDescription PortletDescription(string portletHandle);

        /// <summary>
        /// Asks the producer for the markup of one of its portlets.
        /// </summary>
        string GetMarkup(string portletHandle);
    }

    /// <summary>
    /// A plain stand-in for a remote producer server: it offers the portlets given to Offer, each
    /// with a title and its markup.
    /// </summary>
    public class Producer : IProducer
    {
        private string _producerId;
        private string _name;
        private readonly Dictionary<string, string[]> _portlets = new Dictionary<string, string[]>();

        public Producer(string producerId, string name)
        {
            _producerId = producerId;
            _name = name;
        }

        public void Offer(string portletHandle, string title, string markup)
        {
            _portlets[portletHandle] = new string[] { title, markup };
        }

        public object Id
        {
            get { return _producerId; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string ProducerId
        {
            get { return _producerId; }
        }

        public V1.Types.ServiceDescription ServiceDescription
        {
            get
            {
                List<V1.Types.PortletDescription> offered = new List<V1.Types.PortletDescription>();
                foreach (string portletHandle in _portlets.Keys)
                {
                    offered.Add(PortletDescription(portletHandle));
                }
                V1.Types.ServiceDescription description = new V1.Types.ServiceDescription();
                description.offeredPortlets = offered.ToArray();
                return description;
            }
        }

        public V1.Types.PortletDescription PortletDescription(string portletHandle)
        {
            string[] portlet;
            if (!_portlets.TryGetValue(portletHandle, out portlet))
            {
                return null;
            }
            V1.Types.PortletDescription description = new V1.Types.PortletDescription();
            description.portletHandle = portletHandle;
            description.title = new V1.Types.LocalizedString(portlet[0], "en");
            return description;
        }

        public string GetMarkup(string portletHandle)
        {
            return _portlets[portletHandle][1];
        }
    }

    /// <summary>
    /// The producers that the consumer knows, by producer id.
    /// </summary>
    public class ProducerRegistry : IEnumerable
    {
        private readonly Dictionary<string, IProducer> _producers = new Dictionary<string, IProducer>();

        public IProducer this[string producerId]
        {
            get
            {
                IProducer producer;
                return _producers.TryGetValue(producerId, out producer) ? producer : null;
            }
        }

        public void Add(IProducer producer)
        {
            _producers[producer.ProducerId] = producer;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string, IProducer> entry in _producers)
            {
#if BRADEZO
                yield return new DictionaryEntry(entry.Key, entry.Value);
#else
                yield return new KeyValuePair<object, IItem>(entry.Key, entry.Value);
#endif
            }
        }
    }

    public interface IWsrpPortlet
    {
        IPortletKey PortletKey { get; }

        string GetMarkup();
    }

    /// <summary>
    /// Gives the portlet of a key: that producer's portlet, or null when it offers none.
    /// </summary>
    public class PortletRegistry
    {
        private ProducerRegistry _producers;

        internal PortletRegistry(ProducerRegistry producers)
        {
            _producers = producers;
        }

        public IWsrpPortlet this[IPortletKey key]
        {
            get
            {
                IProducer producer = _producers[key.ProducerId];
                if (producer == null || producer.PortletDescription(key.PortletHandle) == null)
                {
                    return null;
                }
                return new WsrpPortlet(key, producer);
            }
        }

        private class WsrpPortlet : IWsrpPortlet
        {
            private IPortletKey _key;
            private IProducer _producer;

            internal WsrpPortlet(IPortletKey key, IProducer producer)
            {
                _key = key;
                _producer = producer;
            }

            public IPortletKey PortletKey
            {
                get { return _key; }
            }

            public string GetMarkup()
            {
                return _producer.GetMarkup(_key.PortletHandle);
            }
        }
    }

    public class ConsumerEnvironment
    {
        private readonly ProducerRegistry _producerRegistry = new ProducerRegistry();
        private readonly PortletRegistry _portletRegistry;

        internal ConsumerEnvironment()
        {
            _portletRegistry = new PortletRegistry(_producerRegistry);
        }

        public ProducerRegistry ProducerRegistry
        {
            get { return _producerRegistry; }
        }

        public PortletRegistry PortletRegistry
        {
            get { return _portletRegistry; }
        }
    }

    /// <summary>
    /// The portlet windows of the page being served: the key of each window by its id.
    /// </summary>
    public class ClientPage
    {
        private readonly Dictionary<string, IPortletKey> _portlets = new Dictionary<string, IPortletKey>();

        public Dictionary<string, IPortletKey> Portlets
        {
            get { return _portlets; }
        }
    }

    public static class ConsumerContext
    {
        private static readonly ConsumerEnvironment _environment = new ConsumerEnvironment();
        private static readonly ClientPage _noRequestPage = new ClientPage();

        public static ConsumerEnvironment ConsumerEnvironment
        {
            get { return _environment; }
        }

        /// <summary>
        /// The client page of the current request, or one shared page outside a request.
        /// </summary>
        public static ClientPage ClientPage
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null)
                {
                    return _noRequestPage;
                }
                ClientPage page = (ClientPage)context.Items[typeof(ClientPage)];
                if (page == null)
                {
                    page = new ClientPage();
                    context.Items[typeof(ClientPage)] = page;
                }
                return page;
            }
        }
    }
}
