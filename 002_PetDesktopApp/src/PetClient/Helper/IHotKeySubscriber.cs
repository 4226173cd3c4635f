using System.Windows.Input;

namespace PetClient.Helper
{
    /// <summary>
    /// 热键订阅方: 按类型注册热键回调 / 取消
    /// </summary>
    public interface IHotKeySubscriber
    {
        bool Subscribe(ModifierKeys HotkeyModifier, Key key, string type);

        void UnSubscribe(ModifierKeys HotkeyModifier, Key key);
    }
}
