/*
 * Collects usage events from WPF windows and buttons through class-wide handlers and hands each
 * one to an IConsumer as a dictionary record. The constructor ties the consumer's Close to process
 * exit. The Register methods return the same instance, so they can be chained after creation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AlreRa
{
    /// <summary>
    /// Builds one record per event (event name, time, product line, product code, product version,
    /// properties) and sends it to its consumer. The consumer is closed when the process exits, so
    /// the last records are posted or kept for the next run.
    /// </summary>
    public class YNDataAnalytics
    {
        private readonly IConsumer _consumer;
        private readonly ProductLine _productLine;
        private readonly string _productCode;
        private readonly string _productVersion;

        internal YNDataAnalytics(IConsumer consumer, ProductLine productLine, string productCode, string productVersion)
        {
            _consumer = consumer;
            _productLine = productLine;
            _productCode = productCode;
            _productVersion = productVersion;
            // The lambda captures this instance, so the instance stays reachable for the life of
            // the process.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => _consumer.Close();
        }

        /// <summary>
        /// 记录每个显示的窗口：窗口类型名和标题
        /// </summary>
        public YNDataAnalytics RegisterViewShowTrack()
        {
            // A class handler fires on Loaded for every Window, including windows created later;
            // calling this method twice registers two handlers, so each load is tracked twice.
            EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, args) =>
            {
                var window = (Window)sender;
                Track("ViewShow", new Dictionary<string, object>
                {
                    ["viewName"] = window.GetType().Name,
                    ["title"] = window.Title,
                });
            }));
            return this;
        }

        /// <summary>
        /// 记录每次按钮点击：按钮名称或内容，和所在窗口的类型名
        /// </summary>
        public YNDataAnalytics RegisterButtonClickTrack()
        {
            EventManager.RegisterClassHandler(typeof(ButtonBase), ButtonBase.ClickEvent, new RoutedEventHandler((sender, args) =>
            {
                var button = (ButtonBase)sender;
                // A button with no Name falls back to its Content text, which is null when Content
                // is null; a button outside any window gives a null viewName.
                Track("ButtonClick", new Dictionary<string, object>
                {
                    ["buttonName"] = string.IsNullOrEmpty(button.Name) ? button.Content?.ToString() : button.Name,
                    ["viewName"] = Window.GetWindow(button)?.GetType().Name,
                });
            }));
            return this;
        }

        internal void Track(string eventName, Dictionary<string, object> properties)
        {
            // The time is local DateTime.Now, and the caller's properties are nested whole under
            // one key of the record.
            _consumer.Send(new Dictionary<string, object>
            {
                ["event"] = eventName,
                ["time"] = DateTime.Now,
                ["productLine"] = _productLine.ToString(),
                ["productCode"] = _productCode,
                ["productVersion"] = _productVersion,
                ["properties"] = properties,
            });
        }
    }
}
