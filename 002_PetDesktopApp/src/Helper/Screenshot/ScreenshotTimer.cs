/*
 * Runs queued actions in the background, letting at most five run at once until the caller's token
 * cancels the loop.
 */
using System.Collections.Concurrent;
using System.Threading;

namespace PetDesktopApp.Helper.Screenshot
{
    public class ScreenshotTimer
    {
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        BlockingCollection<Action> queues = new BlockingCollection<Action>();

        public async Task ProcessQueue(CancellationToken cancellationToken)
        {
            var semaphore = new SemaphoreSlim(5);

            foreach (var func in queues.GetConsumingEnumerable(cancellationToken))
            {
                await semaphore.WaitAsync(cancellationToken);

                // Each action is started without being awaited; its continuation frees a semaphore
                // slot so the next waiting item can start.
                Task.Run(func, cancellationToken).ContinueWith(d => semaphore.Release(), cancellationToken);
            }
        }
    }
}
