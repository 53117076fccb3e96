/*
 * Raises OverflowEvent when more than maxCount Increment calls fall within the sliding window,
 * then starts counting afresh; the timestamp queue is guarded by a lock.
 */
namespace RALRIRO.SrvKernel.ErrorHandling
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Считает ошибки: больше maxCount ошибок за windowMs миллисекунд вызывает OverflowEvent,
    /// после чего счёт начинается заново.
    /// </summary>
    public class ExceptionCounter
    {
        private readonly short maxCount;

        private readonly TimeSpan window;

        private readonly Queue<DateTime> times = new Queue<DateTime>();

        public event CommonEventDelegate OverflowEvent;

        public ExceptionCounter(short maxCount, int windowMs)
        {
            this.maxCount = maxCount;
            this.window = TimeSpan.FromMilliseconds(windowMs);
        }

        public void Increment()
        {
            lock (times)
            {
                DateTime now = DateTime.UtcNow;
                times.Enqueue(now);
                // Drops timestamps older than the window, measured from now. With maxCount 3 and
                // 1000 ms, a fourth call within one second makes Count 4, which clears the queue
                // and raises the event.
                while (now - times.Peek() > window)
                {
                    times.Dequeue();
                }
                if (times.Count <= maxCount)
                {
                    return;
                }
                times.Clear();
            }

            // The event is raised outside the lock from a local copy, so the handler runs without
            // holding the lock and an unsubscribe after the null check cannot null the delegate.
            CommonEventDelegate handler = OverflowEvent;
            if (handler != null)
            {
                handler(this, new EventArgsEx());
            }
        }
    }
}
