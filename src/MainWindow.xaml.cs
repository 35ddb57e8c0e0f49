/*
 * Main settings window for a video wall: it edits values in the registry through SVUtilRegistry
 * and refreshes the displayed tree and detail panels through SVSettings. The constructor builds
 * the registry helper, then the settings object on top of it, then a change notifier fed by the
 * settings object, and only then loads the UI. Tree events (select, right-click, drag, drop,
 * Delete key) turn into client assign, unassign and delete calls keyed by each TreeViewItem's Uid.
 * Detail-panel handlers write one value per edit into the subkey named by the client or wall label
 * on screen. The m_bOnInitialization flag keeps control-change events raised while loading from
 * writing back to the registry.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Diagnostics;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Media;
using Microsoft.Win32;


namespace spacedeskVideoWallSettings
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Registry access shared by every handler; SVSettings is built on the same instance, so
        /// both read and write the same keys.
        /// </summary>
        private SVUtilRegistry      m_VideoWallRegistry;
        private SVSettings          m_VideoWallSettings;
        private SVRegistryChangeNotification m_RegistryChangeNotifier;

        /// <summary>
        /// Set when a drag starts in TreeViewItem_MouseMove and cleared once DoDragDrop returns;
        /// the Drag and Drop handlers read its Uid as the client being moved.
        /// </summary>
        private TreeViewItem draggedItem = null;
        /// <summary>
        /// Set by TreeViewItem_Drag; TreeViewItem_Drop does nothing unless it is true.
        /// </summary>
        private bool m_bIsDragged = false;
        /// <summary>
        /// Stays true until the constructor's first Load finishes, so combo box, slider and check
        /// box handlers skip registry writes while Load fills those controls.
        /// </summary>
        private bool m_bOnInitialization = true;

        /// <summary>
        /// Builds the window in a fixed order: registry helper, then SVSettings (which needs this
        /// window and the registry), then the notifier (which needs SVSettings). It subscribes to
        /// changes and then loads. If any step throws, the catch logs it and m_bOnInitialization
        /// stays true, so the guarded handlers never write.
        /// </summary>
        public MainWindow()
        {
            try
            {
                // When another process of the same name exists, the window closes from inside its
                // constructor and returns before InitializeComponent. No fields are created, so
                // OnClosing skips the unsubscribe.
                if (IsAlreadyRunning())
                {
                    System.Windows.Forms.MessageBox.Show("spacedeskVideoWallSettings program is already running.", "spacedeskVideoWallSettings",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    Close();
                    return;
                }

                InitializeComponent();

                // Each field is still null on a fresh window, so each block runs once and creates
                // its object.
                if (null == m_VideoWallRegistry)
                {
                    m_VideoWallRegistry = new SVUtilRegistry();
                    if (null == m_VideoWallRegistry)
                    {
                        Console.WriteLine("MainWindow - m_VideoWallRegistry is NULL. \n");
                        return;
                    }
                }

                if (null == m_VideoWallSettings)
                {
                    m_VideoWallSettings = new SVSettings(this, m_VideoWallRegistry);
                    if (null == m_VideoWallSettings)
                    {
                        Console.WriteLine("MainWindow - m_VideoWallSettings is NULL. \n");
                        return;
                    }
                }
                if (null == m_RegistryChangeNotifier)
                {
                    m_RegistryChangeNotifier = new SVRegistryChangeNotification(m_VideoWallSettings);
                    if (null == m_RegistryChangeNotifier)
                    {
                        Console.WriteLine("MainWindow - m_RegistryChangeNotifier is NULL. \n");
                        return;
                    }

                    // Subscribing before the first Load lets registry changes made after the
                    // initial read still reach SVSettings.
                    m_RegistryChangeNotifier.Subscribe();
                }


                m_VideoWallSettings.Load();
                // Cleared only after Load, so control events raised while Load fills in values are
                // not written back.
                m_bOnInitialization = false;
            }
            catch
            {
                Console.WriteLine("Exception on MainWindow! \n");
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded because WindowInteropHelper.Handle is only a real window handle once
            // the window has been shown; earlier it is zero.
            BlurEffectEnabled();
        }

        /// <summary>
        /// Asks the window manager to blur what lies behind the window. It copies an AccentPolicy
        /// into an unmanaged buffer and hands a pointer to it, wrapped in
        /// WindowCompositionAttributeData, to SetWindowCompositionAttribute.
        /// </summary>
        internal void BlurEffectEnabled()
        {
            try
            {
                var WindowHelper = new WindowInteropHelper(this);
                // Only AccentState is set; AccentFlags, GradientColor and AnimationId keep their
                // default 0.
                var accent = new AccentPolicy();
                accent.AccentState = AccentState.ACCENT_ENABLE_BLURBEHIND;
                // AccentPolicy holds four 32-bit fields, so the buffer is 16 bytes.
                var accentStructSize = Marshal.SizeOf(accent);
                var accentPtr = Marshal.AllocHGlobal(accentStructSize);
                // false means the fresh buffer holds no earlier structure that must be freed
                // first.
                Marshal.StructureToPtr(accent, accentPtr, false);

                var compositionData = new WindowCompositionAttributeData();
                compositionData.Attribute = WindowCompositionAttribute.WCA_ACCENT_POLICY;
                compositionData.SizeOfData = accentStructSize;
                compositionData.Data = accentPtr;

                SetWindowCompositionAttribute(WindowHelper.Handle, ref compositionData);
                // The buffer is only needed for the call, so it is released right after; the
                // return value is not checked.
                Marshal.FreeHGlobal(accentPtr);
            }
            catch
            {
                Console.WriteLine("Exception on BlurEffectEnabled! \n");
            }
        }

        public void TreeViewItem_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Only the Delete key acts; SVSettings.Delete decides which entry is removed.
                if (System.Windows.Input.Key.Delete == e.Key)
                {
                    m_VideoWallSettings.Delete();
                }
            }
            catch
            {
                Console.WriteLine("Exception on TreeViewItem_KeyDown! \n");
            }
        }
        
        /// <summary>
        /// Shows the details for the selected tree node. A placeholder child with the no-client Uid
        /// shows its parent's details instead.
        /// </summary>
        public void TreeViewItem_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // by Uid, get the SubKey and pass to UI layer
                m_VideoWallSettings.m_TreeItemSelectedPrevious = null;

                // If no item is selected, item is null, the Uid access throws and the catch logs
                // it.
                TreeViewItem item = (TreeViewItem)TreeViewMain.SelectedItem;
                if (string.Compare(SVConstants.SP_CONST_NO_CLIENT_ASSIGNED, item.Uid) == 0)
                {
                    // Since this is a non client holder, get the parent item and it's UID
                    TreeViewItem parentItem = (TreeViewItem)item.Parent;
                    m_VideoWallSettings.SelectedDisplayInfoView(parentItem.Uid);
                }
                else
                {
                    m_VideoWallSettings.SelectedDisplayInfoView(item.Uid);
                }
            }
            catch
            {
                Console.WriteLine("Exception on TreeViewItem_Selected! \n");
            }
        }

        /// <summary>
        /// Selects the right-clicked item before showing its menu, so the menu handlers, which read
        /// TreeViewMain.SelectedItem, act on this item.
        /// </summary>
        public void TreeViewItem_RightClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TreeViewItem item = sender as TreeViewItem;
                // Items that fail IsSubItemValid get no context menu and are not selected.
                if (false == m_VideoWallSettings.IsSubItemValid(item.Uid))
                {
                    return;
                }

                item.IsSelected = true;
                
                m_VideoWallSettings.ContextMenuShow(item.Uid);
            }
            catch
            {
                Console.WriteLine("Exception on TreeViewItem_RightClick! \n");
            }
        }

        public void TreeViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // MouseMove fires on every move while the button is held, so each move over a
                // selected client can start a drag.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    draggedItem = (TreeViewItem)TreeViewMain.SelectedItem;
                    // Only items whose Uid is a client ID string can be dragged; walls and other
                    // nodes are ignored.
                    if ((null == draggedItem) || 
                        (false == m_VideoWallSettings.IsClientIDString(draggedItem.Uid)))
                    {
                        return;
                    }

                    // DoDragDrop blocks until the drop or cancel is done, so draggedItem stays
                    // valid for the Drag and Drop handlers. It is cleared afterwards, so a later
                    // drag from outside the tree unassigns nothing.
                    DragDrop.DoDragDrop(TreeViewMain, TreeViewMain.SelectedValue, DragDropEffects.Move);
                    draggedItem = null;
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
                Console.WriteLine("Exception on TreeViewItem_MouseMove! \n");
            }
        }

        /// <summary>
        /// Runs while the drag passes over the tree. It marks a drag as under way for
        /// TreeViewItem_Drop and always offers Move.
        /// </summary>
        public void TreeViewItem_Drag(object sender, System.Windows.DragEventArgs e)
        {
            try
            {
                m_bIsDragged = true;
                e.Effects = DragDropEffects.Move;
                e.Handled = true;

                // For unassigning the Client drag/drop.
                if (true == IsDraggedOutToRootView(e.GetPosition(TreeViewMain)))
                {
                    // The unassign happens while the pointer is still moving, as soon as it passes
                    // below the estimated rows, not on release. If draggedItem is null, the Uid
                    // access throws and the catch ends the handler without unassigning.
                    m_VideoWallSettings.ClientUnassign(draggedItem.Uid);
                }
            }
            catch (Exception)
            {
                Console.WriteLine("Exception on TreeViewItem_Drag! \n");
            }
        }

        /// <summary>
        /// Turns a drop into an assignment. A client dropped on a node already on a wall joins that
        /// wall, a drop on a wall node joins that wall, and a drop on another client unassigns the
        /// dragged client.
        /// </summary>
        public void TreeViewItem_Drop(object sender, System.Windows.DragEventArgs e)
        {
            try
            {
                // Drops not preceded by a TreeViewItem_Drag event are ignored.
                if (false == m_bIsDragged)
                {
                    return;
                }

                // The effect stays None unless both a target and a dragged client are found.
                e.Effects = System.Windows.DragDropEffects.None;                
                e.Handled = true;

                // The target is the nearest enclosing TreeViewItem, skipping no-client
                // placeholders, so dropping on one lands on its parent.
                TreeViewItem targetItem = GetNearestItem(e.OriginalSource as UIElement);

                if ((null != targetItem) &&
                    (null != draggedItem)
                   )
                {
                    e.Effects = DragDropEffects.Move;

                    // The target already belongs to a wall, so its stored wall index is read and
                    // the dragged client is given the same index.
                    if (m_VideoWallSettings.IsAssignedToWall(targetItem.Uid))
                    {
                        //get the Wall Number
                        Object oValue = m_VideoWallRegistry.SubValueGet(targetItem.Uid, SVConstants.SP_CONST_REGISTRY_VALUE_WALLINDEX);
                        // A target without a stored wall index makes the drop end here with no
                        // change.
                        if (null == oValue)
                        {
                            return;
                        }

                        //Assign the Client to the Wall
                        m_VideoWallSettings.ClientAssign(draggedItem.Uid, oValue.ToString());
                    }
                    else
                    {
                        // A target that is neither assigned nor a client is treated as a wall
                        // node. Its wall index is its Uid minus the first four characters; for
                        // example, a Uid "abcd2" gives "2".
                        if (false == m_VideoWallSettings.IsClientIDString(targetItem.Uid))
                        {
                            //Assign the Client to the Wall
                            m_VideoWallSettings.ClientAssign(draggedItem.Uid, targetItem.Uid.Substring(4));
                            // This return, like the one above, leaves m_bIsDragged true, so the
                            // next Drop event is processed even without a new Drag.
                            return;
                        }
                        else
                        {
                            // The target item is a Client.
                            // Don't do anything yet, just unassign the client.
                            m_VideoWallSettings.ClientUnassign(draggedItem.Uid);
                        }
                    }
                }

                m_bIsDragged = false;
            }
            catch (Exception)
            {
                Console.WriteLine("Exception on TreeViewItem_Drop! \n");
            }
        }
        
        /// <summary>
        /// The clicked menu item's Tag names the wall. The first four characters are dropped, the
        /// same rule the drop-on-wall path uses, and the client is assigned to the remaining index.
        /// </summary>
        public void RightClick_ClientAssign(object sender, System.EventArgs e)
        {
            try
            {
                TreeViewItem item = (TreeViewItem)TreeViewMain.SelectedItem;
                MenuItem wallSource = (MenuItem)sender;
                // If no item is selected, item is null and reading Uid throws before this check,
                // so the catch handles that case.
                if (item.Uid != null)
                {
                    m_VideoWallSettings.ClientAssign(item.Uid, wallSource.Tag.ToString().Substring(4));
                }
            }
            catch
            {
                Console.WriteLine("Exception on RightClick_AssignClient! \n");
            }
        }

        public void RightClick_ClientUnassign(object sender, System.EventArgs e)
        {
            try
            {
                TreeViewItem item = (TreeViewItem)TreeViewMain.SelectedItem;
                m_VideoWallSettings.ClientUnassign(item.Uid);
            }
            catch
            {
                Console.WriteLine("Exception on RightClick_UnassignClient! \n");
            }
        }

        public void RightClick_ClientDelete(object sender, System.EventArgs e)
        {
            try
            {
                m_VideoWallSettings.Delete();
            }
            catch
            {
                Console.WriteLine("Exception on RightClick_DeleteClient! \n");
            }
        }


        /// <summary>
        /// Clearing from the context menu uses the same path as the clear button, removing every
        /// subkey, not just the selected client.
        /// </summary>
        public void RightClick_ClientDeleteAll(object sender, RoutedEventArgs e)
        {
            try
            {
                ButtonClick_ClearTreeView(sender, e);
            }
            catch
            {
                Console.WriteLine("Exception on RightClick_ClientDeleteAll! \n");
            }
        }

        /// <summary>
        /// Stops registry change notifications before the window closes, so SVSettings gets no
        /// updates for a window that is gone.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (null != m_RegistryChangeNotifier)
                {
                    m_RegistryChangeNotifier.Unsubscribe();
                }

                base.OnClosing(e);
            }
            catch
            {
                Console.WriteLine("Exception on OnClosing! \n");
            }
        }

        /// <summary>
        /// Process names exclude the path and extension. The count includes this process, so a
        /// value above 1 means at least one other process with the same name exists, whatever
        /// program it is.
        /// </summary>
        private bool IsAlreadyRunning()
        {
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                return true;
            }
            return false;
        }

        private void TopRect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove lets the window be moved by its top area; it throws if the left button
                // is not down, and the catch absorbs that.
                this.DragMove();
            }
            catch
            {
                Console.WriteLine("Exception on TopRect_MouseDown! \n");
            }
        }

        /// <summary>
        /// Turning the main toggle on stores 1 and turning it off stores 0 (see the handler below).
        /// Both reload all settings and return to the first tab.
        /// </summary>
        private void ToggleButtonMain_Check(object sender, RoutedEventArgs e)
        {
            try
            {
                m_VideoWallRegistry.ValueSet(SVConstants.SP_CONST_REGISTRY_VALUE_VIDEOWALL_ENABLED, 1);

                m_VideoWallSettings.Load();

                TabInfo.SelectedIndex = 0;
            }
            catch
            {
                Console.WriteLine("Exception on ToggleButtonMain_Check! \n");
            }
        }

        private void ToggleButtonMain_Uncheck(object sender, RoutedEventArgs e)
        {
            try
            {
                m_VideoWallRegistry.ValueSet(SVConstants.SP_CONST_REGISTRY_VALUE_VIDEOWALL_ENABLED, 0);

                m_VideoWallSettings.Load();

                TabInfo.SelectedIndex = 0;
            }
            catch
            {
                Console.WriteLine("Exception on ToggleButtonMain_Uncheck! \n");
            }
        }

        private void ButtonClick_Minimize(object sender, RoutedEventArgs e)
        {
            try
            {
                this.WindowState = WindowState.Minimized;
            }
            catch
            {
                Console.WriteLine("Exception on ButtonClick_Minimize! \n");
            }
        }

        private void ButtonClick_Close(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch
            {
                Console.WriteLine("Exception on ButtonClick_Close! \n");
            }
        }

        /// <summary>
        /// Deletes every subkey under the key RegistryKeyGet returns for a null name. The count is
        /// read again after each pass and the loop repeats until none remain.
        /// </summary>
        private void ButtonClick_ClearTreeView(object sender, RoutedEventArgs e)
        {
            try
            {
                int nSubKeyCount = m_VideoWallRegistry.RegistryKeyGet(null, false).SubKeyCount;
                while (nSubKeyCount > 0)
                {
                    // The names are fetched fresh on each pass, so subkeys that appear during a
                    // pass are picked up in the next one.
                    String[] SubKeyList = m_VideoWallRegistry.RegistryKeyGet(null, false).GetSubKeyNames();
                    foreach (string sSubKey in SubKeyList)
                    {
                        m_VideoWallRegistry.SubKeyDelete(sSubKey);
                    }

                    nSubKeyCount = m_VideoWallRegistry.RegistryKeyGet(null, false).SubKeyCount;
                }

                // Refresh only redraws the current items; it does not reread the registry.
                TreeViewMain.Items.Refresh();
            }
            catch
            {
                Console.WriteLine("Exception on ButtonClick_ClearTreeView! \n");
            }
        }

        private void ButtonClick_Export(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

                folderBrowserDialog.ShowNewFolderButton = true;
                folderBrowserDialog.Description = "Select the location where you want to save the exported registry.";

                // ShowDialog returns a DialogResult, and its name is compared; only the OK result
                // exports, so Cancel leaves everything unchanged.
                if (folderBrowserDialog.ShowDialog().ToString() == "OK")
                {
                    Console.WriteLine("Export file location: " + folderBrowserDialog.SelectedPath + "\n");
                    m_VideoWallRegistry.exportRegistry(folderBrowserDialog.SelectedPath);
                }
            }
            catch
            {
                Console.WriteLine("Exception on ButtonClick_Export! \n");
            }
        }

        /// <summary>
        /// Enter commits the delay. An empty box removes the value altogether, while text that is
        /// not a whole number is stored as 0; for example, "abc" or "1.5" writes 0.
        /// </summary>
        private void TbDisconnectDelay_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    if ("" == TbDisconnectDelay.Text)
                    {
                        m_VideoWallRegistry.ValueDelete(SVConstants.SP_CONST_REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY);
                    }
                    else
                    {
                        int nDisconnectDelay = 0;
                        Int32.TryParse(TbDisconnectDelay.Text, out nDisconnectDelay);

                        m_VideoWallRegistry.ValueSet(SVConstants.SP_CONST_REGISTRY_VALUE_VIDEOWALL_DISCONNECT_DELAY, nDisconnectDelay);

                        m_VideoWallSettings.Load();
                    }
                    m_VideoWallSettings.Load();
                }
            }
            catch
            {
                Console.WriteLine("Exception on TbDisconnectDelay_KeyDown! \n");
            }
        }

        /// <summary>
        /// The client shown in LbCientID is unassigned when the index box is empty. Otherwise it is
        /// assigned to the typed index, and the box is cleared when ClientAssign returns false.
        /// </summary>
        private void TbWallIndex_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    if ("" == TbWallIndex.Text)
                    {
                        m_VideoWallSettings.ClientUnassign(LbCientID.Content.ToString());
                    }
                    else
                    {
                        if (false == m_VideoWallSettings.ClientAssign(LbCientID.Content.ToString(), TbWallIndex.Text))
                        {
                            TbWallIndex.Text = "";
                        }
                    }
                }
            }
            catch
            {
                Console.WriteLine("Exception on TbWallIndex_KeyDown! \n");
            }
        }

        /// <summary>
        /// Writes an integer into the subkey of the client shown in LbCientID. TryParse leaves 0 on
        /// failure, so non-numeric text stores 0. The Y, rotation, width and height handlers below
        /// follow the same pattern.
        /// </summary>
        private void TbOriginX_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    int value;
                    int.TryParse(TbOriginX.Text, out value);
                    m_VideoWallRegistry.SubValueSet(LbCientID.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_ORIGIN_X, value);
                }
            }
            catch
            {
                Console.WriteLine("Exception on TbOriginX_KeyDown! \n");
            }

        }

        private void TbOriginY_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    int value;
                    int.TryParse(TbOriginY.Text, out value);
                    m_VideoWallRegistry.SubValueSet(LbCientID.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_ORIGIN_Y, value);
                }
            }
            catch
            {
                Console.WriteLine("Exception on TbOriginY_KeyDown! \n");
            }

        }

        private void TbRotationAngle_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    int value;
                    int.TryParse(TbRotationAngle.Text, out value);
                    m_VideoWallRegistry.SubValueSet(LbCientID.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_ROTATION, value);
                }
            }
            catch
            {
                Console.WriteLine("Exception on TbRotationAngle_KeyDown! \n");
            }

        }

        private void TbDisplayWidth_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    int value;
                    int.TryParse(TbDisplayWidth.Text, out value);
                    m_VideoWallRegistry.SubValueSet(LbCientID.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_WIDTH, value);
                }
            }
            catch
            {
                Console.WriteLine("Exception on TbDisplayWidth_KeyDown! \n");
            }
        }

        private void TbDisplayHeight_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    int value;
                    int.TryParse(TbDisplayHeight.Text, out value);
                    m_VideoWallRegistry.SubValueSet(LbCientID.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_HEIGHT, value);
                }
            }
            catch
            {
                Console.WriteLine("Exception on TbDisplayHeight_KeyDown! \n");
            }
        }

        /// <summary>
        /// Stores the selected position itself, so the value's meaning follows the order of the
        /// items in the combo box; with nothing selected the index is -1.
        /// </summary>
        private void CbSubSampling_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (false == m_bOnInitialization)
                {
                    m_VideoWallRegistry.SubValueSet(LbCientID.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_SUBSAMPLING, CbSubSampling.SelectedIndex);
                }
            }
            catch
            {
                Console.WriteLine("Exception on CbSubSampling_SelectionChanged! \n");
            }
        }


        private void CbFPS_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (false == m_bOnInitialization)
                {
                    // The first entry stores 60 and any other index, including -1 for no
                    // selection, stores 30.
                    int value = CbFPS.SelectedIndex == 0 ? 60 : 30;
                    m_VideoWallRegistry.SubValueSet(LbCientID.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_FPS, value);
                }
            }
            catch
            {
                Console.WriteLine("Exception on CbSubSampling_SelectionChanged! \n");
            }
        }

        

        private void SliderContrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (false == m_bOnInitialization)
                {
                    // The cast truncates toward zero; a slider at 42.9 stores 42 and shows "42".
                    // The label is only updated outside initialization, like the write.
                    m_VideoWallRegistry.SubValueSet(LbCientID.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_CONTRAST, (int)SliderContrast.Value);

                    LbContrastValue.Content = ((int)SliderContrast.Value).ToString();
                }
            }
            catch
            {
                Console.WriteLine("Exception on SliderContrast_ValueChanged! \n");
            }
        }

        private void SliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (false == m_bOnInitialization)
                {
                    m_VideoWallRegistry.SubValueSet(LbCientID.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_BRIGHTNESS, (int)SliderBrightness.Value);

                    LbBrightnessValue.Content = ((int)SliderBrightness.Value).ToString();
                }
            }
            catch
            {
                Console.WriteLine("Exception on SliderBrightness_ValueChanged! \n");
            }
        }

        private void SliderQuality_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (false == m_bOnInitialization)
                {
                    m_VideoWallRegistry.SubValueSet(LbCientID.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_QUALITY, (int)SliderQuality.Value);

                    LbQualityValue.Content = ((int)SliderQuality.Value).ToString();
                }
            }
            catch
            {
                Console.WriteLine("Exception on SliderQuality_ValueChanged! \n");
            }
        }

        private void CheckBoxFlipped_Toggle(object sender, RoutedEventArgs e)
        {
            try
            {
                if (false == m_bOnInitialization)
                {
                    // IsChecked is nullable; an indeterminate (null) state is stored as 0, the
                    // same as unchecked.
                    int value = CheckBoxFlipped.IsChecked == true ? 1 : 0;
                    m_VideoWallRegistry.SubValueSet(LbCientID.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_MIRRORFLIP, value);
                }
            }
            catch
            {
                Console.WriteLine("Exception on CheckBoxFlipped_Toggle! \n");
            }
        }

        /// <summary>
        /// Writes the width into the subkey named by LabelVideoWall, the wall now shown, then has
        /// SVSettings refresh that wall's display. Height below works the same way.
        /// </summary>
        private void TbWallWidth_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    int value;
                    int.TryParse(TbWallWidth.Text, out value);
                    m_VideoWallRegistry.SubValueSet(LabelVideoWall.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_WIDTH, value);

                    //Update the wall
                    m_VideoWallSettings.WallInfoUpdate(LabelVideoWall.Content.ToString());
                }
            }
            catch
            {
                Console.WriteLine("Exception on TbWallWidth_KeyDown! \n");
            }
        }

        private void TbWallHeight_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    int value;
                    int.TryParse(TbWallHeight.Text, out value);
                    m_VideoWallRegistry.SubValueSet(LabelVideoWall.Content.ToString(), SVConstants.SP_CONST_REGISTRY_VALUE_HEIGHT, value);

                    //Update the wall
                    m_VideoWallSettings.WallInfoUpdate(LabelVideoWall.Content.ToString());
                }
            }
            catch
            {
                Console.WriteLine("Exception on TbWallHeight_KeyDown! \n");
            }
        }



        /// <summary>
        /// Walks up the visual tree from the drop's original source to the first TreeViewItem. A
        /// parent with the no-client Uid is skipped so the walk continues to its owner. The source
        /// itself is returned directly if it is a TreeViewItem, and null is returned when the walk
        /// runs out of UIElement parents.
        /// </summary>
        private TreeViewItem GetNearestItem(UIElement element)
        {

            TreeViewItem item = element as TreeViewItem;
            while ((null == item) && (null != element))
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                item = element as TreeViewItem;

                if ((null != item) &&
                    (0 == string.Compare(SVConstants.SP_CONST_NO_CLIENT_ASSIGNED, item.Uid)))
                {
                    item = null;
                }
            }
            return item;
        }

        /// <summary>
        /// Decides whether a drag point lies below all rows in the tree, counting each listed item
        /// as one row of fixed height.
        /// </summary>
        private bool IsDraggedOutToRootView(Point ActualPosition)
        {
            // The count covers three levels only: the root items, each root's children, and
            // their children. Deeper items do not add height.
            int nItemCount = TreeViewMain.Items.Count; // for the MainTree
            // This expects every root item to be a TreeViewItem. Otherwise the cast throws, and
            // the caller's catch handles it.
            foreach (TreeViewItem mainItem in TreeViewMain.Items)
            {
                nItemCount += mainItem.Items.Count; // for the subtree of each root
                for (int i = 0; i < mainItem.Items.Count; i++)
                {
                    TreeViewItem subItem = (TreeViewItem)mainItem.Items.GetItemAt(i);
                    nItemCount += subItem.Items.Count; // for the subtree
                }
            }

            // For example, two roots, three walls and four clients give 9 rows × 25 = 225. A drag
            // at Y = 226 counts as outside.
            int MaximumHeight = nItemCount * 25;
            // Strictly greater, so a point exactly on the last row's lower edge is still inside.
            // Points above the tree have negative Y and never count as outside.
            return ActualPosition.Y > MaximumHeight;
        }

        /// <summary>
        /// The int result is not checked by BlurEffectEnabled, so a failed call only means no blur.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);
    }

    /// <summary>
    /// Only the blur-behind state is declared; its value is the one the native call expects for
    /// that state.
    /// </summary>
    internal enum AccentState
    {
        ACCENT_ENABLE_BLURBEHIND = 3
    }

    /// <summary>
    /// The native ACCENT_POLICY layout: four 32-bit fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct AccentPolicy
    {
        public AccentState AccentState;
        public int AccentFlags;
        public int GradientColor;
        public int AnimationId;
    }

    /// <summary>
    /// Only the accent-policy attribute is used; the value identifies it to
    /// SetWindowCompositionAttribute.
    /// </summary>
    internal enum WindowCompositionAttribute
    {
        WCA_ACCENT_POLICY = 19
    }

    /// <summary>
    /// Sequential layout keeps the native field order: attribute id, pointer to the data, and data
    /// size in bytes. Data must point at an unmanaged buffer of SizeOfData bytes for the duration
    /// of the call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WindowCompositionAttributeData
    {
        public WindowCompositionAttribute Attribute;
        public IntPtr Data;
        public int SizeOfData;
    }
}
