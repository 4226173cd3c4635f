/*
 * Runs queued actions in the background while capping how many run at once. EnqueueTask adds each
 * action to a blocking queue. After Start, one consumer loop takes each action, waits for a
 * semaphore slot, and starts the action on the thread pool, freeing the slot when it ends. Stop
 * cancels and closes the queue. AwaitCompletionAsync closes the queue, waits for the consumer and
 * the running actions, then disposes the semaphore and the token source.
 */
using System;
using System.Threading;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace PetDesktopApp.Helper.Screenshot
{
    //截图服务公用任务处理器
    public class TaskProcessor
    {
        private readonly BlockingCollection<Action> _taskQueue;
        private readonly SemaphoreSlim _semaphore;
        private readonly CancellationTokenSource _cts;
        /// <summary>
        /// The constructor overwrites the initializer, so this equals the semaphore's initial
        /// count, which the drain loop depends on.
        /// </summary>
        private readonly int _maxConcurrentTasks = 5;
        private Task _consumer;

        public TaskProcessor(int maxConcurrentTasks)
        {
            _maxConcurrentTasks = maxConcurrentTasks;
            _taskQueue = new BlockingCollection<Action>();
            _semaphore = new SemaphoreSlim(maxConcurrentTasks);
            _cts = new CancellationTokenSource();
        }

        public void Start()
        {
            _consumer = Task.Run(() => ProcessTasks(_cts.Token), _cts.Token);
        }

        //添加任务
        public void EnqueueTask(Action taskAction)
        {
            if (taskAction == null)
            {
                throw new ArgumentNullException(nameof(taskAction));
            }

            // Throws once Stop or AwaitCompletionAsync has closed the queue.
            _taskQueue.Add(taskAction, _cts.Token);
        }

        //暂停队列
        public void Stop()
        {
            _cts.Cancel();
            _taskQueue.CompleteAdding();
        }

        //等待所有任务执行完毕
        public async Task AwaitCompletionAsync()
        {
            _taskQueue.CompleteAdding();
            try
            {
                // Waits until the consumer loop has handed out every queued action; a
                // cancelled token ends the wait early.
                if (_consumer != null)
                {
                    await _consumer;
                }
            }
            catch (OperationCanceledException)
            {
                // 捕获取消操作的异常，以便进行清理
            }

            // Takes every slot, so actions already started have finished before disposal.
            for (int i = 0; i < _maxConcurrentTasks; i++)
            {
                await _semaphore.WaitAsync();
            }

            _semaphore.Dispose();
            _cts.Dispose();
        }


        private async Task ProcessTasks(CancellationToken cancellationToken)
        {
            foreach (var task in _taskQueue.GetConsumingEnumerable(cancellationToken))
            {
                await _semaphore.WaitAsync(cancellationToken);
                // Not awaited, so the loop moves straight on to the next action. The continuation
                // runs even if the action throws or is cancelled, so a slot is always returned.
                Task.Run(task, cancellationToken)
                    .ContinueWith(t => _semaphore.Release());
            }
        }
    }

}
