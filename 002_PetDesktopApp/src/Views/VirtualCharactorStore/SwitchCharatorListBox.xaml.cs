/*
 * Horizontal character list with left and right scroll buttons. The ListBox's internal
 * ScrollViewer is located lazily through a depth-first visual tree search and then cached. Each
 * scroll change recomputes which buttons are enabled from its offset, viewport and extent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PetDesktopApp.Views.VirtualCharactorStore
{
    /// <summary>
    /// SwitchCharatorListBox.xaml 的交互逻辑
    /// </summary>
    public partial class SwitchCharatorListBox : UserControl
    {
        /// <summary>
        /// Cached on first use; null until a button click or scroll change finds it.
        /// </summary>
        private ScrollViewer innerScrollViewer;

        public SwitchCharatorListBox()
        {
            InitializeComponent();
            // The list starts at the left edge, so scrolling left is not possible initially.
            leftBtn.IsEnabled = false;
        }

        private void LeftScrollButtonClick(object sender, RoutedEventArgs e)
        {
            if (innerScrollViewer == null)
            {
                innerScrollViewer = FindVisualChild<ScrollViewer>(lb);
            }

            innerScrollViewer?.LineLeft();
        }

        void RaiseLeftRightBtnEnable(int offset)
        {
            if (innerScrollViewer == null)
            {
                innerScrollViewer = FindVisualChild<ScrollViewer>(lb);
            }

            // With offset 0 and HorizontalOffset 0, the left button is disabled. With
            // HorizontalOffset 120, ViewportWidth 400 and ExtentWidth 520, the sum reaches the
            // extent, so the right button is disabled.
            if (innerScrollViewer.HorizontalOffset + offset <= 0)
            {
                //已滚动到最左
                leftBtn.IsEnabled = false;
            }
            else
            {
                leftBtn.IsEnabled = true;
            }

            if (innerScrollViewer.HorizontalOffset + innerScrollViewer.ViewportWidth + offset >= innerScrollViewer.ExtentWidth)
            {
                //已滚动到最右
                rightBtn.IsEnabled = false;
            }
            else
            {
                rightBtn.IsEnabled = true;
            }
        }

        private void RightScrollButtonClick(object sender, RoutedEventArgs e)
        {
            if (innerScrollViewer == null)
            {
                innerScrollViewer = FindVisualChild<ScrollViewer>(lb);
            }

            innerScrollViewer?.LineRight();
        }

        /// <summary>
        /// Pre-order depth-first search by child index; returns the first T found, or null when the
        /// subtree has none.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T result)
                    return result;
                T item = FindVisualChild<T>(child);
                if (item != null)
                    return item;
            }
            return default;
        }
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty((sender as TextBox).Text))
                return;


            // Text "5" gives 5, enabling the right button; "3" disables it.
            int selectIndex = Convert.ToInt32((sender as TextBox).Text);
            //选中第四个后,选中图不会超出Listbox范围,更换切换按钮可点击状态
            if (selectIndex > 4)
            {
                rightBtn.IsEnabled = true;
            }
            else
            {
                rightBtn.IsEnabled = false;
            }
        }

        private void lb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                // Only the first newly selected item is scrolled into view.
                lb.ScrollIntoView(e.AddedItems[0]);
            }

        }

        private void lb_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Offset 0 evaluates the current scroll position as is.
            this.RaiseLeftRightBtnEnable(0);
        }

    }
}
