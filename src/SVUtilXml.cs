using System;
using System.IO;
using System.Xml;
using System.Text;

namespace spacedeskVideoWallSettings
{
    /// <summary>
    /// Keeps the client connect/disconnect history in an XML file. Each ClientID element holds its
    /// ID as a leading text node, followed by AdapterLUID, TargetID, IsConnected, ConnectTime and
    /// DisconnectTime. Every lookup walks NextSibling in that fixed order.
    /// </summary>
    class SVUtilXml
    {
        private XmlDocument m_XmlDocument;
        /// <summary>
        /// Set by FindByClientID(string) and consumed by Update, which replaces this node instead
        /// of appending a new one.
        /// </summary>
        private XmlNode m_NodeToReplace;

        /// Function Name: PublicLoad
        ///
        /// Load client ID list for displaying latest client list in tree list order.
        /// Function Param: N/A
        ///
        /// Function Return: N/A
        ///
        public void Load()
        {
            // Load must run before any lookup or Update, because they all use m_XmlDocument.
            if (false == File.Exists(SVConstants.SP_CONST_XML_FILE_PATH))
            {
                PrivateXmlFileCreate();
            }
            m_XmlDocument = new XmlDocument();
            m_XmlDocument.Load(SVConstants.SP_CONST_XML_FILE_PATH);
        }

        /// Function Name: PublicDelete
        /// 
        /// Delete the xml file if exist.
        /// Function Param: N/A
        /// 
        /// Function Return: N/A
        /// 
        public void Delete()
        {
            if (true == File.Exists(SVConstants.SP_CONST_XML_FILE_PATH))
            {
                File.Delete(SVConstants.SP_CONST_XML_FILE_PATH);
            }
        }

        /// Function Name: PublicFindByClientID
        /// 
        /// Find client LUID and ID by specified client ID.
        /// Function Param: string ClientID - The client ID value.
        ///                 out string AdapterLUID - The client's LUID value.
        ///                 out string TargetID - The client's ID value.
        /// 
        /// Function Return: true if found the client with specified client ID;
        ///                  false if the client with specified client ID is not found.
        ///
        public bool FindByClientID(string ClientID,
                                   out string AdapterLUID,
                                   out string TargetID)
        {                                    
            string strAdapterLUID = null;
            string strTargetID = null;
            bool bFound = false;

            XmlNodeList Nodes = m_XmlDocument.GetElementsByTagName("ClientID");
            for (int i = 0; i < Nodes.Count; i++)
            {
                XmlNode Node = Nodes.Item(i);
                // The whole ID is compared. The first matching node in document order is returned.
                int ClientIDCmp = String.Compare(Node.FirstChild.InnerText, ClientID);
                if (0 == ClientIDCmp)
                {
                    XmlNode NodeChaild = Node.ChildNodes.Item(0);
                    bFound = true;
                    // The first sibling after the ID text is AdapterLUID, and the second is
                    // TargetID.
                    strAdapterLUID = NodeChaild.NextSibling.InnerText;
                    strTargetID = NodeChaild.NextSibling.NextSibling.InnerText;
                    break;
                }
            }
            // Both outputs are null when nothing matches.
            AdapterLUID = strAdapterLUID;
            TargetID = strTargetID;
            return bFound;
        }

        /// Function Name: PublicFindByClientID
		///
		/// Find the client node by specified client ID and keep it for replacement.
		/// Function Param: string ClientID - The client ID value.
		///                 
		///
		/// Function Return: true if found the client with specified client ID;
		///                  false if the client with specified client ID is not found.
		///
		public bool FindByClientID(string ClientID)
        {
            // Cleared first so that a failed search leaves Update in append mode.
            m_NodeToReplace = null;
            bool bFound = false;

            XmlNodeList Nodes = m_XmlDocument.GetElementsByTagName("ClientID");
            for (int i = 0; i < Nodes.Count; i++)
            {
                XmlNode Node = Nodes.Item(i);
                int ClientIDCmp = String.Compare(Node.FirstChild.InnerText, ClientID);
                if (0 == ClientIDCmp)
                {
                    m_NodeToReplace = Node;
                    bFound = true;
                    break;
                }
            }
            return bFound;
        }

        /// Function Name: PublicFindConnectedTimeByClientID
        /// 
        /// Find client connected time by specified client ID.
        /// Function Param: string ClientID - The client ID value.
        ///  
        /// Function Return: Time if found the client with specified client ID;
        ///                  empty string if the client with specified client ID is not found.
        ///
        public string FindConnectedTimeByClientID(string ClientID)
        {
            string strTime = "";

            XmlNodeList Nodes = m_XmlDocument.GetElementsByTagName("ClientID");
            for (int i = 0; i < Nodes.Count; i++)
            {
                XmlNode Node = Nodes.Item(i);
                int ClientIDCmp = String.Compare(Node.FirstChild.InnerText, ClientID);
                if (0 == ClientIDCmp)
                {
                    XmlNode NodeChaild = Node.ChildNodes.Item(0);
                    // The fourth sibling after the ID text is ConnectTime.
                    strTime = NodeChaild.NextSibling.NextSibling.NextSibling.NextSibling.InnerText;
                    break;
                }
            }
            return strTime;
        }

