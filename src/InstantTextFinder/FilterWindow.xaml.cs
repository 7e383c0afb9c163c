/*
 * Lets the user turn result filters on or off through two checkbox lists, file extensions on the
 * left and headers on the right, each sorted by key. The dictionaries come from the caller through
 * LoadFilters and are updated in place, so that call must come before any button is used. Apply
 * copies every checkbox state into them and then passes both to ResultControl.SetFilter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace InstantTextFinder
{
    /// <summary>
    /// Interaction logic for FilterWindow.xaml
    /// </summary>
    public sealed partial class FilterWindow : Window
    {
        /// <summary>
        /// These are the caller's dictionaries, not copies, so every write here also changes them
        /// for the caller.
        /// </summary>
        Dictionary<string, bool> mExts;
        Dictionary<string, bool> mHeaders;
        ResultControl mResultControl;

        public FilterWindow()
        {
            InitializeComponent();
        }

        internal void LoadFilters(ResultControl resultControl, Dictionary<string, bool> exts, Dictionary<string, bool> headers)
        {
            mResultControl = resultControl;
            mExts = exts;
            mHeaders = headers;
            LoadExtList(mExts, leftList);
            LoadExtList(mHeaders, rightList);
        }

        private void LoadExtList(Dictionary<string, bool> exts, ListView view)
        {
            // The lists are rebuilt from the dictionary keys in sorted order, so the display order
            // does not depend on dictionary order.
            var list = new List<string>(exts.Keys);
            list.Sort();
            view.Items.Clear();
            foreach (var ext in list)
            {
                var item = new CheckBox();
                item.Content = ext;
                item.IsChecked = exts[ext];
                view.Items.Add(item);
           }
        }

        private void OnApplyClick(object sender, RoutedEventArgs e)
        {
            foreach (CheckBox item in leftList.Items)
            {
                // An unchecked or indeterminate (null) box is stored as false.
                mExts[item.Content.ToString()] = item.IsChecked.HasValue && item.IsChecked.Value;
            }
            foreach (CheckBox item in rightList.Items)
            {
                mHeaders[item.Content.ToString()] = item.IsChecked.HasValue && item.IsChecked.Value;
            }
            mResultControl.SetFilter(mExts, mHeaders);
        }

        private void OnExtSelectAll(object sender, RoutedEventArgs e)
        {
            ExtSelectAll(mExts, leftList);
        }

        private void ExtSelectAll(Dictionary<string, bool> exts, ListView view)
        {
            // Acts as a toggle: if any box is checked, all entries become false, and if none is,
            // all become true. For example, boxes {a: true, b: false} end as {a: false, b: false}.
            var isChecked = false;
            foreach(CheckBox item in view.Items)
            {
                if(item.IsChecked.HasValue)
                {
                    if (item.IsChecked.Value)
                    {
                        isChecked = true;
                        break;
                    }
                }
            }
            // Only the values change here, never the keys. The loop writes to the shared
            // dictionary right away, while SetFilter runs only on Apply.
            for (int i=0; i<exts.Count; i++)
            {
                 var key = exts.ElementAt(i).Key;
                exts[key] = !isChecked;
            }
            // Reloading the list makes the checkboxes show the new values.
            LoadExtList(exts, view);
        }
        private void OnHeadSelectAll(object sender, RoutedEventArgs e)
        {
            ExtSelectAll(mHeaders, rightList);
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e )
        {
            // Closing is cancelled and the window hidden, so the same instance and its lists
            // remain for reuse.
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }
    }
}
