namespace PetDesktopApp.Helper
{
    /// <summary>
    /// 按类型打开窗口: ShellModule 为每个类型登记打开方法，调用方拿到该方法的返回值
    /// (模态窗口关闭后的 DataContext/结果，或非模态窗口及其 DataContext)
    /// </summary>
    public static class ModalDialogManager
    {
        /// <summary>
        /// Guarded by locking the dictionary itself, so registration and lookup can happen on
        /// different threads.
        /// </summary>
        private static readonly Dictionary<DialogType, Func<object, object>> _handlers = new();

        public static void Register(DialogType type, Func<object, object> handler)
        {
            lock (_handlers)
            {
                // Registering the same type again replaces the earlier handler.
                _handlers[type] = handler;
            }
        }

        /// <summary>
        /// 在 UI 线程上执行登记的打开方法
        /// </summary>
        public static dynamic ShowDialog(DialogType type, object para = null)
        {
            Func<object, object> handler;
            lock (_handlers)
            {
                // Throws KeyNotFoundException for a type that has no handler registered.
                handler = _handlers[type];
            }
            var dispatcher = Application.Current?.Dispatcher;
            // With no Application, or when already on the UI thread, the handler runs inline.
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                return handler(para);
            }
            // Invoke blocks the caller until the handler returns, which for a modal dialog means
            // until it is closed.
            return dispatcher.Invoke(() => handler(para));
        }
    }
}
