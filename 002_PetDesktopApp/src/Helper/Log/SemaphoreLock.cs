namespace PetDesktopApp.Helper.Log
{
    /// <summary>
    /// 异步互斥锁: using (await LockAsync()) { ... }
    /// </summary>
    public class SemaphoreLock
    {
        /// <summary>
        /// Initial count 1 and maximum 1, so there is one holder at a time, even across awaits.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        public async Task<IDisposable> LockAsync()
        {
            await semaphore.WaitAsync();
            return new Releaser(semaphore);
        }

        private sealed class Releaser(SemaphoreSlim semaphore) : IDisposable
        {
            private int released;

            public void Dispose()
            {
                // The exchange makes a second Dispose a no-op; releasing twice would throw
                // SemaphoreFullException.
                if (Interlocked.Exchange(ref released, 1) == 0)
                {
                    semaphore.Release();
                }
            }
        }
    }
}