        /// Function Name: PublicFindDisconnectedTimeByClientID
        /// 
        /// Find client disconnected time by specified client ID.
        /// Function Param: string ClientID - The client ID value.
        /// 
        /// Function Return: Time if found the client with specified client ID;
        ///                  empty string if the client with specified client ID is not found.
        ///
        public string FindDisconnectedTimeByClientID(string ClientID)
        {
            string strTime = "";

            XmlNodeList Nodes = m_XmlDocument.GetElementsByTagName("ClientID");
            for (int i = 0; i < Nodes.Count; i++)
            {
                XmlNode Node = Nodes.Item(i);
                int ClientIDCmp = String.Compare(Node.FirstChild.InnerText, ClientID);
                if (0 == ClientIDCmp)
                {
                    XmlNode NodeChaild = Node.ChildNodes.Item(0);
                    // The fifth sibling after the ID text is DisconnectTime.
                    strTime = NodeChaild.NextSibling.NextSibling.NextSibling.NextSibling.NextSibling.InnerText;
                    break;
                }
            }
            return strTime;
        }


        /// Function Name: PublicFindClientIDByLUIDandTargetID
        /// 
        /// Find client id by specified client LUID and ID.
        /// Function Param: string AdapterLUID - The client's LUID value.
        /// 				string TargetID - The client's ID value.
        /// 				int SelectedIndexFromTable - The selected row index from the client table.
        ///
        /// Function Return: The client ID if found;
        ///                  null if no client with specified LUID and ID is found.
        ///
        public string FindClientIDByLUIDandTargetID(string AdapterLUID, 
                                                    string TargetID,
                                                    int SelectedIndexFromTable)
        {                                 
            string strClientID = null;

            XmlNodeList Nodes = m_XmlDocument.GetElementsByTagName("ClientID");
            for (int i = 0; i < Nodes.Count; i++)
            {
                XmlNode Node = Nodes.Item(i);
                if  ((null != Node) && 
                    (0 == String.Compare(AdapterLUID, Node.ChildNodes.Item(0).NextSibling.InnerText)) && 
                    (0 == String.Compare(TargetID, Node.ChildNodes.Item(0).NextSibling.NextSibling.InnerText)))
                {
                    // With several matches, the last one in document order wins unless one sits at
                    // index SelectedIndexFromTable. Because i counts ClientID elements, the table
                    // rows must follow document order.
                    strClientID = Node.FirstChild.InnerText;

                    // 2 clients with same LUID and ID are switched
                    if(SelectedIndexFromTable == i)
                    {
                        break;
                    }
                }
            }
            return strClientID;
        }


        /// Function Name: PublicFindStatusByClientID
        /// 
        /// Find status by specified client ID.
        /// Function Param: string ClientID - The client ID value.
        /// 
        /// Function Return: true if the client status is connected;
        ///                  false if the client status is disconnected.
        ///
        public bool FindStatusByClientID(string ClientID)
        {
            bool bIsConnected = false;

            XmlNodeList Nodes = m_XmlDocument.GetElementsByTagName("ClientID");
            for (int i = 0; i < Nodes.Count; i++)
            {
                XmlNode Node = Nodes.Item(i);
                // The full string is compared here, as in the other lookups.
                int result = String.Compare(ClientID, Node.FirstChild.InnerText);
                if (0 == result)
                {
                    XmlNode NodeChaild = Node.ChildNodes.Item(0);
                    string strStatus = NodeChaild.NextSibling.NextSibling.NextSibling.InnerText;
                    // Only the text "1" counts as connected, and any other status returns false.
                    if (0 != String.Compare("1", strStatus))
                    {
                        break;
                    }
                    bIsConnected = true;
                    break;
                }
            }
            return bIsConnected;
        }

