/*
 * Attached properties let a window template wire up its own title bar: flags for close, maximize,
 * minimize and drag, plus styling values the template binds to. Setting one of the four flags
 * records it for that window in a shared dictionary under a lock. The first flag for a window
 * hooks Loaded and Closed. Once the window is loaded, its visual tree is searched for the elements
 * named BtnClose, BtnMax, BtnMin and BrTitle, and their handlers read the window's recorded flags
 * at each event. Closing the window drops its entry, and a separate property gives long TextBlock
 * text a ToolTip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Update.Extensions;

namespace Update.Theme.Helper
{
    /// <summary>
    /// 界面辅助帮助类，增加界面绑定属性，省掉代码
    /// </summary>
    static public partial class ControlHelper
    {
        /// <summary>
        /// Holds, for each window, the title-bar features currently switched on. A window gets an
        /// entry with its first enabled feature and loses it only on Closed. Disabling a feature
        /// only takes it out of the list, so the entry and its event hooks stay. Every access
        /// happens inside a lock on _lockDict.
        /// </summary>
        private static Dictionary<Window, List<ControlType>> _dict = new Dictionary<Window, List<ControlType>>();

        /// <summary>
        /// Guards _dict in SetControlType, WindowOnClosed and GetTypes. Event handlers on the UI
        /// thread take it again through GetTypes on every click.
        /// </summary>
        private static object _lockDict = new object();

        #region Close

        /// <summary>
        /// 附加属性：控制窗口右上角的按钮的显示
        /// </summary>
        public static readonly DependencyProperty CloseVisibilityProperty =
            DependencyProperty.RegisterAttached("CloseVisibility", typeof(Visibility), typeof(ControlHelper),
                new PropertyMetadata(Visibility.Collapsed, CloseVisibilityPropertyChangedCallback));

        /// <summary>
        /// 属性值更改后，添加逻辑
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void CloseVisibilityPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // The default is Collapsed, so this callback runs only when the value actually
            // changes. Setting Collapsed on a fresh window does nothing because the value is
            // already Collapsed.
            if (!(e.NewValue is Visibility type))
            {
                return;
            }
            // Only a Window is tracked; on any other element the value is stored and has no
            // further effect.
            if (!(d is Window window))
            {
                return;
            }
            // Visible turns the close feature on, and Collapsed or Hidden turns it off. BtnClose's
            // Click handler checks the flag at click time, so toggling after load still takes
            // effect.
            SetControlType(window, ControlType.Close, type == Visibility.Visible);
        }

        public static void SetCloseVisibility(DependencyObject element, Visibility value)
        {
            element.SetValue(CloseVisibilityProperty, value);
        }

        public static Visibility GetCloseVisibility(DependencyObject element)
        {
            return (Visibility)element.GetValue(CloseVisibilityProperty);
        }
        #endregion Close

        #region Max

        /// <summary>
        /// 附加属性：控制窗口右上角的按钮的显示
        /// </summary>
        public static readonly DependencyProperty MaxVisibilityProperty =
            DependencyProperty.RegisterAttached("MaxVisibility", typeof(Visibility), typeof(ControlHelper),
                new PropertyMetadata(Visibility.Collapsed, MaxVisibilityPropertyChangedCallback));

        /// <summary>
        /// 属性值更改后，添加逻辑
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void MaxVisibilityPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(e.NewValue is Visibility type))
            {
                return;
            }
            if (!(d is Window window))
            {
                return;
            }
            // Besides BtnMax, this flag also controls double-click maximize on the BrTitle
            // element, even when the drag flag is off.
            SetControlType(window, ControlType.Max, type == Visibility.Visible);
        }

        public static void SetMaxVisibility(DependencyObject element, Visibility value)
        {
            element.SetValue(MaxVisibilityProperty, value);
        }

        public static Visibility GetMaxVisibility(DependencyObject element)
        {
            return (Visibility)element.GetValue(MaxVisibilityProperty);
        }
        #endregion Max

        #region Min

        /// <summary>
        /// 附加属性：控制窗口右上角的按钮的显示
        /// </summary>
        public static readonly DependencyProperty MinVisibilityProperty =
            DependencyProperty.RegisterAttached("MinVisibility", typeof(Visibility), typeof(ControlHelper),
                new PropertyMetadata(Visibility.Collapsed, MinVisibilityPropertyChangedCallback));

        /// <summary>
        /// 属性值更改后，添加逻辑
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void MinVisibilityPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(e.NewValue is Visibility type))
            {
                return;
            }
            if (!(d is Window window))
            {
                return;
            }
            // Once off, BtnMin clicks are ignored; the button itself stays in the tree for the
            // template to hide.
            SetControlType(window, ControlType.Min, type == Visibility.Visible);
        }

        public static void SetMinVisibility(DependencyObject element, Visibility value)
        {
            element.SetValue(MinVisibilityProperty, value);
        }

        public static Visibility GetMinVisibility(DependencyObject element)
        {
            return (Visibility)element.GetValue(MinVisibilityProperty);
        }
        #endregion Min

        #region Drag

        /// <summary>
        /// 附加属性：记录是否是可以拖动的
        /// </summary>
        public static readonly DependencyProperty IsAllowDragTitleProperty =
            DependencyProperty.RegisterAttached("IsAllowDragTitle", typeof(bool), typeof(ControlHelper),
                new PropertyMetadata(false, IsAllowDragTitlePropertyChangedCallback));

        /// <summary>
        /// 属性值更改后，添加逻辑
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void IsAllowDragTitlePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This flag gates only DragMove on BrTitle. Double-click maximize on the same element
            // depends on the Max flag instead.
            if (!(e.NewValue is bool b))
            {
                return;
            }
            if (!(d is Window window))
            {
                return;
            }
            SetControlType(window, ControlType.Drag, b);
        }

        public static void SetIsAllowDragTitle(DependencyObject element, bool value)
        {
            element.SetValue(IsAllowDragTitleProperty, value);
        }

        public static bool GetIsAllowDragTitle(DependencyObject element)
        {
            return (bool)element.GetValue(IsAllowDragTitleProperty);
        }
        #endregion Drag

        #region WindowIcon

        /// <summary>
        /// 附加属性：控制窗口图标的显示
        /// </summary>
        public static readonly DependencyProperty IconVisibilityProperty =
            DependencyProperty.RegisterAttached("IconVisibility", typeof(Visibility), typeof(ControlHelper),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// This property has no change callback; the value is only stored for the template to bind,
        /// and the window's icon is not touched.
        /// </summary>
        public static void SetIconVisibility(DependencyObject element, Visibility value)
        {
            element.SetValue(IconVisibilityProperty, value);
        }

        public static Visibility GetIconVisibility(DependencyObject element)
        {
            return (Visibility)element.GetValue(IconVisibilityProperty);
        }
        #endregion WindowIcon

        #region TitleIcon

        /// <summary>
        /// 附加属性：控制标题的Icon
        /// </summary>
        public static readonly DependencyProperty TitleIconProperty =
            DependencyProperty.RegisterAttached("TitleIcon", typeof(ImageSource), typeof(ControlHelper),
                new PropertyMetadata(null, TitleIconPropertyChangedCallback));

        /// <summary>
        /// 属性图片更改后，设置窗口的图片
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void TitleIconPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Window window))
            {
                return;
            }

            // GetValue returns the default true when IsSameIcon was never set, so this check
            // passes for any window.
            if (!(d.GetValue(IsSameIconProperty) is bool isSame))
            {
                return;
            }

            // The icon is copied only while IsSameIcon is true. Changing IsSameIcon later does not
            // rerun this callback, so set it to false before TitleIcon to keep the window icon
            // separate.
            if (isSame)
            {
                // A null new value, or one that is not an ImageSource, clears Window.Icon as well.
                window.Icon = e.NewValue as ImageSource;
            }
        }

        public static void SetTitleIcon(DependencyObject element, ImageSource value)
        {
            element.SetValue(TitleIconProperty, value);
        }

        public static ImageSource GetTitleIcon(DependencyObject element)
        {
            return (ImageSource)element.GetValue(TitleIconProperty);
        }
        #endregion TitleIcon

        #region IsSameIcon

        /// <summary>
        /// 附加属性：TitleIcon和Window的Icon是否相同，如果设置为不同的话，可以分开处理
        /// </summary>
        public static readonly DependencyProperty IsSameIconProperty =
            DependencyProperty.RegisterAttached("IsSameIcon", typeof(bool), typeof(ControlHelper),
                new PropertyMetadata(true));

        public static void SetIsSameIcon(DependencyObject element, bool value)
        {
            element.SetValue(IsSameIconProperty, value);
        }

        public static bool GetIsSameIcon(DependencyObject element)
        {
            return (bool)element.GetValue(IsSameIconProperty);
        }
        #endregion IsSameIcon

        #region TitleHeight

        /// <summary>
        /// 附加属性：标题高度
        /// </summary>
        public static readonly DependencyProperty TitleHeightProperty =
            DependencyProperty.RegisterAttached("TitleHeight", typeof(int), typeof(ControlHelper),
                new PropertyMetadata(0));

        public static void SetTitleHeight(DependencyObject element, int value)
        {
            element.SetValue(TitleHeightProperty, value);
        }

        public static int GetTitleHeight(DependencyObject element)
        {
            return (int)element.GetValue(TitleHeightProperty);
        }
        #endregion TitleHeight

        #region TitleIconMaxSize

        /// <summary>
        /// 附加属性：标题的Icon最大大小
        /// </summary>
        public static readonly DependencyProperty TitleIconMaxSizeProperty =
            DependencyProperty.RegisterAttached("TitleIconMaxSize", typeof(double), typeof(ControlHelper),
                new PropertyMetadata(0d));

        public static void SetTitleIconMaxSize(DependencyObject element, double value)
        {
            element.SetValue(TitleIconMaxSizeProperty, value);
        }

        public static double GetTitleIconMaxSize(DependencyObject element)
        {
            return (double)element.GetValue(TitleIconMaxSizeProperty);
        }
        #endregion TitleIconMaxSize

        #region TitleContent

        /// <summary>
        /// 附加属性：标题要显示的内容，因为窗口不再显示Title，这里我们可以自定义了
        /// </summary>
        public static readonly DependencyProperty TitleContentProperty =
            DependencyProperty.RegisterAttached("TitleContent", typeof(object), typeof(ControlHelper),
                new PropertyMetadata(null));

        public static void SetTitleContent(DependencyObject element, object value)
        {
            element.SetValue(TitleContentProperty, value);
        }

        public static object GetTitleContent(DependencyObject element)
        {
            return element.GetValue(TitleContentProperty);
        }
        #endregion TitleContent

        #region TitleBackground

        /// <summary>
        /// 附加属性：标题的背景颜色
        /// </summary>
        public static readonly DependencyProperty TitleBackgroundProperty =
            DependencyProperty.RegisterAttached("TitleBackground", typeof(Brush), typeof(ControlHelper),
                new PropertyMetadata(null));

        public static void SetTitleBackground(DependencyObject element, Brush value)
        {
            element.SetValue(TitleBackgroundProperty, value);
        }

        public static Brush GetTitleBackground(DependencyObject element)
        {
            return (Brush)element.GetValue(TitleBackgroundProperty);
        }
        #endregion TitleBackground

        #region TitleFontSize

        /// <summary>
        /// 附加属性：标题字体大小
        /// </summary>
        public static readonly DependencyProperty TitleFontSizeProperty =
            DependencyProperty.RegisterAttached("TitleFontSize", typeof(int), typeof(ControlHelper),
                new PropertyMetadata(12));

        /// <summary>
        /// The property is typed int with default 12. Code that sets it through SetValue must pass
        /// an int, because a double is rejected for an int dependency property.
        /// </summary>
        public static void SetTitleFontSize(DependencyObject element, int value)
        {
            element.SetValue(TitleFontSizeProperty, value);
        }

        public static int GetTitleFontSize(DependencyObject element)
        {
            return (int)element.GetValue(TitleFontSizeProperty);
        }
        #endregion TitleFontSize

        #region TitleForeground

        /// <summary>
        /// 附加属性：标题字体颜色
        /// </summary>
        public static readonly DependencyProperty TitleForegroundProperty =
            DependencyProperty.RegisterAttached("TitleForeground", typeof(Brush), typeof(ControlHelper),
                new PropertyMetadata(null));

        public static void SetTitleForeground(DependencyObject element, Brush value)
        {
            element.SetValue(TitleForegroundProperty, value);
        }

        public static Brush GetTitleForeground(DependencyObject element)
        {
            return (Brush)element.GetValue(TitleForegroundProperty);
        }
        #endregion TitleForeground

        #region TitleTextVisibility

        /// <summary>
        /// 附加属性：标题可见性
        /// </summary>
        public static readonly DependencyProperty TitleTextVisibilityProperty =
            DependencyProperty.RegisterAttached("TitleTextVisibility", typeof(Visibility), typeof(ControlHelper),
                new PropertyMetadata(Visibility.Visible));

        public static void SetTitleTextVisibility(DependencyObject element, Visibility value)
        {
            element.SetValue(TitleTextVisibilityProperty, value);
        }

        public static Visibility GetTitleTextVisibility(DependencyObject element)
        {
            return (Visibility)element.GetValue(TitleTextVisibilityProperty);
        }
        #endregion TitleTextVisibility

        #region CloseButtonStyle

        /// <summary>
        /// 附加属性：关闭按钮样式
        /// </summary>
        public static readonly DependencyProperty CloseButtonStyleProperty =
            DependencyProperty.RegisterAttached("CloseButtonStyle", typeof(Style), typeof(ControlHelper),
                new PropertyMetadata(null));

        public static void SetCloseButtonStyle(DependencyObject element, Style value)
        {
            element.SetValue(CloseButtonStyleProperty, value);
        }

        public static Style GetCloseButtonStyle(DependencyObject element)
        {
            return (Style)element.GetValue(CloseButtonStyleProperty);
        }
        #endregion CloseButtonStyle

        #region MinButtonStyle

        /// <summary>
        /// 附加属性：最小化按钮样式
        /// </summary>
        public static readonly DependencyProperty MinButtonStyleProperty =
            DependencyProperty.RegisterAttached("MinButtonStyle", typeof(Style), typeof(ControlHelper),
                new PropertyMetadata(null));

        public static void SetMinButtonStyle(DependencyObject element, Style value)
        {
            element.SetValue(MinButtonStyleProperty, value);
        }

        public static Style GetMinButtonStyle(DependencyObject element)
        {
            return (Style)element.GetValue(MinButtonStyleProperty);
        }
        #endregion MinButtonStyle

        #region MaxButtonStyle

        /// <summary>
        /// 附加属性：最大化按钮样式
        /// </summary>
        public static readonly DependencyProperty MaxButtonStyleProperty =
            DependencyProperty.RegisterAttached("MaxButtonStyle", typeof(Style), typeof(ControlHelper),
                new PropertyMetadata(null));

        public static void SetMaxButtonStyle(DependencyObject element, Style value)
        {
            element.SetValue(MaxButtonStyleProperty, value);
        }

        public static Style GetMaxButtonStyle(DependencyObject element)
        {
            return (Style)element.GetValue(MaxButtonStyleProperty);
        }
        #endregion MaxButtonStyle

        #region WindowCornerRadius

        /// <summary>
        /// 附加属性：窗口圆角
        /// </summary>
        public static readonly DependencyProperty WindowCornerRadiusProperty =
            DependencyProperty.RegisterAttached("WindowCornerRadius", typeof(CornerRadius), typeof(ControlHelper),
                new PropertyMetadata(new CornerRadius()));

        public static void SetWindowCornerRadius(DependencyObject element, CornerRadius value)
        {
            element.SetValue(WindowCornerRadiusProperty, value);
        }

        public static CornerRadius GetWindowCornerRadius(DependencyObject element)
        {
            return (CornerRadius)element.GetValue(WindowCornerRadiusProperty);
        }
        #endregion WindowCornerRadius

        #region TitleContentPadding

        /// <summary>
        /// 附加属性：控制标题内容的边距
        /// </summary>
        public static readonly DependencyProperty TitleContentPaddingProperty =
            DependencyProperty.RegisterAttached("TitleContentPadding", typeof(Thickness), typeof(ControlHelper),
                new PropertyMetadata(new Thickness()));

        public static void SetTitleContentPadding(DependencyObject element, Thickness value)
        {
            element.SetValue(TitleContentPaddingProperty, value);
        }

        public static Thickness GetTitleContentPadding(DependencyObject element)
        {
            return (Thickness)element.GetValue(TitleContentPaddingProperty);
        }
        #endregion TitleContentPadding

        #region ShowTooltipMinLength

        /// <summary>
        /// 附加属性：文本长度超过该值时显示ToolTip
        /// </summary>
        public static readonly DependencyProperty ShowTooltipMinLengthProperty =
            DependencyProperty.RegisterAttached("ShowTooltipMinLength", typeof(int), typeof(ControlHelper),
                new PropertyMetadata(0, ShowTooltipMinLengthPropertyChangedCallback));

        /// <summary>
        /// 属性值更改后，在TextBlock加载时设置ToolTip
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ShowTooltipMinLengthPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a TextBlock gets a handler; other elements keep the value without any ToolTip
            // behaviour.
            if (!(e.NewValue is int))
            {
                return;
            }
            if (!(d is TextBlock tb))
            {
                return;
            }
            // One Loaded handler per TextBlock, which reads the value current at load time. The
            // text is checked only at load time, so later text changes do not update the ToolTip.
            tb.Loaded -= TextBlockOnLoaded;
            tb.Loaded += TextBlockOnLoaded;
        }

        private static void TextBlockOnLoaded(object sender, RoutedEventArgs e)
        {
            var tb = (TextBlock)sender;
            var text = tb.Text;
            // The test is strict: with a minimum of 10, text of 10 characters gets no ToolTip and
            // 11 characters do. The handler is attached only when the value changes away from its
            // default 0, so leaving it at 0 never adds a ToolTip.
            if (text != null && text.Length > GetShowTooltipMinLength(tb))
            {
                // The ToolTip is only ever set, never cleared, so a ToolTip from one load stays
                // through later loads even if the text gets shorter.
                tb.ToolTip = tb.Text;
            }
        }

        public static void SetShowTooltipMinLength(DependencyObject element, int value)
        {
            element.SetValue(ShowTooltipMinLengthProperty, value);
        }

        public static int GetShowTooltipMinLength(DependencyObject element)
        {
            return (int)element.GetValue(ShowTooltipMinLengthProperty);
        }
        #endregion ShowTooltipMinLength

        #region 私有方法

        /// <summary>
        /// 记录窗口启用的功能，首次添加时注册窗口的加载和关闭事件
        /// </summary>
        /// <param name="window"></param>
        /// <param name="type"></param>
        /// <param name="isAdd"></param>
        private static void SetControlType(Window window, ControlType type, bool isAdd)
        {
            // Adding a feature to a known window only extends its list, and a duplicate is
            // ignored. The first add creates the list, wires the title-bar elements and hooks
            // Closed once for that entry.
            lock (_lockDict)
            {
                var exists = _dict.TryGetValue(window, out var types);
                if (isAdd)
                {
                    if (exists)
                    {
                        if (!types.Contains(type))
                        {
                            types.Add(type);
                        }
                        return;
                    }
                    types = new List<ControlType> { type };
                    // A window that is already loaded will not raise Loaded for this call, so its
                    // elements are wired at once. Otherwise wiring waits for Loaded, when the
                    // template's named elements exist.
                    if (window.IsLoaded)
                    {
                        OnWindowLoad(window);
                    }
                    else
                    {
                        window.Loaded += WindowOnLoaded;
                    }
                    window.Closed += WindowOnClosed;
                    // The list is stored after wiring. That order is harmless because handlers
                    // read the list only when an event fires, not while being attached.
                    _dict[window] = types;
                    return;
                }
                // Removing a feature from a window with no entry does nothing.
                if (!exists)
                {
                    return;
                }
                // Removal leaves the entry in place even when its list becomes empty. Setting the
                // same flag again then takes the exists branch and does not wire the elements a
                // second time.
                types.Remove(type);
            }
        }

        private static void WindowOnClosed(object sender, EventArgs e)
        {
            if (!(sender is Window window))
            {
                return;
            }
            lock (_lockDict)
            {
                // Dropping the entry stops the dictionary from holding the closed window. A flag
                // set on it afterwards would start a new entry and hook the events again.
                _dict.Remove(window);
            }
        }

        private static void WindowOnLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is Window window))
            {
                return;
            }
            // Unhooked before wiring so a later Loaded on the same window does not attach a second
            // set of click and mouse handlers.
            window.Loaded -= WindowOnLoaded;
            OnWindowLoad(window);
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy, or null when the window has no entry.
        /// </summary>
        private static IEnumerable<ControlType> GetTypes(Window window)
        {
            lock (_lockDict)
            {
                _dict.TryGetValue(window, out var types);
                return types;
            }
        }

        /// <summary>
        /// 窗口加载后，注册标题栏按钮和拖动
        /// </summary>
        /// <param name="window"></param>
        private static void OnWindowLoad(Window window)
        {
            // All four elements are wired whatever feature triggered the load, so a feature
            // switched on later works without rewiring. Each handler asks check at event time
            // whether its feature is on. An element missing from the template is skipped.
            RegisterButton(window, ControlType.Min, () => window.WindowState = WindowState.Minimized);
            RegisterButton(window, ControlType.Max, () => WindowMaxSwitch(window));
            RegisterButton(window, ControlType.Close, window.Close);
            RegisterCustom<UIElement>(window, ControlType.Drag, (br, check) =>
            {
                br.MouseLeftButtonDown += (sender, args) =>
                {
                    // With Max on, the second press of a double-click toggles maximize and
                    // returns, so it does not also start a drag.
                    if (check(ControlType.Max) && args.ClickCount >= 2)
                    {
                        WindowMaxSwitch(window);
                        return;
                    }
                    // A single press drags only when Drag is on. DragMove requires the left button
                    // to be down, which this test ensures.
                    if (check(ControlType.Drag) && args.LeftButton == MouseButtonState.Pressed)
                    {
                        window.DragMove();
                    }
                };
            });
        }

        /// <summary>
        /// 最大化与还原切换
        /// </summary>
        /// <param name="window"></param>
        private static void WindowMaxSwitch(Window window)
        {
            // Maximized goes to Normal, while Normal or Minimized both go to Maximized.
            if (window.WindowState == WindowState.Maximized)
            {
                window.WindowState = WindowState.Normal;
                return;
            }
            window.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Wraps action in a Click handler that does nothing while the button's feature is off, for
        /// example a BtnMin click after MinVisibility went back to Collapsed.
        /// </summary>
        private static void RegisterButton(Window window, ControlType type, Action action)
        {
            RegisterCustom<Button>(window, type, (btn, check) =>
            {
                btn.Click += (sender, args) =>
                {
                    if (!check(type))
                    {
                        return;
                    }
                    action();
                };
            });
        }

        private static void RegisterCustom<T>(Window window, ControlType type, Action<T, Func<ControlType, bool>> action) where T : DependencyObject
        {
            // The enum member's Description attribute is the element Name searched for, so Close
            // looks for BtnClose. Renaming an element in the template means changing the attribute
            // to match.
            string name = type.GetDescription();
            T element = FindVisualChildByName<T>(window, name);
            // A template without the named element gets no handler and no error, so that feature
            // silently has no effect.
            if (element == null)
            {
                return;
            }
            // check reads the window's list again on every call, so it reflects features added or
            // removed after registration. For example, check(ControlType.Max) becomes false as
            // soon as MaxVisibility is set to Collapsed.
            action(element, checkType => GetTypes(window).Contains(checkType));
        }

        /// <summary>
        /// 注册自定义按钮
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="buttonName">按钮Name</param>
        /// <param name="action">要执行的操作</param>
        /// <returns></returns>
        private static T RegisterCustomButton<T>(this T t, string buttonName, Action action) where T : Window
        {
            // Returns the window unchanged when action or the window is null, so the call can sit
            // inside a fluent chain.
            if (action == null)
            {
                return t;
            }
            if (t == null)
            {
                return t;
            }
            // Unlike RegisterButton, this Click handler runs action on every click with no feature
            // check.
            return t.RegisterCustomElement<T, Button>(buttonName, btn => btn.Click += (sender, args) =>
            {
                action();
            });
        }

        /// <summary>
        /// 注册自定义元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="elementName">元素Name</param>
        /// <param name="action">要执行的操作</param>
        /// <returns></returns>
        private static T RegisterCustomElement<T, T1>(this T t, string elementName, Action<T1> action) where T : Window where T1 : DependencyObject
        {
            if (action == null)
            {
                return t;
            }
            if (t == null)
            {
                return t;
            }
            // The lookup is deferred to Loaded, when the named elements exist in the visual tree.
            // A missing element is skipped without error.
            t.Loaded += (sender, args) =>
            {
                var element = FindVisualChildByName<T1>(t, elementName);
                if (element == null)
                {
                    return;
                }
                action(element);
            };
            return t;
        }
        #endregion 私有方法

        /// <summary>
        /// Each member's Description is the Name of the template element that the member's handlers
        /// attach to.
        /// </summary>
        private enum ControlType
        {
            [Description("BtnClose")]
            Close = 0,
            [Description("BtnMax")]
            Max = 1,
            [Description("BtnMin")]
            Min = 2,
            [Description("BrTitle")]
            Drag = 3,
        }
    }
}
