/*
 * Wraps a stored web part registration that points at a remote WSRP portlet, identified by a
 * producer ID and a portlet handle read from the registration's parameters. The producer ID and
 * handle are parsed on first access and cached, and the display name is fetched from the
 * producer's portlet description. CreateWebPartControl turns the pair into a window ID, registers
 * it with the current portlet manager and returns a web part bound to it. IsInstanceOf reverses
 * that lookup for an existing control. Two static helpers build the producer and portlet tables
 * used to choose the pair.
 */
using System;
using System.Data;
using System.Web.UI;


using EPiServer;
using EPiServer.Core;

namespace EPiServer.WebParts.Admin
{
	public class WsrpWebPartRegistration : WebPartRegistration
	{
		private string _producerId;
		private string _portletHandle;
		/// <summary>
		/// Not serialized, so after deserialization it is null again and the getter fetches the
		/// title once more.
		/// </summary>
		[NonSerialized]
		private string _portletName;

		protected internal WsrpWebPartRegistration(WebPartRegistrationData registrationData) : base(registrationData)
		{ }

		public string ProducerId
		{
			get
			{
				if (_producerId == null)
				{
					_producerId = (string)RegistrationData.Parameters["ProducerId"].GetParsedValue();
				}
				return _producerId;
			}
		}

		public string PortletHandle
		{
			get
			{
				if (_portletHandle == null)
				{
					_portletHandle = (string)RegistrationData.Parameters["PortletHandle"].GetParsedValue();
				}
				return _portletHandle;
			}
		}

		public string PortletName
		{
			get
			{
				if (_portletName == null)
				{
					// Needs a round trip to the producer for the portlet description, so the title
					// is cached after the first call.
					_portletName = BradeZo.Wsrp.Consumer.ConsumerContext.ConsumerEnvironment.ProducerRegistry[ProducerId].PortletDescription(PortletHandle).title.value;
				}
				return _portletName;
			}
		}

		public override System.Web.UI.WebControls.WebParts.WebPart CreateWebPartControl(string id)
		{
			// The window ID appends the XOR of both hash codes with '-' replaced by '_', so id
			// "wp1" and a combined hash of -123 give "wp1__123".
			string windowid = id + "_" + ((ProducerId.GetHashCode()) ^ (PortletHandle.GetHashCode())).ToString().Replace('-', '_');

			EPiServer.WebParts.WebControls.Wsrp.PortletManager portletManager = WebControls.Wsrp.PortletManager.GetCurrentPortletManager();
			// Registers the portlet only for a new window ID, so creating the control again for
			// the same pair reuses the existing portlet.
			if (!portletManager.ContainsWindowId(windowid))
			{
				WebControls.Wsrp.PortletManager.GetCurrentPortletManager().AddPortlet(ProducerId, PortletHandle, windowid);
			}
			return new EPiServer.WebParts.WebControls.Wsrp.WsrpWebPart(windowid) { ID = windowid };
		}

		public override bool IsInstanceOf(System.Web.UI.Control instance)
		{
			WebControls.Wsrp.PortletDataControl portlet = instance as WebControls.Wsrp.PortletDataControl;
			if(portlet == null)
				return false;

			// Resolves the control's window ID to a portlet key on the client page, then the key
			// to the portlet.
			BradeZo.Wsrp.Consumer.Driver.DefaultPortletKey key = 
			   (BradeZo.Wsrp.Consumer.Driver.DefaultPortletKey)BradeZo.Wsrp.Consumer.ConsumerContext.ClientPage.Portlets[portlet.WindowId];

            BradeZo.Wsrp.Consumer.IWsrpPortlet wsrpPortlet = BradeZo.Wsrp.Consumer.ConsumerContext.ConsumerEnvironment.PortletRegistry[key];
			
            if (wsrpPortlet == null)
                return false;

			// Both producer ID and handle must match this registration for the control to count as
			// an instance.
			if (wsrpPortlet.PortletKey.ProducerId != ProducerId)
				return false;

			if (wsrpPortlet.PortletKey.PortletHandle != this.PortletHandle)
				return false;

			return true;
		}


		public static DataTable GetProducers()
		{
			DataTable oDataTable = new DataTable("Types");
			DataRow oDataRow;

			oDataTable.Columns.Add("Name", typeof(string));
			oDataTable.Columns.Add("ProducerId", typeof(string));

			// Adds one row per registry entry, taking the display name through the item interface
			// and the ID from the producer.
			foreach (System.Collections.DictionaryEntry o in BradeZo.Wsrp.Consumer.ConsumerContext.ConsumerEnvironment.ProducerRegistry) {
				oDataRow = oDataTable.NewRow();
				BradeZo.Wsrp.Consumer.IProducer p = o.Value as BradeZo.Wsrp.Consumer.IProducer;
				oDataRow["Name"] = ( (EPiServer.BaseLibrary.IItem) p).Name;
				oDataRow["ProducerId"] = p.ProducerId;
				oDataTable.Rows.Add(oDataRow);
			}
			return oDataTable;
		}

		public static DataTable GetPortlets(string producerId)
		{
			DataTable dataTable = new DataTable("Types");
			dataTable.Columns.Add("Name", typeof(string));
			dataTable.Columns.Add("PortletHandle", typeof(string));

            BradeZo.Wsrp.Consumer.IProducer producer = BradeZo.Wsrp.Consumer.ConsumerContext.ConsumerEnvironment.ProducerRegistry[producerId];

			bool okay;
			BradeZo.Wsrp.V1.Types.ServiceDescription sd = null;
			// Any failure while fetching the service description leaves the table with its columns
			// but no rows.
			try
			{
                sd = producer.ServiceDescription;
				okay = true;
			}
			catch
			{
				okay = false;
			}

			if (okay)
			{
				// A producer that offers no portlets yields an empty table.
				BradeZo.Wsrp.V1.Types.PortletDescription[] descriptions = sd.offeredPortlets ?? new BradeZo.Wsrp.V1.Types.PortletDescription[0];
				foreach (BradeZo.Wsrp.V1.Types.PortletDescription description in descriptions)
				{
					DataRow dataRow = dataTable.NewRow();
					// A missing title is filled with a placeholder on the shared description
					// object itself.
					if (description.title == null)
					{
						description.title = new BradeZo.Wsrp.V1.Types.LocalizedString("-", "EN");
					}
					dataRow["Name"] = description.title.value;
					dataRow["PortletHandle"] = description.portletHandle;
					dataTable.Rows.Add(dataRow);
				}
			}
			return dataTable;
		}	
	}
}
