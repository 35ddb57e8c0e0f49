/*
 * Exercises the connection history store in SVUtilXml, writing to it the way the settings code
 * does on a client list reload and reading it back. The constructor points the static file paths
 * in SVConstants at a new temporary folder, and Dispose deletes that folder, so every test starts
 * with no history file. Writes go through ClientListOnXMLUpdate and reads through a fresh
 * HistoryLoad. Each check therefore sees what was saved to the file rather than what an earlier
 * instance kept in memory.
 */
using System;
using System.IO;
using System.Xml;
using spacedeskVideoWallSettings;
using Xunit;

namespace VideoWallSettings.Tests
{
    /// <summary>
    /// The connection history file, used as SVSettings uses it. Every test points the file paths
    /// at a folder of its own, so the real history is never touched.
    /// </summary>
    public class SVUtilXmlTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets its own
        /// random folder.
        /// </summary>
        private readonly string m_Folder;

        public SVUtilXmlTests()
        {
            m_Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(m_Folder);
            // Both paths must be set before any SVUtilXml is created, because these tests rely on
            // Load and Delete reading them from SVConstants.
            SVConstants.SP_CONST_XML_FILE_PATH = Path.Combine(m_Folder, "sp_connectionlist.xml");
            SVConstants.SP_CONST_XML_OLDFILE_PATH = Path.Combine(m_Folder, "sp_videowall.xml");
        }

