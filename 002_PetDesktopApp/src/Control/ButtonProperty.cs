/*
 * Extends the standard WPF Button with three dependency properties for its template to bind to: a
 * Visibility for an unread marker, collapsed by default, and normal and hover background brushes,
 * both red by default.
 */
using System.Windows;
using System.Windows.Media;

namespace PetDesktopApp.Control
{
    public class ButtonProperty : System.Windows.Controls.Button
    {
        #region 依赖属性

        /// <summary>
        /// 按钮未读状态 状态
        /// </summary>
        public static readonly DependencyProperty ButtonUnreadStatusProperty =
            DependencyProperty.Register("ButtonUnreadStatus", typeof(Visibility), typeof(ButtonProperty), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// 按钮背景色：默认红色
        /// </summary>
        public static readonly DependencyProperty BackgroundColorAccordChannelProperty =
            DependencyProperty.Register("BackgroundColorAccordChannel", typeof(Brush), typeof(ButtonProperty), new PropertyMetadata(new SolidColorBrush(Colors.Red)));

        /// <summary>
        /// The default brush given in PropertyMetadata is one instance, shared by every button that
        /// has not set its own value.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorAccordChannelHoverProperty =
            DependencyProperty.Register("BackgroundColorAccordChannelHover", typeof(Brush), typeof(ButtonProperty), new PropertyMetadata(new SolidColorBrush(Colors.Red)));

        /// <summary>
        /// 按钮未读状态 状态
        /// </summary>
        public Visibility ButtonUnreadStatus
        {
            // These wrappers only call GetValue/SetValue. XAML, bindings and styles reach the
            // dependency property directly, so logic added to these accessors would not run for
            // them.
            get { return (Visibility)GetValue(ButtonUnreadStatusProperty); }
            set { SetValue(ButtonUnreadStatusProperty, value); }
        }
        #endregion


        /// <summary>
        /// 背景球颜色 颜色
        /// </summary>
        public Brush BackgroundColorAccordChannel
        {
            get { return (Brush)GetValue(BackgroundColorAccordChannelProperty); }
            set { SetValue(BackgroundColorAccordChannelProperty, value); }
        }

        /// <summary>
        /// 按钮背景色：默认红色
        /// </summary>
        public Brush BackgroundColorAccordChannelHover
        {
            get { return (Brush)GetValue(BackgroundColorAccordChannelHoverProperty); }
            set { SetValue(BackgroundColorAccordChannelHoverProperty, value); }
        }

    }
}
