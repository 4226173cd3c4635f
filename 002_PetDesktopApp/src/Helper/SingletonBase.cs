/*
 * Lazily creates one shared T per closed generic type on the first Instance access. Lazy<T>
 * defaults to thread-safe creation, so concurrent first calls still get a single instance.
 */
using System;

namespace PetDesktopApp.Helper
{
    public class SingletonBase<T> where T : new()
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(() => new T());

        public static T Instance => _instance.Value;
    }

    public class ContinuousWorker<T> : ContinuousWorker where T : new()
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(() => new T());

        public static T Instance => _instance.Value;

        protected ContinuousWorker(TimerType timerType, TimeSpan interval, Action? taskAction = null) : base(timerType, interval, taskAction)
        {

        }
    }
}
