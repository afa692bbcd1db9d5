/*
 * Code-behind for the projects window, with its own close, minimize and title-bar drag handlers. A
 * window message hook, attached once the native handle exists, turns off resizing after a maximize
 * system command and turns it back on when a later message arrives. Clicking the header of one
 * particular column sorts the project list by numeric size through SizeComparer, switching
 * direction on each click; other columns keep the grid's built-in sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;

using VideoEditor.ServerInteraction;


namespace VideoEditor.UI.Portal
{
	/// <summary>
	/// Interaction logic for ProjectsWindow.xaml
	/// </summary>
    public sealed partial class ProjectsWindow
    {

        public ProjectsWindow()
		{
			this.InitializeComponent();

		    // The HwndSource exists only once SourceInitialized has fired, so the hook is attached
		    // here rather than directly in the constructor.
		    this.SourceInitialized += (s, e) =>
                {
                    var source = PresentationSource.FromVisual(this) as HwndSource;
                    if (source != null)
                    {
                        source.AddHook(SourceHook);
                    }
                };
		}

		private void BtnCloseClick(object sender, RoutedEventArgs e)
		{
			this.Close();
			// Gives focus back to the main window after this one closes.
			Application.Current.MainWindow.Focus();
		}

		private void BtnSysMinClick(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Minimized;
		}

        private void WindowTitleMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void DataGridSorting(object sender, DataGridSortingEventArgs e)
        {
            var column = e.Column;

            // Only handle sorting for one of the columns
            if (e.Column.Header.ToString().ToUpper() != ReservedStatics.blo("b\u0005^]M"))
            {
                return;
            }

            // Marking the event handled stops the grid's own sort, so the custom comparer decides
            // the order.
            e.Handled = true;

            // Any state other than Ascending, including no sort yet, becomes Ascending, so the
            // first click sorts ascending.
            var direction = (column.SortDirection != ListSortDirection.Ascending) ? ListSortDirection.Ascending : ListSortDirection.Descending;
            column.SortDirection = direction;

            var model = DataContext as ProjectsListModel;

            if (model == null)
            {
                return;
            }

            ObservableCollection<ProjectData> list = model.ProjectsList;
            ListCollectionView lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(list);

            // Assigning CustomSort reorders the collection's default view, which is what the grid
            // shows.
            lcv.CustomSort = new SizeComparer(direction);
        }

        private IntPtr SourceHook(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            switch (msg)
            {
                // 0x112 is WM_SYSCOMMAND; the low four bits of wParam are masked off before
                // comparing, and 0xF030 is SC_MAXIMIZE.
                case 0x112:
                    int command = wParam.ToInt32() & ~0xF;
                    if (command == 0xF030)
                    {
                        ResizeMode = ResizeMode.NoResize;
                    }
                    break;
                // 0x2A2 is WM_NCMOUSELEAVE, which turns resizing back on.
                case 0x2A2:
                    ResizeMode = ResizeMode.CanResize;
                    break;
            }

            // Returning zero without setting handled lets WPF go on processing every message as
            // usual.
            return IntPtr.Zero;
        }

        public sealed class SizeComparer : IComparer
        {
            /// <summary>
            /// Ascending unless the constructor is given another direction.
            /// </summary>
            private readonly ListSortDirection _direction;

            public SizeComparer()
            {
                _direction = ListSortDirection.Ascending;
            }

            public SizeComparer(ListSortDirection direction)
            {
                _direction = direction;
            }

            #region IComparer

            public int Compare(object x, object y)
            {
                var pX = x as ProjectData;
                var pY = y as ProjectData;

                // Items that are not ProjectData compare as equal.
                if (pX == null || pY == null)
                {
                    return 0;
                }

                double dX;
                // A size that does not parse leaves 0, so such projects sort as if their size were
                // zero.
                double.TryParse(pX.SizeMb, out dX);

                double dY;
                double.TryParse(pY.SizeMb, out dY);

                // Descending reverses the comparison: comparing 2.5 with 10 returns 1, so 10 comes
                // first.
                if (_direction == ListSortDirection.Descending)
                {
                    if (dY > dX)
                    {
                        return 1;
                    }
                    if (dY < dX)
                    {
                        return -1;
                    }
                    return 0;
                }

                if (dX > dY)
                {
                    return 1;
                }
                if (dX < dY)
                {
                    return -1;
                }
                return 0;
            }

            #endregion // IComparer
        }
    }
}
