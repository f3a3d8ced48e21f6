using System;
using System.Windows;
using System.Windows.Threading;

namespace QUALERIO
{
    public static class UIElementExtensions
    {
        /// <summary>
        /// Draws the element now, while the caller keeps the dispatcher busy.
        /// </summary>
        public static void Refresh(this UIElement element) => element.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { }));
    }
}
