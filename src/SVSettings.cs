/*
 * Fills a WPF settings window from registry data about video walls and their display clients, and
 * writes user edits back to that registry. Load refreshes the global server values, rebuilds a
 * tree with a connected root and a disconnected root, syncs an XML client list with the current
 * connection states, and then reshows the item selected last. The roots hold walls, each with its
 * assigned clients as children, and the clients not assigned to a wall. Under the registry root, a
 * subkey named "Wall<n>" is a wall and a subkey with a non-empty description value is a client; a
 * client joins a wall through its wall-index value, and runtime values sit in a "Volatile" subkey.
 * SelectedDisplayInfoView picks the info tab from the shape of an item name, while the context
 * menu, assign, unassign and delete methods change the registry without rebuilding the tree
 * themselves.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace spacedeskVideoWallSettings
{
    /// <summary>
    /// Links MainWindow controls to registry data; Delete and the wall drawing treat a tree item's
    /// Uid as its registry subkey name.
    /// </summary>
    class SVSettings
    {
        MainWindow m_MainWindow;
        SVUtilRegistry m_VideoWallRegistry;
        /// <summary>
        /// Set only by PrivateGlobalSettingsUpdate: false when the enable value is missing or its
        /// text is "0", true for any other value, for example 1.
        /// </summary>
        bool m_bIsVideoWallEnabled;
        /// <summary>
        /// Last non-null name passed to SelectedDisplayInfoView; Load passes it back so a refresh
        /// keeps showing the same item.
        /// </summary>
        String m_PreviousSelectedItemSaved;
        /// <summary>
        /// Created in the constructor and bound to the same window, so the constructor must run
        /// before Load builds the tree.
        /// </summary>
        SVTreeView m_TreeView;

        /// <summary>
        /// The order matters: global settings set m_bIsVideoWallEnabled before the tab check, and
        /// the tree must exist before the reselection, because wall drawing looks up tree items.
        /// Any exception is only logged to the console, so a failure midway leaves the window
        /// partly refreshed.
        /// </summary>
        public void Load()
        {
            try
            {
                m_MainWindow.TabMain.Visibility = Visibility.Hidden;
                m_MainWindow.TabViewClients.Visibility = Visibility.Hidden;
                m_MainWindow.TabViewWall.Visibility = Visibility.Hidden;

                PrivateGlobalSettingsUpdate();
                // Shows the global tab when the wall feature is off, but the reselection at the
                // end can still switch to another tab if an item was saved earlier.
                if (false == m_bIsVideoWallEnabled)
                {
                    m_MainWindow.TabInfo.SelectedIndex = 0;
                }
                PrivateTreeViewUpdate();
                PrivateClientListOnXMLUpdate();
                // On the first Load nothing has been saved yet, so this returns at once and the
                // tab stays as set above.
                SelectedDisplayInfoView(m_PreviousSelectedItemSaved);
            }
            catch
            {
                System.Console.WriteLine("SVSettings.Load exception!");
            }
        }

        /// <summary>
        /// Routes by name: "Connected to &lt;machine&gt;" or "Disconnected" shows tab 0, any name
        /// starting with "Wall" (for example "Wall3") shows tab 2, and every other name is treated
        /// as a client and shows tab 1. A null name changes nothing, not even the saved selection.
        /// </summary>
        public void SelectedDisplayInfoView(String SelectedItem)
        {
            if(null == SelectedItem)
            {
                return;
            }
            // These two labels are the root items that PrivateTreeViewUpdate creates, so clicking
            // a root shows the global view.
            if (0 == String.Compare("Connected to " + Environment.MachineName, SelectedItem) ||
                0 == String.Compare("Disconnected", SelectedItem))
            {
                m_MainWindow.TabInfo.SelectedIndex = 0;
                PrivateGlobalSettingsUpdate();
                // The status label only has meaning for a wall or a client, which both make it
                // visible again.
                m_MainWindow.LbStatus.Visibility = Visibility.Hidden;
            }
            else if (0 == String.Compare("Wall", 0, SelectedItem, 0, 4))
            {
                m_MainWindow.TabInfo.SelectedIndex = 2;
                WallInfoUpdate(SelectedItem);
            }
            else
            {
                m_MainWindow.TabInfo.SelectedIndex = 1;
                PrivateClientSettingsLoad(SelectedItem);
            }
            m_PreviousSelectedItemSaved = SelectedItem;
        }
        /// <summary>
        /// Returns the highest number n among subkeys named "Wall&lt;n&gt;". Names whose suffix
        /// does not parse as an integer are skipped, and the result starts at 0, so having no walls
        /// and having only Wall0 both give 0. Example: Wall0, Wall2 and Wall5 give 5. Callers loop
        /// from 0 up to this value and test each "Wall&lt;i&gt;".
        /// </summary>
        private void PrivateWallIndexMaxGet(out int WallIndexMax)
        {
            String[] SubKeyNameOfServerGlobal = m_VideoWallRegistry.RegistryKeyGet(null, false).GetSubKeyNames();
            WallIndexMax = 0;
            for(int i=0; i<m_VideoWallRegistry.RegistryKeyGet(null, false).SubKeyCount; i++)
            {
                if((0 == String.Compare("Wall", 0, SubKeyNameOfServerGlobal[i], 0, 4)))
                {
                    int WallIndex;
                    if(int.TryParse(SubKeyNameOfServerGlobal[i].Substring(4), out WallIndex))
                    {
                        WallIndexMax = (WallIndex > WallIndexMax)?WallIndex:WallIndexMax;
                    }                    
                }
            }         
        }

        /// <summary>
        /// Only the presence of the wall-index value counts; its number is not checked against
        /// existing walls.
        /// </summary>
        public bool IsAssignedToWall(String strTreeItem)
        {
            object WallIndexValue = m_VideoWallRegistry.SubValueGet(strTreeItem, SVConstants.SP_CONST_REGISTRY_VALUE_WALLINDEX);
            if (null != WallIndexValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the right-click menu from the type of the item. A client gets an "Assign to"
        /// entry for each existing wall except its current one, then "Unassign" if assigned, then
        /// "Delete". A wall gets only "Delete", and the connected root gets "Clear All Clients and
        /// Walls" only when the tree is not empty. Other items, such as the disconnected root, get
        /// no entries, so no menu opens for them.
        /// </summary>
        public void ContextMenuShow(String strTreeItem)
        {
            ContextMenu ContextMenuRight = new ContextMenu();
            if (IsClientIDString(strTreeItem))
            {
                String WallOld;
                if (IsAssignedToWall(strTreeItem))
                {
                    // Gives the current wall the same "Wall<n>" form as the candidates below, so
                    // the loop can skip it.
                    WallOld = "Wall" + m_VideoWallRegistry.SubValueGet(strTreeItem, SVConstants.SP_CONST_REGISTRY_VALUE_WALLINDEX).ToString();
                }
                else
                {
                    // String.Compare treats null as less than any string, so with no current wall
                    // no candidate is skipped.
                    WallOld = null;
                }
                int WallIndexMax;
                PrivateWallIndexMaxGet(out WallIndexMax);
                String[] SubKeyNameOfServerGlobal = m_VideoWallRegistry.RegistryKeyGet(null, false).GetSubKeyNames();                
                // Example: walls Wall0 and Wall2 exist and the client is on Wall2. The maximum is
                // 2, Wall0 is offered, Wall1 is skipped because its key does not exist, and Wall2
                // is skipped as the current wall.
                for (int i = 0; i <= WallIndexMax; i++)
                {
                    String strWallValue = "Wall" + i.ToString();
                    if ((m_VideoWallRegistry.IsSubKeyValid("\\" + strWallValue)) && (0 != String.Compare(WallOld, strWallValue)))
                    {
                        // The fourth argument carries the wall name here, while the other entries
                        // pass the item name.
                        m_TreeView.ContextMenuItemAdd(ContextMenuRight, strTreeItem, "Assign to " + strWallValue, strWallValue, new RoutedEventHandler(m_MainWindow.RightClick_ClientAssign));
                    }
                }
                if (IsAssignedToWall(strTreeItem))
                {
                    m_TreeView.ContextMenuItemAdd(ContextMenuRight, strTreeItem, "Unassign", strTreeItem, new RoutedEventHandler(m_MainWindow.RightClick_ClientUnassign));
                }
                m_TreeView.ContextMenuItemAdd(ContextMenuRight, strTreeItem, "Delete", strTreeItem, new RoutedEventHandler(m_MainWindow.RightClick_ClientDelete));
            }            
            // Wall items reuse the client delete handler; Delete below unassigns a wall's clients
            // before removing its key.
            if (0 == String.Compare("Wall", 0, strTreeItem, 0, 4))
            {
                m_TreeView.ContextMenuItemAdd(ContextMenuRight, strTreeItem, "Delete", strTreeItem, new RoutedEventHandler(m_MainWindow.RightClick_ClientDelete));
            }
            if (0 == String.Compare("Connected to " + Environment.MachineName, strTreeItem) &&
                m_TreeView.IsNotEmpty())
            {
                m_TreeView.ContextMenuItemAdd(ContextMenuRight, strTreeItem, "Clear All Clients and Walls", strTreeItem, new RoutedEventHandler(m_MainWindow.RightClick_ClientDeleteAll));

            }
            if (0 < ContextMenuRight.Items.Count)
            {
                ContextMenuRight.IsOpen = true;
            }

        }
        /// <summary>
        /// A key counts as a client only when its description value exists and its text is not
        /// empty; wall keys and the root labels have no description and return false.
        /// </summary>
        public bool IsClientIDString(String strSubKeyName)
        {
            object strClientDesc = m_VideoWallRegistry.SubValueGet(strSubKeyName, SVConstants.SP_CONST_REGISTRY_VALUE_CLIENT_DESCRIPTION);
            if ((null != strClientDesc) && (0 < strClientDesc.ToString().Length))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// True for clients, for the connected root label, and for any key holding both a width and
        /// a height, which covers wall keys, whose size WallInfoUpdate reads from the same values.
        /// The result is passed to ItemInitialize for each tree item.
        /// </summary>
        public bool IsSubItemValid(String strSubKeyName)
        {
            if (IsClientIDString(strSubKeyName) || 0 == String.Compare("Connected to " + Environment.MachineName, strSubKeyName))
            {
                return true;
            }

            object valueWidth = m_VideoWallRegistry.SubValueGet(strSubKeyName, SVConstants.SP_CONST_REGISTRY_VALUE_WIDTH);
            object valueHeight = m_VideoWallRegistry.SubValueGet(strSubKeyName, SVConstants.SP_CONST_REGISTRY_VALUE_HEIGHT);

            if ((null != valueWidth) && (null != valueHeight))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Expects only the number, for example "2" and not "Wall2"; any text that does not parse
        /// as an integer writes nothing and returns false.
        /// </summary>
        public bool ClientAssign(String strClient, String strWallIndex)
        {

            int valueWallIndex;
            if (int.TryParse(strWallIndex, out valueWallIndex))
            {
                m_VideoWallRegistry.SubValueSet(strClient, SVConstants.SP_CONST_REGISTRY_VALUE_WALLINDEX, valueWallIndex);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Does nothing when the client has no wall-index value, so it is harmless on unassigned
        /// clients.
        /// </summary>
        public void ClientUnassign(String strClient)
        {
            if (IsAssignedToWall(strClient))
            {
                m_VideoWallRegistry.SubValueDelete(strClient, SVConstants.SP_CONST_REGISTRY_VALUE_WALLINDEX);
            }
        }
        /// <summary>
        /// Expects a name of the form "Wall&lt;n&gt;"; Substring(4) turns "Wall3" into the label
        /// "WALL3". The width and height boxes must be filled before PrivateWallRectangleDraw runs,
        /// because the drawing scales from their text. A null name only clears those two boxes.
        /// </summary>
        public void WallInfoUpdate(String strWallSelected)
        {
            try
            {
                if (null != strWallSelected)
                {
                    m_MainWindow.LabelVideoWall.Content = "WALL" + strWallSelected.Substring(4);
                    // For a wall, IsDisplayConnected reports true when any client assigned to it
                    // is connected.
                    if (IsDisplayConnected(strWallSelected))
                    {
                        m_MainWindow.LbStatus.Content = "Status:  " + "Connected";
                    }

                    else
                    {
                        m_MainWindow.LbStatus.Content = "Status:  " + "Disconnected";
                    }
                    m_MainWindow.LbStatus.Visibility = Visibility.Visible;
                    // Reads from "Wall<n>\Volatile"; an empty string is shown when the value is
                    // missing.
                    m_MainWindow.LbWallTargetID.Content = PrivateVolatileValueGet(strWallSelected, SVConstants.SP_CONST_REGISTRY_VALUE_TARGET_ID);
                    m_MainWindow.LbWallAdapterLUID.Content = PrivateVolatileValueGet(strWallSelected, SVConstants.SP_CONST_REGISTRY_VALUE_ADAPTER_LUID);
                    PrivateTextBoxUpdate(strWallSelected, SVConstants.SP_CONST_REGISTRY_VALUE_WIDTH, m_MainWindow.TbWallWidth);
                    PrivateTextBoxUpdate(strWallSelected, SVConstants.SP_CONST_REGISTRY_VALUE_HEIGHT, m_MainWindow.TbWallHeight);
                    m_MainWindow.WallRectText.Text = "WALL" + strWallSelected.Substring(4);

                    PrivateWallRectangleDraw(strWallSelected);                    
                }
                else
                {
                    m_MainWindow.TbWallWidth.Text = "";
                    m_MainWindow.TbWallHeight.Text = "";
                }
            }
            catch
            {
                System.Console.WriteLine("SVSettings.PrivateWallInfoUpdate exception!");
            }
        }

        /// <summary>
        /// Requires a tree item to be selected. Deletes the registry key named by the selected
        /// item's Uid, after unassigning each real child so that no client keeps an index to a
        /// removed wall. The placeholder item is never deleted, and the first root item is selected
        /// afterwards.
        /// </summary>
        public void Delete()
        {
            TreeViewItem TVI = m_MainWindow.TreeViewMain.SelectedItem as TreeViewItem;

            // Forgets the wall last drawn when that is the item being removed, so later code does
            // not refer to a removed item.
            if ((null != this.m_TreeItemSelectedPrevious) && (0 == String.Compare(TVI.Uid, this.m_TreeItemSelectedPrevious.Uid)))
            {
                this.m_TreeItemSelectedPrevious = null;
            }
            if (0 != String.Compare(SVConstants.SP_CONST_NO_CLIENT_ASSIGNED, TVI.Uid)) {
            // Only wall items have children here, added by PrivateWallSubItemsUpdate; the
            // placeholder child is skipped by the check below.
            for (int i = 0; i < TVI.Items.Count; i++)
            {
                TreeViewItem subTreeItem = (TVI.Items.GetItemAt(i) as TreeViewItem);
                if (0 != String.Compare(SVConstants.SP_CONST_NO_CLIENT_ASSIGNED, subTreeItem.Uid))
                {
                    ClientUnassign(subTreeItem.Uid);
                }
            }
            m_VideoWallRegistry.SubKeyDelete(TVI.Uid);
            System.Console.WriteLine("Display: " + TVI.Uid + " deleted! \n");
            }
            (m_MainWindow.TreeViewMain.Items.GetItemAt(0) as TreeViewItem).IsSelected = true;

        }

        /// <summary>
        /// Scales the default wall rectangle to the width and height in the wall text boxes. Then,
        /// for each client child of the wall's tree item, it adds a rectangle scaled the same way,
        /// placed at its scaled origin relative to the wall rectangle's canvas position, and
        /// rotated by its stored angle. It also records the wall's tree item in
        /// m_TreeItemSelectedPrevious. Any exception stops the drawing and is only logged.
        /// </summary>
        private void PrivateWallRectangleDraw(String strSelectedItem)
        {
            try
            {
                m_MainWindow.CanvasWallDisplay.Children.Clear();
                // Sets the wall grid's stacking order to 1 among its sibling panels.
                Panel.SetZIndex(m_MainWindow.GridWallDisplay, 1);
                m_MainWindow.VideowallRectDefault.ClipToBounds = true;
                m_MainWindow.CanvasWallDisplay.ClipToBounds = true;
                SVWallRectangle WallRect = new SVWallRectangle();
                WallRect.Adjust(m_MainWindow.VideowallRectDefault, m_MainWindow.TbWallWidth.Text, m_MainWindow.TbWallHeight.Text);

                // The clear above removes the default rectangle as well, and WPF refuses to add an
                // element that already has a parent, so the clear must come before this add.
                m_MainWindow.CanvasWallDisplay.Children.Add(m_MainWindow.VideowallRectDefault);

                // The tree must already be built, because the wall item is looked up by name;
                // without a match only the empty wall rectangle is shown.
                m_TreeItemSelectedPrevious = PrivateTreeViewItemSelectedGet(strSelectedItem);
                if (null == m_TreeItemSelectedPrevious)
                {
                    return;
                }
                for (int i = 0; i < (m_TreeItemSelectedPrevious.Items.Count); i++)
                {
                    TreeViewItem subTreeItem = (m_TreeItemSelectedPrevious.Items.GetItemAt(i) as TreeViewItem);
                    // The placeholder is added only when a wall has no clients, so reaching it
                    // ends the loop.
                    if (0 == String.Compare(SVConstants.SP_CONST_NO_CLIENT_ASSIGNED, subTreeItem.Uid))
                    {
                        break;
                    }

                    // Width and height are read as registry values and converted to text, so a
                    // client missing either value throws and ends the drawing.
                    float WidthConverted = WallRect.DimensionCalculate(m_VideoWallRegistry.SubValueGet(subTreeItem.Uid, SVConstants.SP_CONST_REGISTRY_VALUE_WIDTH).ToString(), m_MainWindow.TbWallWidth.Text, m_MainWindow.VideowallRectDefault.Width);
                    float HeightConverted = WallRect.DimensionCalculate(m_VideoWallRegistry.SubValueGet(subTreeItem.Uid, SVConstants.SP_CONST_REGISTRY_VALUE_HEIGHT).ToString(), m_MainWindow.TbWallHeight.Text, m_MainWindow.VideowallRectDefault.Height);

                    System.Windows.Shapes.Rectangle tempRect = WallRect.ClientRectCreate(WidthConverted, HeightConverted, IsDisplayConnected(subTreeItem.Uid));

                    double OriginXConverted = WallRect.ClientRectOriginCalculate(m_VideoWallRegistry.SubValueGet(subTreeItem.Uid, SVConstants.SP_CONST_REGISTRY_VALUE_ORIGIN_X), m_MainWindow.TbWallWidth.Text, m_MainWindow.VideowallRectDefault.Width);
                    double OriginYConverted = WallRect.ClientRectOriginCalculate(m_VideoWallRegistry.SubValueGet(subTreeItem.Uid, SVConstants.SP_CONST_REGISTRY_VALUE_ORIGIN_Y), m_MainWindow.TbWallHeight.Text, m_MainWindow.VideowallRectDefault.Height);

                    // The client's origin is an offset from the wall rectangle's top-left corner
                    // on the canvas.
                    Canvas.SetLeft(tempRect, (OriginXConverted + Canvas.GetLeft(m_MainWindow.VideowallRectDefault)));
                    Canvas.SetTop(tempRect, (OriginYConverted + Canvas.GetTop(m_MainWindow.VideowallRectDefault)));

                    m_MainWindow.CanvasWallDisplay.Children.Add(tempRect);
                    WallRect.ClientRectRotate(tempRect, m_VideoWallRegistry.SubValueGet(subTreeItem.Uid, SVConstants.SP_CONST_REGISTRY_VALUE_ROTATION));
                }
            }
            catch
            {
                System.Console.WriteLine("SVSettings.PrivateWallRectangleDraw exception!");
            }

        }
        /// <summary>
        /// When nothing is selected, the children of every root item are searched. A match is also
        /// selected. Returns null if nothing matches.
        /// </summary>
        private TreeViewItem PrivateTreeViewItemSelectedGet(String strSelectedItem)
        {
            // A selected item is returned as it is, even when its Uid differs from
            // strSelectedItem. Only the direct children of the root items are searched, which is
            // where walls are placed; if several match, the last one found is returned.
            TreeViewItem TVI = m_MainWindow.TreeViewMain.SelectedItem as TreeViewItem;
            if (null == TVI)
            {
                foreach (TreeViewItem computerTVI in m_MainWindow.TreeViewMain.Items)
                {
                    for (int i = 0; i < (computerTVI.Items.Count); i++)
                    {
                        TreeViewItem subTreeItem = (computerTVI.Items.GetItemAt(i) as TreeViewItem);

                        if (0 == String.Compare(subTreeItem.Uid, strSelectedItem))
                        {
                            TVI = subTreeItem;
                            TVI.IsSelected = true;
                        }
                    }
                }
            }
            return TVI;
        }
        /// <summary>
        /// Reads the machine name, the server status, the wall enable flag and the disconnect delay
        /// from the registry root. The status text "0", "1" or "2" maps to ON, ON (Power Suspend)
        /// or OFF; a missing or other value shows " -- ".
        /// </summary>
        private void PrivateGlobalSettingsUpdate()
        {
            m_MainWindow.TbComputerName.Text = Environment.MachineName;

            object strValueServerStatus = m_VideoWallRegistry.ValueGet(SVConstants.SP_CONST_SERVER_STATUS);
            if (null == strValueServerStatus)
            {
                m_MainWindow.TbServerStatus.Text = " -- ";
            }
            else
            {
                switch (strValueServerStatus.ToString())
                {
                    case "0":
                        m_MainWindow.TbServerStatus.Text = " ON";
                        break;
                    case "1":
                        m_MainWindow.TbServerStatus.Text = " ON (Power Suspend)";
                        break;
                    case "2":
                        m_MainWindow.TbServerStatus.Text = " OFF";
                        break;
                    default:
                        m_MainWindow.TbServerStatus.Text = " -- ";
                        break;
                }
            }
            object strValueIsVideoWallEnabled = m_VideoWallRegistry.ValueGet(SVConstants.SP_CONST_REGISTRY_VALUE_VIDEOWALL_ENABLED);
            // Example: a stored 1 enables the wall feature and checks the toggle; a missing value
            // or 0 disables it.
            m_bIsVideoWallEnabled = ((null == strValueIsVideoWallEnabled) || ("0" == strValueIsVideoWallEnabled.ToString())) ? false : true;
            m_MainWindow.ToggleButtonMain.IsChecked = m_bIsVideoWallEnabled;

            // Writes a default of 0 when the delay is missing, so this read path can change the
            // registry and the box then shows 0 instead of staying empty.
            if (null == m_VideoWallRegistry.ValueGet(SVConstants.SP_CONST_REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY))
            {
                m_VideoWallRegistry.ValueSet(SVConstants.SP_CONST_REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY, 0);
            }
            // An empty key name makes PrivateTextBoxUpdate read from the registry root instead of
            // a subkey.
            PrivateTextBoxUpdate("", SVConstants.SP_CONST_REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY, m_MainWindow.TbDisconnectDelay);
        }

        /// <summary>
        /// Rebuilds the whole tree from the registry. Walls are added first, each under the
        /// connected or disconnected root with its clients as children. Then clients that have no
        /// wall-index value are added directly under a root, so a client assigned to a wall appears
        /// only under that wall. Example: Wall0, Wall1, ClientA on wall 1 and ClientB unassigned
        /// give Wall0, Wall1 holding ClientA, and ClientB.
        /// </summary>
        private void PrivateTreeViewUpdate()
        {
            m_TreeView.Clear();
            // Root items: This Computer and Disconnected Clients

            object RootTreeItemConnected = m_TreeView.ItemInitialize(SVConstants.SP_CONST_PATH_ICON_COMPUTER, "Connected to " + Environment.MachineName, true, true);
            // A null parent adds the item at the top level of the tree.
            m_TreeView.ItemAdd(null, RootTreeItemConnected, null, true);
            object RootTreeItemDisconnect = m_TreeView.ItemInitialize(SVConstants.SP_CONST_PATH_ICON_DISCONNECTED, "Disconnected", true, true);
            m_TreeView.ItemAdd(null, RootTreeItemDisconnect, null, true);

            // Client Items 
            int subKeyCnt = m_VideoWallRegistry.RegistryKeyGet(null, false).SubKeyCount;
            String[] SubKeyNameOfServerGlobal = m_VideoWallRegistry.RegistryKeyGet(null, false).GetSubKeyNames();
            int WallIndexMax;
            PrivateWallIndexMaxGet(out WallIndexMax);

            // Wall Client Items 
            for (int i = 0; i < subKeyCnt; i++)
            {
                // Only names that match "Wall" followed by the plain number exactly become wall
                // items, so a key such as "Wall03" is not shown.
                for (int j = 0; j <= WallIndexMax; j++)
                {
                    String strWallIndex = "Wall" + j.ToString();

                    if (0 == String.Compare(strWallIndex, SubKeyNameOfServerGlobal[i]))
                    {
                        bool bIsDisplayConnected = IsDisplayConnected(SubKeyNameOfServerGlobal[i]);
                        bool bIsWallItemFull = PrivateSubItemAdd((bIsDisplayConnected) ? RootTreeItemConnected : RootTreeItemDisconnect, SubKeyNameOfServerGlobal[i], true, j);

                        // A name can match only one j, so the loop stops after a successful add.
                        if(bIsWallItemFull)
                        {
                            break;
                        }
                    }
                }
            }
            // No Wall Clients
            for (int i = 0; i < subKeyCnt; i++)
            {
                if ((IsClientIDString(SubKeyNameOfServerGlobal[i])))
                {
                    object WallIndexValue = m_VideoWallRegistry.SubValueGet(SubKeyNameOfServerGlobal[i], SVConstants.SP_CONST_REGISTRY_VALUE_WALLINDEX);
                    if ((null == WallIndexValue))
                    {
                        bool bIsDisplayConnected = IsDisplayConnected(SubKeyNameOfServerGlobal[i]);
                        PrivateSubItemAdd((bIsDisplayConnected) ? RootTreeItemConnected : RootTreeItemDisconnect, SubKeyNameOfServerGlobal[i], false, 0);
                    }
                }
            }
            // Called once after every item has been added.
            m_TreeView.Refresh();


        }
        /// <summary>
        /// The wall icon takes precedence over both client icons. WallCount is the wall's index,
        /// used to gather its clients before the item is added. Returns true when the item was
        /// added, and false when an item at the top level of the tree already has this name as its
        /// Uid.
        /// </summary>
        private bool PrivateSubItemAdd(Object RootItem, String strItem, bool bIsWallItem, int WallCount)
        {
            String icon = SVConstants.SP_CONST_PATH_ICON_CLIENT;
            bool bIsDisplayConnected = IsDisplayConnected(strItem);
            if (bIsDisplayConnected)
            {
                icon = SVConstants.SP_CONST_PATH_ICON_CLIENT_CONNECTED;
            }
            if (bIsWallItem)
            {
                icon = SVConstants.SP_CONST_PATH_ICON_WALL;
            }
            object subTreeItem = m_TreeView.ItemInitialize(icon, strItem, IsSubItemValid(strItem), true);
            // Only the top-level items are checked, which are the two roots.
            bool bIsSubItemUnique = !m_MainWindow.TreeViewMain.Items.Cast<TreeViewItem>().Any(TreeViewItem => TreeViewItem.Uid.ToString() == strItem);
            if (true == bIsSubItemUnique)
            {
                if (bIsWallItem)
                {
                    PrivateWallSubItemsUpdate((TreeViewItem)subTreeItem, WallCount);
                }
                m_TreeView.ItemAdd(RootItem, subTreeItem, strItem, false);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds, under one wall item, every client whose wall index equals WallIndex, counting only
        /// adds that succeed. If none succeed, a single placeholder item is added; Delete and the
        /// wall drawing recognise this placeholder and skip it.
        /// </summary>
        private void PrivateWallSubItemsUpdate(TreeViewItem RootItem, int WallIndex)
        {
            int subwallClient_Count = 0;
            String[] SubKeyNameOfServerGlobal = m_VideoWallRegistry.RegistryKeyGet(null, false).GetSubKeyNames();
            for (int k = 0; k < m_VideoWallRegistry.RegistryKeyGet(null, false).SubKeyCount; k++)
            {
                object wallIndexObj = m_VideoWallRegistry.SubValueGet(SubKeyNameOfServerGlobal[k], SVConstants.SP_CONST_REGISTRY_VALUE_WALLINDEX);
                if ((IsClientIDString(SubKeyNameOfServerGlobal[k])) && (null != wallIndexObj))
                {
                    // The unboxing cast requires the index to be stored as a 32-bit integer; any
                    // other type throws, which reaches the catch in Load.
                    if (WallIndex == (Int32)wallIndexObj)
                    {
                        String icon;
                        bool bIsDisplayConnected = IsDisplayConnected(SubKeyNameOfServerGlobal[k]);
                        if (false == bIsDisplayConnected)
                        {
                            icon = SVConstants.SP_CONST_PATH_ICON_CLIENT;
                        }
                        else
                        {
                            icon = SVConstants.SP_CONST_PATH_ICON_CLIENT_CONNECTED;
                        }
                        object subTreeItem = m_TreeView.ItemInitialize(icon, SubKeyNameOfServerGlobal[k], IsSubItemValid(SubKeyNameOfServerGlobal[k]), false);
                        if (true == m_TreeView.ItemAdd(RootItem, subTreeItem, SubKeyNameOfServerGlobal[k], false))
                        {
                            subwallClient_Count++;
                        }
                    }
                }
            }
            if (0 == subwallClient_Count)
            {
                object subTreeItem = m_TreeView.ItemInitialize(null, SVConstants.SP_CONST_NO_CLIENT_ASSIGNED, false, false);
                m_TreeView.ItemAdd(RootItem, subTreeItem, SVConstants.SP_CONST_NO_CLIENT_ASSIGNED, false);
            }
        }
        /// <summary>
        /// Compares each client's registry connection state with the XML list and calls Update when
        /// the client is missing from the list or its stored state differs, passing both the new
        /// and the old state. The XML is loaded again before each client's lookups. When the
        /// registry root has no subkeys at all, the XML list is deleted.
        /// </summary>
        private void PrivateClientListOnXMLUpdate()
        {
            String[] SubKeyNameOfServerGlobal = m_VideoWallRegistry.RegistryKeyGet(null, false).GetSubKeyNames();
            SVUtilXml utilXml = new SVUtilXml();

            int subKeyCnt = m_VideoWallRegistry.RegistryKeyGet(null, false).SubKeyCount;
            for (int i = 0; i < subKeyCnt; i++)
            {
                if (IsClientIDString(SubKeyNameOfServerGlobal[i]))
                {
                    String strAdapterLUID = PrivateVolatileValueGet(SubKeyNameOfServerGlobal[i], SVConstants.SP_CONST_REGISTRY_VALUE_ADAPTER_LUID);
                    String strTargetID = PrivateVolatileValueGet(SubKeyNameOfServerGlobal[i], SVConstants.SP_CONST_REGISTRY_VALUE_TARGET_ID);
                    bool isConnected = IsDisplayConnected(SubKeyNameOfServerGlobal[i]);

                    utilXml.Load();

                    bool isConnectedXML = utilXml.FindStatusByClientID(SubKeyNameOfServerGlobal[i]);
                    if ((false == utilXml.FindByClientID(SubKeyNameOfServerGlobal[i])) || (isConnectedXML != isConnected))
                    {
                        utilXml.Update(SubKeyNameOfServerGlobal[i], strAdapterLUID, strTargetID, isConnected, isConnectedXML);
                    }
                }
            }
            if (0 == subKeyCnt)
            {
                utilXml.Delete();
            }
        }
        /// <summary>
        /// A wall's state comes from its clients: it is connected when any non-wall key with the
        /// same wall index has a connected-status value of "1" in its Volatile subkey. A wall name
        /// whose suffix is not a number makes Int32.Parse throw. For a client, any status other
        /// than "0" or empty counts as connected.
        /// </summary>
        private bool IsDisplayConnected(String strClientIdentification)
        {
            bool isDisplayConnected = false;
            if (0 == String.Compare("Wall", 0, strClientIdentification, 0, 4))
            {

                int wallIndexOfConnectStatus = Int32.Parse(strClientIdentification.Substring(4));
                String[] SubKeyNameOfServerGlobal = m_VideoWallRegistry.RegistryKeyGet(null, false).GetSubKeyNames();
                int subKeyCnt = m_VideoWallRegistry.RegistryKeyGet(null, false).SubKeyCount;
                for (int i = 0; i < subKeyCnt; i++)
                {
                    if ((0 != String.Compare("Wall", 0, SubKeyNameOfServerGlobal[i], 0, 4)))
                    {
                        object wallIndexObj = m_VideoWallRegistry.SubValueGet(SubKeyNameOfServerGlobal[i], SVConstants.SP_CONST_REGISTRY_VALUE_WALLINDEX);
                        // Example: for Wall1, client A with index 1 and status 0 is passed over,
                        // and client B with index 1 and status 1 stops the loop with true.
                        if ((null != wallIndexObj) && (wallIndexOfConnectStatus == Int32.Parse(wallIndexObj.ToString())))
                        {
                            object strConnectionStatusObj = m_VideoWallRegistry.SubValueGet(SubKeyNameOfServerGlobal[i] + "\\Volatile", SVConstants.SP_CONST_REGISTRY_VALUE_CONNECTED_STATUS);
                            if ((null != strConnectionStatusObj) && ("1" == strConnectionStatusObj.ToString()))
                            {
                                isDisplayConnected = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // PrivateVolatileValueGet falls back to the wall's Volatile value, so an assigned
                // client with no status of its own takes the status of its wall.
                String ConnectionStatus = PrivateVolatileValueGet(strClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_CONNECTED_STATUS);
                isDisplayConnected = (("0" == ConnectionStatus) || ("" == ConnectionStatus)) ? false : true;
            }
            return isDisplayConnected;
        }
        /// <summary>
        /// Fills the client tab for one client key. For a disconnected client, the adapter LUID and
        /// target ID come from the XML list instead of the registry. The mode shown depends only on
        /// whether the client has a wall-index value. For the placeholder or a null name it clears
        /// the description and returns to the global tab. Any exception, for example a missing
        /// integer value, stops the fill midway and is only logged.
        /// </summary>
        private void PrivateClientSettingsLoad(String ClientIdentification)
        {
            try
            {
                if ((null != ClientIdentification) && (SVConstants.SP_CONST_NO_CLIENT_ASSIGNED != ClientIdentification))
                {
                    m_MainWindow.LbCientID.Content = ClientIdentification;
                    String strTargetID = PrivateVolatileValueGet(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_TARGET_ID);
                    String strAdapterLUID = PrivateVolatileValueGet(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_ADAPTER_LUID);
                    String strStatus = "Connected";
                    bool IsDisplayConnectedBoolean = IsDisplayConnected(ClientIdentification);
                    if (false == IsDisplayConnectedBoolean)
                    {
                        strStatus = "Disconnected";
                        // These out values replace the registry values read just above.
                        PrivateGetLUIDandTargetIDFromXML(ClientIdentification, out strAdapterLUID, out strTargetID);
                    }

                    m_MainWindow.LbTargetID.Content = strTargetID;
                    m_MainWindow.LbAapterLUID.Content = strAdapterLUID;

                    String strMode;
                    bool bIsAssigned = PrivateTextBoxUpdate(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_WALLINDEX, m_MainWindow.TbWallIndex);

                    if (bIsAssigned)
                    {
                        strMode = SVConstants.SP_CONST_MODE_VIDEOWALL;
                    }

                    else
                    {
                        strMode = SVConstants.SP_CONST_MODE_EXTENSION;
                    }

                    m_MainWindow.LbStatus.Content = "Status:  " + strStatus + " - " + strMode;
                    m_MainWindow.LbStatus.Visibility = Visibility.Visible;
                    m_MainWindow.LbDescription.Content = m_VideoWallRegistry.SubValueGet(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_CLIENT_DESCRIPTION);

                    // Unboxing needs an existing 32-bit integer value. The codes 0 to 3 map to the
                    // texts below, and any other code leaves the label empty.
                    int objEncoding = (Int32)m_VideoWallRegistry.SubValueGet(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_ENCODING_TYPE);
                    String strEncoding = "";
                    if (0 == objEncoding)
                    {
                        strEncoding = "UNKNOWN";
                    }
                    else if (1 == objEncoding)
                    {
                        strEncoding = "RGB (Compression OFF)";
                    }
                    else if (2 == objEncoding)
                    {
                        strEncoding = "JPEG";
                    }
                    else if (3 == objEncoding)
                    {
                        strEncoding = "H264 (MFT)";
                    }
                    m_MainWindow.LbEncodingType.Content = strEncoding;
                    PrivateTextBoxUpdate(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_WIDTH, m_MainWindow.TbDisplayWidth);
                    PrivateTextBoxUpdate(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_HEIGHT, m_MainWindow.TbDisplayHeight);
                    PrivateTextBoxUpdate(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_ORIGIN_X, m_MainWindow.TbOriginX);
                    PrivateTextBoxUpdate(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_ORIGIN_Y, m_MainWindow.TbOriginY);
                    PrivateTextBoxUpdate(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_ROTATION, m_MainWindow.TbRotationAngle);
                    // These controls are set only when the client has a description; each cast
                    // again needs an existing integer value.
                    if ((null != ClientIdentification) && (null != m_MainWindow.LbDescription.Content))
                    {
                        m_MainWindow.CbSubSampling.SelectedIndex = (Int32)m_VideoWallRegistry.SubValueGet(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_SUBSAMPLING);
                        // A stored 60 selects the first entry, and any other frame rate selects
                        // the second.
                        m_MainWindow.CbFPS.SelectedIndex = (60 == (Int32)m_VideoWallRegistry.SubValueGet(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_FPS)) ? 0 : 1;
                        m_MainWindow.SliderContrast.Value = Convert.ToDouble(m_VideoWallRegistry.SubValueGet(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_CONTRAST));
                        m_MainWindow.SliderBrightness.Value = Convert.ToDouble(m_VideoWallRegistry.SubValueGet(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_BRIGHTNESS));
                        m_MainWindow.SliderQuality.Value = Convert.ToDouble(m_VideoWallRegistry.SubValueGet(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_QUALITY));
                        // Only a stored 1 checks the box; any other value unchecks it.
                        m_MainWindow.CheckBoxFlipped.IsChecked = (1 == ((Int32)m_VideoWallRegistry.SubValueGet(ClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_MIRRORFLIP)) ? true : false);
                    }

                    // Connection Time
                    SVUtilXml utilXml = new SVUtilXml();
                    utilXml.Load();
                    String strConnectionStartTime = utilXml.FindConnectedTimeByClientID(ClientIdentification);
                    String strConnectionStopTime = utilXml.FindDisconnectedTimeByClientID(ClientIdentification);
                    String strConnectionTime = "--";

                    // The XML uses "0" for a time that was never recorded, which is shown as "--".
                    if (false == IsDisplayConnectedBoolean)
                    {
                        // No connection Time
                        if ((0 != String.Compare("0", strConnectionStartTime)) &&
                            (0 != String.Compare("0", strConnectionStopTime)))
                        {
                            // Both times are parsed with the current culture, and the difference
                            // is shown as a TimeSpan, for example "01:30:00" for a 90-minute
                            // session.
                            DateTime dateConnectionStart = Convert.ToDateTime(strConnectionStartTime);
                            strConnectionTime = Convert.ToDateTime(strConnectionStopTime).Subtract(dateConnectionStart).ToString();
                        }
                        m_MainWindow.LbConnectionTimeStop.Content = (0 != String.Compare("0", strConnectionStopTime)) ? strConnectionStopTime : "--";
                        m_MainWindow.LbConnectionTimeStart.Content = (0 != String.Compare("0", strConnectionStartTime)) ? strConnectionStartTime : "--";
                    }
                    else
                    {
                        // Has connection Time
                        m_MainWindow.LbConnectionTimeStart.Content = strConnectionStartTime;
                        m_MainWindow.LbConnectionTimeStop.Content = "--";
                        strConnectionTime = "connection ongoing";
                    }
                    m_MainWindow.LbConnectionTime.Content = strConnectionTime;

                }
                else
                {
                    m_MainWindow.LbDescription.Content = "";
                    m_MainWindow.TabInfo.SelectedIndex = 0;
                }
            }
            catch
            {
                System.Console.WriteLine("SVSettings.PrivateClientSettingsLoad exception!");
            }
        }
        /// <summary>
        /// An empty key name reads a value from the registry root, and any other name reads from
        /// that subkey. The box shows the value's text, or empty when it is missing. The return
        /// value tells whether the value exists, which PrivateClientSettingsLoad uses to decide the
        /// mode. The key name must not be null.
        /// </summary>
        private bool PrivateTextBoxUpdate(String RegistryKeyName, String RegistryValueName, TextBox WndTextBox)
        {
            object value = null;
            if (0 == RegistryKeyName.Length)
            {
                value = m_VideoWallRegistry.ValueGet(RegistryValueName);
            }
            else
            {
                value = m_VideoWallRegistry.SubValueGet(RegistryKeyName, RegistryValueName);
            }

            WndTextBox.Text = (null == value) ? "" : value.ToString();
            if (null != value)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads a runtime value from "&lt;id&gt;\Volatile". If it is missing and the key has a
        /// wall-index value, it reads the same value from that wall's Volatile subkey. Example: a
        /// client on wall 2 with no target ID of its own returns the one from "Wall2\Volatile". A
        /// missing value, or any exception, gives an empty string.
        /// </summary>
        private String PrivateVolatileValueGet(String strClientIdentification, String strValueName)
        {
            try
            {
                String strClientID = strClientIdentification + "\\" + "Volatile";
                object volatileValue = m_VideoWallRegistry.SubValueGet(strClientID, strValueName);

                if (null == volatileValue)
                {
                    // If assigned to a wall, get the value from the wall
                    object wallIndexObj = m_VideoWallRegistry.SubValueGet(strClientIdentification, SVConstants.SP_CONST_REGISTRY_VALUE_WALLINDEX);
                    if (null != wallIndexObj)
                    {
                        String strWallID = "Wall" + wallIndexObj.ToString() + "\\" + "Volatile";
                        volatileValue = m_VideoWallRegistry.SubValueGet(strWallID, strValueName);
                    }
                }
                if (SVConstants.SP_CONST_REGISTRY_VALUE_ADAPTER_LUID == strValueName)
                {
                    // The adapter LUID is stored as a string array, and only its first element is
                    // returned; a value of another type or an empty array throws and yields an
                    // empty string.
                    return (null == volatileValue) ? "" : ((String[])volatileValue)[0].ToString();
                }
                return (null == volatileValue) ? "" : volatileValue.ToString();

            }
            catch
            {
                System.Console.WriteLine("SVSettings.PrivateVolatileValueGet exception!");
                return "";
            }

        }
        /// <summary>
        /// The out values are whatever FindByClientID returns; a failed lookup is only logged and
        /// does not stop the caller.
        /// </summary>
        private void PrivateGetLUIDandTargetIDFromXML(String ClientID, out String strAdapterLUID, out String strTargetID)
        {
            SVUtilXml utilXml = new SVUtilXml();
            utilXml.Load();
            if (false == utilXml.FindByClientID(ClientID, out strAdapterLUID, out strTargetID))
            {
                System.Console.WriteLine("PrivateGetLUIDandTargetIDFromXML Unable to find Client ID: " + ClientID + " from XML file! \n");
            }
        }
        /// <summary>
        /// Set by PrivateWallRectangleDraw to the wall item it draws, and cleared by Delete when
        /// that item is removed.
        /// </summary>
        public System.Windows.Controls.TreeViewItem m_TreeItemSelectedPrevious;
        /// <summary>
        /// Only stores the window and the registry helper and creates the tree helper; no data is
        /// shown until Load is called.
        /// </summary>
        public SVSettings(MainWindow WndMain, SVUtilRegistry VideoWallRegistry)
        {
            this.m_MainWindow = WndMain;
            this.m_VideoWallRegistry = VideoWallRegistry;
            this.m_TreeView = new SVTreeView(this.m_MainWindow);
        }

    }
}
