/*
 * Code-behind for a borderless dialog that edits service form fields held in list objects. The
 * title bar toggles maximize on double-click and drags the window, and the hyperlink closes it.
 * Add and remove buttons find their list or item through their Tag and copy or delete single
 * fields, or whole groups of fields that share a GroupId. The _lastButton field links the two
 * handlers: adding disables a list's add button when the list nears MaxCount, and a later removal
 * enables it again. Typing reports the edited item to the ServiceFormData context and keeps keys
 * other than digits and a few editing keys out of integer fields.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VideoEditor.ServerInteraction;
using System.Linq;
using System.Collections.Generic;
using System;

namespace VideoEditor.UI.Dialogs
{

    public sealed partial class EditServiceWindow : Window
    {
        public string FilePath;
        /// <summary>
        /// Holds the one add button that was disabled for reaching the limit; only one is kept for
        /// all lists, and it is cleared once it is enabled again.
        /// </summary>
        private Button _lastButton;

        public EditServiceWindow()
        {
            InitializeComponent();
        }

        #region #### EVENT HANDLERS ####################################################

        void TitleMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click toggles between maximized and normal, and marking the event handled
            // stops it from being handled again.
            if (e.ClickCount > 1)
            {
                e.Handled = true;
                WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            }
        }

        void TitleMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void ButtonListRemClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                var item = btn.Tag as ServiceFormVarItem;
                // Items whose Reque flag is set are never removed.
                if (item == null || item.ParentList == null || item.Reque) return;
                if (!string.IsNullOrEmpty(item.GroupId))
                {
                     IEnumerable<ServiceFormVarItem> list = from x in item.ParentList.VarList where (((ServiceFormVarItem) x).GroupId == item.GroupId) select ((ServiceFormVarItem) x);
                     // The query is materialized first so that the loop does not enumerate VarList
                     // while it removes from it.
                     var groupItems = list.ToList();
                    foreach (ServiceFormVarItem itm in groupItems)
                    {
                        item.ParentList.VarList.Remove(itm);
                    }
                }
                else
                {
                    item.ParentList.VarList.Remove(item);
                }
                
                // After a removal brings the count below MaxCount, the add button disabled earlier
                // becomes usable again.
                if (item.ParentList.VarList.Count < item.ParentList.MaxCount)
                {
                    if (_lastButton!=null) _lastButton.IsEnabled = true;
                    _lastButton = null;
                }
            }
        }

        void ButtonListAddClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                var item = btn.Tag as ServiceFormListItem;
                if (item == null) return;
                // The first entry in VarList is the template that gets copied, so an empty list
                // cannot grow.
                if (item.VarList == null || item.VarList.Count == 0) return;
                var itm = item.VarList[0] as ServiceFormVarItem;
                if (itm == null) return;
                // The check runs before the add. For example, with MaxCount 3 and Count 2, 2 >= 2
                // disables the button, and the add then brings Count to 3.
                if (item.VarList.Count >= item.MaxCount-1)
                {
                    _lastButton = btn;
                    btn.IsEnabled = false;
                }
                
                if (string.IsNullOrEmpty(itm.GroupId))
                {
                    AddSingleItem(item, itm);
                    return;
                }
                IEnumerable<ServiceFormVarItem> groupItems =from x in item.VarList where (((ServiceFormVarItem) x).GroupId == itm.GroupId) select ((ServiceFormVarItem)x);
                // The current time, down to ten-thousandths of a second, becomes the GroupId for
                // the new copies, so they form a group separate from their source group.
                string grpId = DateTime.Now.ToString("hh:mm:ss:ffff");
                // ToList copies the group before any Add, so the query over VarList is never
                // enumerated while VarList grows.
                List<ServiceFormVarItem> newItems = groupItems.Select(src => CreateItem(item, src, grpId)).ToList();
                foreach (ServiceFormVarItem newItem in newItems)
                {
                    item.VarList.Add(newItem);
                }

            }
        }

        ServiceFormVarItem CreateItem(ServiceFormListItem list, ServiceFormVarItem item, string grpId)
        {
            // Only Id and Label are copied, so the new field starts with no value of its own.
            ServiceFormVarItem obj = new ServiceFormVarItem(){Id = item.Id,Label = item.Label, ParentList = list, GroupId = grpId}; 
            return obj;
        }

        void AddSingleItem(ServiceFormListItem list, ServiceFormVarItem item)
        {
        var obj = new ServiceFormVarItem()
          {
              Id = item.Id,
              Label = item.Label,
              ParentList = list
          };
            list.VarList.Add(obj);
        }

        void TextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox == null) return;
            var item = txtBox.Tag as ServiceFormVarItem;
            if (item == null) return;
            // The item last typed into is stored as FileVarible on the window's ServiceFormData.
            var data = DataContext as ServiceFormData;
            if (data != null)
                data.FileVarible = item;
        }

        void TxtVarItemPreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox == null) return;
            var item = txtBox.Tag as ServiceFormVarItem;
            if (item == null) return;
            if (item.AreaType == FieldAreaType.IntVal)
            {
                // For integer fields, only top-row digits, numpad digits, Delete, Backspace,
                // Enter, Left, Right and Tab pass through.
                if ((e.Key >= Key.D0 && e.Key <= Key.D9) ||
                    (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Return || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Tab ||
                     (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)))
                    return;
                    // Marking any other key as handled stops it from reaching the text box.
                    e.Handled = true;
            }
        }

        #endregion #######################################################################################
    }
}
