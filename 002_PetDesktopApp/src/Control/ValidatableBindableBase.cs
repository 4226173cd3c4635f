using System.Collections;
using System.ComponentModel;
using Prism.Mvvm;

namespace PetDesktopApp.Control;

/// <summary>
/// 带校验错误的视图模型基类, 错误通过 INotifyDataErrorInfo 显示在界面上
/// </summary>
public class ValidatableBindableBase : BindableBase, INotifyDataErrorInfo
{
    private readonly Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();

    /// <summary>
    /// A key exists only while it holds at least one error.
    /// </summary>
    public bool HasErrors => errors.Count > 0;

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public IEnumerable GetErrors(string propertyName)
    {
        // A null or empty name asks for the errors of every property.
        if (string.IsNullOrEmpty(propertyName))
        {
            return errors.Values.SelectMany(e => e).ToList();
        }
        return errors.TryGetValue(propertyName, out var list) ? list : Enumerable.Empty<string>();
    }

    public void SetError(string propertyName, string error)
    {
        if (!errors.TryGetValue(propertyName, out var list))
        {
            errors[propertyName] = list = new List<string>();
        }
        // A repeated error is ignored and raises no ErrorsChanged.
        if (!list.Contains(error))
        {
            list.Add(error);
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }

    public void ClearError(string propertyName)
    {
        // The event fires only if the property had errors.
        if (errors.Remove(propertyName))
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }

    public void ClearAllErrors()
    {
        // Keys are copied first because ClearError removes from the dictionary during the loop.
        foreach (var propertyName in errors.Keys.ToList())
        {
            ClearError(propertyName);
        }
    }
}
