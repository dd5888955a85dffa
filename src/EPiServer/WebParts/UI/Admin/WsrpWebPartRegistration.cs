using System;
using System.Collections.Generic;
using EPiServer.WebParts.WebControls.Wsrp;
using EPiServer.Wsrp.Consumer;
using System.Data;
using EPiServer.Wsrp.V1.Types;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI;

namespace EPiServer.WebParts.UI.Admin
{
    /// <summary>
    /// Class representing a WSRP web part registration.
    /// </summary>
    public class WsrpWebPartRegistration : WebPartRegistration
    {
        private string _producerId;
        private string _portletHandle;
        /// <summary>
        /// The portlet name is fetched from the producer on demand, so it is excluded from
        /// serialization and refetched after.
        /// </summary>
        [NonSerialized()]
        private string _portletName;

        protected internal WsrpWebPartRegistration(WebPartRegistrationData registrationData)
            : base(registrationData)
        { 
            //Empty (but non-public)
        }

        /// <summary>
        /// The WSRP producer id
        /// </summary>
        public string ProducerId
        {
            get
            {
                if(_producerId == null)
                {
                    // Throws if the registration has no "ProducerId" parameter; a parameter of a
                    // non-string type fails the cast.
                    _producerId = (string)RegistrationData.Parameters["ProducerId"].GetParsedValue();
                }
                return _producerId;
            }
        }

        /// <summary>
        /// The WSRP portlet handle.
        /// </summary>
        public string PortletHandle
        {
            get
            {
                if(_portletHandle == null)
                {
                    _portletHandle = (string)RegistrationData.Parameters["PortletHandle"].GetParsedValue();
                }
                return _portletHandle;
            }
        }

        /// <summary>
        /// The name of the portlet.
        /// </summary>
        public string PortletName
        {
            get
            {
                if(_portletName == null)
                {
                    // Contacts the producer registry for the description title; the result is
                    // cached for the lifetime of this instance.
                    _portletName = ConsumerContext.ConsumerEnvironment.ProducerRegistry[ProducerId].PortletDescription(PortletHandle).title.value;
                }
                return _portletName;
            }
        }

        /// <summary>
        /// Creates a new <c>WsrpWebPart</c> instance from the information stored in the current registration.
        /// </summary>
        /// <param name="id">The id to give the control.</param>
        /// <returns>A new web part control.</returns>
        /// <seealso cref="WsrpWebPart"/>
        public override WebPart CreateWebPartControl(string id)
        {
            // The window id is deterministic for a producer and handle pair, so the same
            // registration maps to the same portlet window across requests. Negative hash values
            // produce a '-', replaced because the id is used as a control ID; for example "wp1"
            // with a combined hash of -42 gives "wp1__42". Different pairs can collide on the
            // hash.
            string windowID = id + "_" + (ProducerId.GetHashCode() ^ PortletHandle.GetHashCode()).ToString().Replace('-', '_');

            PortletManager pManager = PortletManager.GetCurrentPortletManager();
            // Adding the portlet only once keeps repeated creations with the same id from
            // registering duplicate windows.
            if(!pManager.ContainsWindowId(windowID))
            {
                PortletManager.GetCurrentPortletManager().AddPortlet(ProducerId, PortletHandle, windowID);
            }

            return new WsrpWebPart(windowID) { ID = windowID };
        }

        /// <summary>
        /// Determines whether the registration corresponds to the provided web user control type.
        /// </summary>
        /// <param name="instance">The web part instance to check.</param>
        /// <returns>True if <c>instance</c> is an instance of the 
        /// type stored in the registration.</returns>
        public override bool IsInstanceOf(Control instance)
        {
            PortletDataControl ctrl = instance as PortletDataControl;
            if (ctrl == null) return false;
            // Throws if the window id is not in the client page's portlets or the stored key is
            // not a DefaultPortletKey.
            EPiServer.Wsrp.Consumer.Driver.DefaultPortletKey key = (EPiServer.Wsrp.Consumer.Driver.DefaultPortletKey)ConsumerContext.ClientPage.Portlets[ctrl.WindowId];
            IWsrpPortlet portlet = ConsumerContext.ConsumerEnvironment.PortletRegistry[key];
            if (portlet == null) return false;
            if (portlet.PortletKey.ProducerId != this.ProducerId) return false;
            if (portlet.PortletKey.PortletHandle != this.PortletHandle) return false;
            return true;
        }

        /// <summary>
        /// Gets a data table that contains all the available WSRP producers.
        /// </summary>
        /// <returns>A data table</returns>
        public static DataTable GetProducers()
        {
            DataTable producerTable = new DataTable("Types");
            producerTable.Columns.Add("Name", typeof(string));
            producerTable.Columns.Add("ProducerId", typeof(string));
            foreach(System.Collections.Generic.KeyValuePair<object, EPiServer.BaseLibrary.IItem> entry in ConsumerContext.ConsumerEnvironment.ProducerRegistry)
            {
                DataRow row = producerTable.NewRow();
                IProducer producer = (IProducer)entry.Value;
                row["Name"] = producer.Name;
                row["ProducerId"] = producer.ProducerId;
                producerTable.Rows.Add(row);
            }
            return producerTable;
        }

        /// <summary>
        /// Gets a data table that contains all the available portlets for the provided WSRP producer.
        /// </summary>
        /// <param name="producerId">The registered producer id.</param>
        /// <returns>A data table containing all the available portlets.</returns>
        public static DataTable GetPortlets(string producerId)
        {
            DataTable portletTable = new DataTable("Types");
            portletTable.Columns.Add("Name", typeof(string));
            portletTable.Columns.Add("PortletHandle", typeof(string));
            IProducer producer = ConsumerContext.ConsumerEnvironment.ProducerRegistry[producerId];
            bool pingResult;
            ServiceDescription serviceDescription = null;
            // Reading the service description calls the producer; any failure is treated as an
            // unreachable producer and yields an empty table instead of an error.
            try
            {
                serviceDescription = producer.ServiceDescription;
                pingResult = true;
            }
            catch
            {
                pingResult = false;
            }
            if (pingResult)
            {
                PortletDescription[] portlets = serviceDescription.offeredPortlets ?? new PortletDescription[0];
                foreach (PortletDescription portletDescription in portlets)
                {
                    DataRow row = portletTable.NewRow();
                    // A missing title gets a placeholder on the shared description object, which the
                    // row then uses.
                    if(portletDescription.title == null) portletDescription.title = new LocalizedString("-", "EN");
                    row["Name"] = portletDescription.title.value;
                    row["PortletHandle"] = portletDescription.portletHandle;
                    portletTable.Rows.Add(row);
                }
            }
            return portletTable;
        }
    }
}
