using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace spacedeskVideoWallSettings
{
    /// <summary>
    /// Builds the items of the main window's tree. Each item is wired to MainWindow handlers here,
    /// so items added to the tree by other means get none of them.
    /// </summary>
    class SVTreeView
    {
        private MainWindow m_MainWindow;
        /// Function Name: SVTreeView
        /// 
        /// Function Desc: Constractor
        /// Function Param: MainWindow WndMain - WPF MainWindow object.
        /// 
        /// Function Return: N/A
        /// 
        public SVTreeView(MainWindow WndMain)
        {
            m_MainWindow = WndMain;
        }

        /// Function Name: PublicClear
        ///
        /// Clear tree view.
        /// Function Param: N/A
        ///
        /// Function Return: N/A
        ///
        public void Clear()
        {
            m_MainWindow.TreeViewMain.Items.Clear();
        }

        /// Function Name: PublicRefresh
        ///
        /// Refresh tree view.
        /// Function Param: N/A
        ///
        /// Function Return: N/A
        ///
        public void Refresh()
        {
            m_MainWindow.TreeViewMain.Items.Refresh();
        }

        /// Function Name: PublicIsEmpty
        ///
        /// Check if the current item not empty.
        /// Function Param: N/A
        ///
        /// Function Return: true if the current item not empty;
        ///                  false if the current item empty.
        ///
        public bool IsNotEmpty()
        {
            // Requires a selected TreeViewItem. With no selection, or a selection of another type,
            // the cast yields null and reading HasItems throws.
            TreeViewItem CurrentItem = m_MainWindow.TreeViewMain.SelectedItem as TreeViewItem;

            return CurrentItem.HasItems;
        }

        /// Function Name: PublicItemInitialize
        /// 
        /// The item attributes initialize.
        /// Function Param:
        /// string strPathIcon - The icon path.
        /// string HeaderText - The header text for the item.
        /// bool bIsValidForContextMenu - Is valid for context menu.
        /// bool bIsRootItem - Is root item.
        /// Function Return: The tree view item.
        ///
        public object ItemInitialize(string strPathIcon,
                                     string HeaderText,
                                     bool bIsValidForContextMenu,
                                     bool bIsRootItem = false)
        {
            object ItemIconAndHeader = PrivateIconCreate(strPathIcon, HeaderText);
            Thickness ItemPadding = new Thickness(0, 2, 5, 2);

            TreeViewItem Item = new TreeViewItem();
            // Uid carries the header text, and ItemAdd compares strItem against it to reject
            // duplicates.
            Item.Uid = HeaderText;
            Item.Selected += new RoutedEventHandler(m_MainWindow.TreeViewItem_Selected);
            Item.Header = ItemIconAndHeader;
            Item.Padding = ItemPadding;

            if (bIsValidForContextMenu)
            {
                // Only items flagged for a context menu react to a right button press.
                Item.PreviewMouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(m_MainWindow.TreeViewItem_RightClick);
            }

            if (bIsRootItem)
            {
                // Root items start expanded so their clients show without a click.
                Item.IsExpanded = true;

                Thickness ItemMargin = new Thickness(0, 2, 0, 0);
                Item.Margin = ItemMargin;
            }

            // Set on every item, nested ones included, instead of being left to each parent's own
            // ItemContainerStyle.
            Item.Style = m_MainWindow.TreeViewMain.ItemContainerStyle;
            Item.MouseMove += new System.Windows.Input.MouseEventHandler(m_MainWindow.TreeViewItem_MouseMove);
            Item.Drop += new DragEventHandler(m_MainWindow.TreeViewItem_Drop);
            Item.DragLeave += new DragEventHandler(m_MainWindow.TreeViewItem_Drag);

            // The no-client-assigned placeholder gets no KeyDown handler, so key presses on it are
            // ignored.
            if (0 != String.Compare(SVConstants.SP_CONST_NO_CLIENT_ASSIGNED, HeaderText))
            {
                Item.KeyDown += new System.Windows.Input.KeyEventHandler(m_MainWindow.TreeViewItem_KeyDown);
            }

            return Item;
        }

        /// Function Name: PublicItemAdd
        ///
        /// The attributes set for item
        /// Function Param:
        /// object RootItem - 
        /// string strItem - The item text.
        ///
        /// Function Return:
        ///
        public bool ItemAdd(object RootItem,
                            object Item,
                            string strItem,
                            bool bIsRoot = false)
        {
            // Root items go into the tree with no duplicate check, and the method always returns
            // true for them.
            if (bIsRoot)
            {
                m_MainWindow.TreeViewMain.Items.Add(Item);
            }
            else
            {
                //Item is unique from LUID and ID
                bool bIsUnique = !m_MainWindow.TreeViewMain.Items.Cast<TreeViewItem>().Any(TreeViewItem => TreeViewItem.Uid.ToString() == strItem);
                // Only the tree's top-level items are compared by Uid, not the children already
                // under RootItem. On a match nothing is added and false is returned.
                if (bIsUnique)
                {
                    (RootItem as TreeViewItem).Items.Add(Item);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }


        /// Function Name: PublicContextMenuItemAdd
        ///
        /// Add the context menu item
        /// Function Param:
        /// ContextMenu cmMenu
        /// string strItem - The item text.
        /// string strHeaderText - The header text of the item.
        /// string strTag - The item tag.
        /// RoutedEventHandler ClickEvent - Event for this item.
        ///
        /// Function Return:
        ///
        public void ContextMenuItemAdd(ContextMenu cmMenu,
                                       string strItem,
                                       string strHeaderText,
                                       string strTag,
                                       RoutedEventHandler ClickEvent)
        {
            TextBlock HeaderText = new TextBlock();
            HeaderText.FontSize = 11;
            HeaderText.Text = strHeaderText;
            HeaderText.FontWeight = System.Windows.FontWeights.Bold;
            SolidColorBrush ForegroundColor = new SolidColorBrush(Colors.DarkGreen);
            HeaderText.Foreground = ForegroundColor;
            MenuItem cmMenuItem = new MenuItem { Header = HeaderText, Tag = strTag };
            cmMenuItem.Click += ClickEvent;
            cmMenu.Items.Add(cmMenuItem);
            // The menu's Tag is overwritten on every call, so it holds the strItem of the last
            // call. Each MenuItem keeps its own strTag for the click handler.
            cmMenu.Tag = strItem;
        }

        /// Function Name: PrivateIconCreate
        ///
        /// Create the icon for item.
        /// Function Param:
        /// string strPathIcon - The icon path for this item.
        /// string HeaderText - The header text of this item.
        ///
        /// Function Return: The item icon contains icon and header text.
        ///
        private object PrivateIconCreate(string strPathIcon,
                                         string HeaderText)
        {
            StackPanel ItemIconAndHeader = new StackPanel();
            ItemIconAndHeader.Orientation = System.Windows.Controls.Orientation.Horizontal;

            // Icon
            if (null != strPathIcon)
            {
                Image ItemIcon = new Image();
                // The URI is relative, so strPathIcon is resolved against the application's base
                // location.
                BitmapImage ItemBitmap = new BitmapImage(new Uri(strPathIcon, UriKind.Relative));
                ItemIcon.Source = ItemBitmap;
                ItemIcon.Width = 17;
                ItemIcon.Height = 19;

                // Computer and disconnected icons are drawn larger, 17x19 becoming 22x25.
                if ((0 == String.Compare(SVConstants.SP_CONST_PATH_ICON_COMPUTER, strPathIcon)) ||
                    (0 == String.Compare(SVConstants.SP_CONST_PATH_ICON_DISCONNECTED, strPathIcon)))
                {
                    ItemIcon.Width += 5;
                    ItemIcon.Height += 6;
                }

                Thickness ItemMargin = new Thickness(5, 0, 0, 0);
                ItemIcon.Margin = ItemMargin;
                ItemIconAndHeader.Children.Add(ItemIcon);
            }

            // HeaderText
            TextBlock ItemHeaderText = new TextBlock();
            ItemHeaderText.FontSize = 12;
            // The leading spaces and the negative left margin below together set the gap between
            // icon and text.
            ItemHeaderText.Text = "  " + HeaderText;
            // A null strPathIcon compares unequal to both constants, so a text-only header keeps
            // font size 12. The two larger icons raise it to 15.
            if ((0 == String.Compare(SVConstants.SP_CONST_PATH_ICON_COMPUTER, strPathIcon)) ||
                (0 == String.Compare(SVConstants.SP_CONST_PATH_ICON_DISCONNECTED, strPathIcon)))
            {
                ItemHeaderText.FontSize += 3;
            }

            Thickness ItemTextMargin = new Thickness(-3, 4, 20, 0);
            ItemHeaderText.Margin = ItemTextMargin;
            ItemIconAndHeader.Children.Add(ItemHeaderText);
            return ItemIconAndHeader;
        }

    }
}