        /// Function Name: PublicUpdate
        /// 
        /// Update client information to client xml list.
        /// Function Param: string ClientID - The client ID value.
        /// string AdapterLUID - The client's LUID value.
        /// string TargetID - The client's ID value.
        /// bool bIsConnected - The client is connected to Videowall or not.
        /// bool bIsConnectedPrevious - The client is previously connected to Videowall or not.
        ///
        /// Function Return: N/A
        ///
        public void Update(string ClientID, 
                           string AdapterLUID, 
                           string TargetID,
                           bool bIsConnected,
                           bool bIsConnectedPrevious)
        {
            // Call FindByClientID(string) first to replace an existing entry. Otherwise a new
            // entry is appended, even for an ID already present.
            XmlNode Root = m_XmlDocument.DocumentElement;
            
            //Client ID
            XmlElement xmlClientId = m_XmlDocument.CreateElement("ClientID");
            // The text is set before the children are appended, so the ID becomes the leading text
            // node that the lookups read through FirstChild.
            xmlClientId.InnerText = ClientID;

            //Client LUID
            XmlNode xmlAdapterLUID = m_XmlDocument.CreateNode(XmlNodeType.Element, "AdapterLUID", null);
            xmlAdapterLUID.InnerText = AdapterLUID;
            xmlClientId.AppendChild(xmlAdapterLUID);

            // Target ID
            XmlNode xmlTargetID = m_XmlDocument.CreateNode(XmlNodeType.Element, "TargetID", null);
            xmlTargetID.InnerText = TargetID;                    
            xmlClientId.AppendChild(xmlTargetID);

            // Is client connected
            XmlNode xmlIsConnected = m_XmlDocument.CreateNode(XmlNodeType.Element, "IsConnected", null);
            xmlIsConnected.InnerText = (true == bIsConnected) ? "1" : "0";                    
            xmlClientId.AppendChild(xmlIsConnected);

            // Timestamps are refreshed only on a state change. Otherwise the previous value is
            // copied from the replaced node.
            bool bIsConnectedValueChanged = (true == (bIsConnectedPrevious == bIsConnected)) ? false : true;

            if(bIsConnected == false)
            {
                //Client connected time
                XmlNode xmlConnectTime = m_XmlDocument.CreateNode(XmlNodeType.Element, "ConnectTime", null);
                // With no node to replace, the time keeps the placeholder "0".
                xmlConnectTime.InnerText = (null != m_NodeToReplace) ? 
                                            m_NodeToReplace.ChildNodes.Item(0).NextSibling.NextSibling.NextSibling.NextSibling.InnerText :
                                            "0";
                xmlClientId.AppendChild(xmlConnectTime);

                //Client disconnected time
                XmlNode xmlDisconnectTime = m_XmlDocument.CreateNode(XmlNodeType.Element, "DisconnectTime", null);
                if (true == bIsConnectedValueChanged)
                {
                    // A 12-hour time with AM/PM and no date, e.g. 03:07:09 PM.
                    xmlDisconnectTime.InnerText = System.DateTime.Now.ToString("hh:mm:ss tt");
                }
                else
                {
                    xmlDisconnectTime.InnerText = (null != m_NodeToReplace) ? 
                                                   m_NodeToReplace.ChildNodes.Item(0).NextSibling.NextSibling.NextSibling.NextSibling.NextSibling.InnerText :
                                                   "0";
                }
                xmlClientId.AppendChild(xmlDisconnectTime);
            }
            else
            {
                //Client connected time
                XmlNode xmlConnectTime = m_XmlDocument.CreateNode(XmlNodeType.Element, "ConnectTime", null);
                if (true == bIsConnectedValueChanged)
                {
                    xmlConnectTime.InnerText = System.DateTime.Now.ToString("hh:mm:ss tt");
                }
                else
                {
                    xmlConnectTime.InnerText = (null != m_NodeToReplace) ? 
                                                m_NodeToReplace.ChildNodes.Item(0).NextSibling.NextSibling.NextSibling.NextSibling.InnerText : 
                                                "0";
                }
                xmlClientId.AppendChild(xmlConnectTime);

                //Client disconnected time
                XmlNode xmlDisconnectTime = m_XmlDocument.CreateNode(XmlNodeType.Element, "DisconnectTime", null);
                // A connected client has no disconnect time, so it is reset to "0".
                xmlDisconnectTime.InnerText = "0";
                xmlClientId.AppendChild(xmlDisconnectTime);
            }

            if (null != m_NodeToReplace)
            {
                Root.ReplaceChild(xmlClientId, m_NodeToReplace);
                m_NodeToReplace = null;
            }
            else
            {
                Root.AppendChild(xmlClientId);
            }
            // Saved after every update, so each call rewrites the whole file.
            m_XmlDocument.Save(SVConstants.SP_CONST_XML_FILE_PATH);
        }

		/// Function Name: PrivateXmlFileCreate
		///
		/// Delete the old xml file, write root XML contents and save the xml to file.
		/// Function Param: N/A
		///
		/// Function Return: N/A
		///
		private void PrivateXmlFileCreate()
		{
			// A file at the old path is removed whenever the new file is created.
			if (true == File.Exists(SVConstants.SP_CONST_XML_OLDFILE_PATH))
			{
				File.Delete(SVConstants.SP_CONST_XML_OLDFILE_PATH);
			}

			XmlTextWriter xmlw = new XmlTextWriter(SVConstants.SP_CONST_XML_FILE_PATH, Encoding.UTF8)
			{
				Formatting = Formatting.Indented
			};
			xmlw.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
			// The root is left open, and Close writes its end tag, giving an empty
			// DisplayClientList element.
			xmlw.WriteStartElement("DisplayClientList");
			xmlw.Flush();
			xmlw.Close();
		}

	}
}