        public void Dispose()
        {
            // The recursive delete also removes the history file and any old file that was left
            // behind.
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// What SVSettings.PrivateClientListOnXMLUpdate does for one client on a reload.
        /// </summary>
        private static void ClientListOnXMLUpdate(string ClientID, string AdapterLUID, string TargetID, bool isConnected)
        {
            SVUtilXml utilXml = new SVUtilXml();
            utilXml.Load();
            bool isConnectedXML = utilXml.FindStatusByClientID(ClientID);
            // Update runs only when the client is not yet listed or its stored status differs from
            // the new one, so a repeat with the same status writes nothing. An unknown client
            // reads as not connected, so a first call with isConnected false still reaches Update,
            // through the failed FindByClientID.
            if ((false == utilXml.FindByClientID(ClientID)) || (isConnectedXML != isConnected))
            {
                utilXml.Update(ClientID, AdapterLUID, TargetID, isConnected, isConnectedXML);
            }
        }

        private static SVUtilXml HistoryLoad()
        {
            SVUtilXml utilXml = new SVUtilXml();
            utilXml.Load();
            return utilXml;
        }

        [Fact]
        public void ClientConnectThenDisconnect_ReplacesTheEntryAndKeepsTheConnectTime()
        {
            ClientListOnXMLUpdate("ClientA", "00000000-0000C5A1", "4352", true);

            SVUtilXml utilXml = HistoryLoad();
            Assert.True(utilXml.FindStatusByClientID("ClientA"));
            string strConnectTime = utilXml.FindConnectedTimeByClientID("ClientA");
            // A connected entry must carry a real connect time, not the "0" used for a time that
            // was never set.
            Assert.NotEqual("0", strConnectTime);
            Assert.NotEqual("", strConnectTime);
            Assert.Equal("0", utilXml.FindDisconnectedTimeByClientID("ClientA"));

            ClientListOnXMLUpdate("ClientA", "00000000-0000C5A1", "4352", false);

            XmlDocument xmlFile = new XmlDocument();
            xmlFile.Load(SVConstants.SP_CONST_XML_FILE_PATH);
            // A single ClientID element shows that the disconnect replaced the entry instead of
            // adding a second one.
            Assert.Equal(1, xmlFile.GetElementsByTagName("ClientID").Count);

            utilXml = HistoryLoad();
            Assert.False(utilXml.FindStatusByClientID("ClientA"));
            // The disconnect must carry the original connect time over into the new entry.
            Assert.Equal(strConnectTime, utilXml.FindConnectedTimeByClientID("ClientA"));
            Assert.NotEqual("0", utilXml.FindDisconnectedTimeByClientID("ClientA"));
        }

        [Fact]
        public void FindByClientID_GivesTheStoredValuesAndNothingForAnUnknownClient()
        {
            ClientListOnXMLUpdate("ClientA", "00000000-0000C5A1", "4352", true);
            ClientListOnXMLUpdate("ClientB", "00000000-0000D001", "260", false);

            SVUtilXml utilXml = HistoryLoad();
            string strAdapterLUID;
            string strTargetID;
            Assert.True(utilXml.FindByClientID("ClientB", out strAdapterLUID, out strTargetID));
            Assert.Equal("00000000-0000D001", strAdapterLUID);
            Assert.Equal("260", strTargetID);
            Assert.False(utilXml.FindStatusByClientID("ClientB"));

            Assert.False(utilXml.FindByClientID("ClientC", out strAdapterLUID, out strTargetID));
            // For an unknown client the out values stay null and the time lookups give "", which
            // is distinct from the "0" stored for a time that was never set.
            Assert.Null(strAdapterLUID);
            Assert.Null(strTargetID);
            Assert.False(utilXml.FindStatusByClientID("ClientC"));
            Assert.Equal("", utilXml.FindConnectedTimeByClientID("ClientC"));
            Assert.Equal("", utilXml.FindDisconnectedTimeByClientID("ClientC"));
        }

        [Fact]
        public void ALongerIDListedEarlier_IsNotTakenForTheSearchedOne()
        {
            // ClientAB is listed before ClientA and starts with the same text, so a prefix match
            // would return its adapter and target.
            ClientListOnXMLUpdate("ClientAB", "00000000-0000C5A1", "4352", true);
            ClientListOnXMLUpdate("ClientAB", "00000000-0000C5A1", "4352", false);
            ClientListOnXMLUpdate("ClientA", "00000000-0000D001", "260", false);

            SVUtilXml utilXml = HistoryLoad();
            string strAdapterLUID;
            string strTargetID;
            Assert.True(utilXml.FindByClientID("ClientA", out strAdapterLUID, out strTargetID));
            Assert.Equal("00000000-0000D001", strAdapterLUID);
            Assert.Equal("260", strTargetID);
            // ClientA was only ever added as disconnected, so both of its times are still "0".
            Assert.Equal("0", utilXml.FindConnectedTimeByClientID("ClientA"));
            Assert.Equal("0", utilXml.FindDisconnectedTimeByClientID("ClientA"));

            // Connecting ClientA must leave the ClientAB entry and its disconnect time unchanged.
            ClientListOnXMLUpdate("ClientA", "00000000-0000D001", "260", true);

            utilXml = HistoryLoad();
            Assert.True(utilXml.FindByClientID("ClientAB", out strAdapterLUID, out strTargetID));
            Assert.Equal("00000000-0000C5A1", strAdapterLUID);
            Assert.True(utilXml.FindStatusByClientID("ClientA"));
            Assert.NotEqual("0", utilXml.FindDisconnectedTimeByClientID("ClientAB"));
        }

        [Fact]
        public void Load_CreatesAnEmptyListAndRemovesTheOldFile_DeleteRemovesIt()
        {
            // The old file is written first so that its removal by Load can be seen.
            File.WriteAllText(SVConstants.SP_CONST_XML_OLDFILE_PATH, "<old/>");

            HistoryLoad();

            Assert.False(File.Exists(SVConstants.SP_CONST_XML_OLDFILE_PATH));
            XmlDocument xmlFile = new XmlDocument();
            xmlFile.Load(SVConstants.SP_CONST_XML_FILE_PATH);
            Assert.Equal("DisplayClientList", xmlFile.DocumentElement.Name);
            // A new list is only the DisplayClientList root, with no child entries.
            Assert.False(xmlFile.DocumentElement.HasChildNodes);

            new SVUtilXml().Delete();

            Assert.False(File.Exists(SVConstants.SP_CONST_XML_FILE_PATH));
        }
    }
}
