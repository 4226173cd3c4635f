using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;

namespace PetService.Http.Login
{
    /// <summary>
    /// 与宿主进程的窗口消息(WM_COPYDATA)通信的消息
    /// </summary>
    public class IpcMessage
    {
        public string msgid { get; set; }
        public string method { get; set; }
        public string content { get; set; }
    }

    /// <summary>
    /// 隐藏的后台窗口: 收到对方的请求交给处理函数并回复；发出的请求按 msgid 等待对方回复
    /// </summary>
    public static class MessageWindow
    {
        private const uint WM_COPYDATA = 0x004A;
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// An entry lives only while SendRequestAsync waits. An incoming message whose msgid is in
        /// here is treated as a reply, not a request.
        /// </summary>
        private static readonly ConcurrentDictionary<string, TaskCompletionSource<IpcMessage>> Pending = new();
        private static Func<IpcMessage, Task<IpcMessage>> _handler;
        private static string _peerTitle;
        private static IntPtr _hwnd;
        /// <summary>
        /// The delegate is held in a static field so it is not collected while its function pointer
        /// is still registered as the window procedure.
        /// </summary>
        private static WndProc _wndProc;

        /// <summary>
        /// The window and its message loop get their own background thread, because GetMessageW
        /// only receives messages for windows created on that thread. Calling this twice overwrites
        /// the handler and the window handle.
        /// </summary>
        public static Task CreateBackgroundWindow(Func<IpcMessage, Task<IpcMessage>> handler, string title, string peerTitle)
        {
            _handler = handler;
            _peerTitle = peerTitle;
            var created = new TaskCompletionSource();
            var thread = new Thread(() =>
            {
                _wndProc = OnMessage;
                var wc = new WNDCLASS { lpfnWndProc = Marshal.GetFunctionPointerForDelegate(_wndProc), lpszClassName = title };
                RegisterClassW(ref wc);
                // The peer finds this window with FindWindowW by title, so title must be unique
                // and must equal the peer's peerTitle.
                _hwnd = CreateWindowExW(0, title, title, 0, 0, 0, 0, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                // This is set only after _hwnd is assigned, so awaiters always have a handle to
                // send as wParam. Without RunContinuationsAsynchronously, their continuations may
                // run inline here and delay the loop.
                created.SetResult();
                // GetMessageW returns 0 on WM_QUIT and -1 on error, and both end the loop.
                while (GetMessageW(out MSG msg, IntPtr.Zero, 0, 0) > 0)
                {
                    DispatchMessageW(ref msg);
                }
            }) { IsBackground = true };
            thread.Start();
            return created.Task;
        }

        /// <summary>
        /// 对方不在或超时时返回 content 为空的消息
        /// </summary>
        public static async Task<IpcMessage> SendRequestAsync(IpcMessage msg)
        {
            // "N" gives 32 hex digits without dashes. The peer's reply must carry the same msgid
            // to be matched.
            msg.msgid ??= Guid.NewGuid().ToString("N");
            // Continuations run asynchronously so that TrySetResult on the window thread does not
            // run the caller's code inline and stall the message loop.
            var reply = new TaskCompletionSource<IpcMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The entry is registered before sending, because the reply can reach the window
            // thread before Send returns.
            Pending[msg.msgid] = reply;
            // SendMessageW blocks until the peer's window procedure returns, so it runs on the
            // thread pool.
            bool sent = await Task.Run(() => Send(msg));
            if (sent)
            {
                await Task.WhenAny(reply.Task, Task.Delay(Timeout));
            }
            Pending.TryRemove(msg.msgid, out _);
            // When there is no peer or the wait times out, the result keeps msgid and method and
            // content stays null.
            return reply.Task.IsCompleted ? reply.Task.Result : new IpcMessage { msgid = msg.msgid, method = msg.method };
        }

        private static bool Send(IpcMessage msg)
        {
            // A null class name matches a window of any class with this title. The lookup is
            // repeated on every send.
            IntPtr peer = FindWindowW(null, _peerTitle);
            if (peer == IntPtr.Zero)
            {
                return false;
            }
            byte[] data = JsonSerializer.SerializeToUtf8Bytes(msg);
            // Freeing the buffer in finally is fine, because SendMessageW returns only after the
            // receiver has processed the data. cbData is the exact byte count, with no terminator.
            IntPtr buffer = Marshal.AllocHGlobal(data.Length);
            try
            {
                Marshal.Copy(data, 0, buffer, data.Length);
                var cds = new COPYDATASTRUCT { cbData = data.Length, lpData = buffer };
                SendMessageW(peer, WM_COPYDATA, _hwnd, ref cds);
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        private static IntPtr OnMessage(IntPtr hwnd, uint message, IntPtr wParam, IntPtr lParam)
        {
            if (message != WM_COPYDATA)
            {
                return DefWindowProcW(hwnd, message, wParam, lParam);
            }
            // lpData is valid only during this call, so the bytes are copied before returning.
            var cds = Marshal.PtrToStructure<COPYDATASTRUCT>(lParam);
            var bytes = new byte[cds.cbData];
            Marshal.Copy(cds.lpData, bytes, 0, cds.cbData);
            IpcMessage msg;
            try
            {
                // Keys must match IpcMessage's lowercase property names exactly, since no
                // serializer options are given.
                msg = JsonSerializer.Deserialize<IpcMessage>(Encoding.UTF8.GetString(bytes));
            }
            catch (JsonException)
            {
                // Malformed JSON is dropped. The sender sees only the return value 0.
                return IntPtr.Zero;
            }
            // A missing msgid, or one with no waiting sender, is handled as a new request.
            if (msg?.msgid != null && Pending.TryRemove(msg.msgid, out var reply))
            {
                reply.TrySetResult(msg);
            }
            else if (msg != null && _handler != null)
            {
                // The handler runs off the window thread so the peer's SendMessageW returns at
                // once. The reply goes out as a separate WM_COPYDATA and must keep msgid.
                _ = Task.Run(async () => Send(await _handler(msg)));
            }
            return (IntPtr)1;
        }

        private delegate IntPtr WndProc(IntPtr hwnd, uint message, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Unicode marshals lpszClassName as a UTF-16 pointer, as RegisterClassW expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WNDCLASS
        {
            public uint style;
            public IntPtr lpfnWndProc;
            public int cbClsExtra, cbWndExtra;
            public IntPtr hInstance, hIcon, hCursor, hbrBackground;
            public string lpszMenuName, lpszClassName;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam, lParam;
            public uint time;
            public int x, y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern ushort RegisterClassW(ref WNDCLASS wc);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowExW(uint exStyle, string className, string title, uint style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll")]
        private static extern int GetMessageW(out MSG msg, IntPtr hwnd, uint min, uint max);

        [DllImport("user32.dll")]
        private static extern IntPtr DispatchMessageW(ref MSG msg);

        [DllImport("user32.dll")]
        private static extern IntPtr DefWindowProcW(IntPtr hwnd, uint message, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowW(string className, string title);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessageW(IntPtr hwnd, uint message, IntPtr wParam, ref COPYDATASTRUCT cds);
    }
}
