/*
 * Adds timeouts to tasks by racing each task against a delay with Task.WhenAny. On timeout, the
 * non-generic overload throws TimeoutException, while the generic one returns default(T). The
 * original task is never cancelled and keeps running after a timeout.
 */
namespace RENNEREL
{
    public static class TaskExtensions
    {
        public static async Task TimeoutAfter(this Task task, TimeSpan timeout)
        {
            using var cts = new CancellationTokenSource();

            var timeoutTask = Task.Delay(timeout, cts.Token);
            // WhenAny only reports which task finished first and does not throw, even if the
            // winner faulted.
            var completedTask = await Task.WhenAny(task, timeoutTask);

            if (completedTask == task)
            {
                // This stops the pending delay so its timer is released early.
                cts.Cancel(); // 取消延时任务
                await task;   // 重新抛出原始异常
            }
            else
            {
                throw new TimeoutException("操作超时");
            }
        }

        // 泛型Task的超时扩展
        public static async Task<T> TimeoutAfter<T>(this Task<T> task, TimeSpan timeout)
        {
            using var cts = new CancellationTokenSource();

            var timeoutTask = Task.Delay(timeout, cts.Token);
            var completedTask = await Task.WhenAny(task, timeoutTask);

            if (completedTask == task)
            {
                cts.Cancel();
                try
                {
                    return await task;
                }
                catch (OperationCanceledException)
                {
                    throw; // 保持取消状态
                }
            }

            // This is reached on timeout and gives null for reference types or 0 for an int
            // result.
            return default(T);
        }
    }
}
