/*
 * Post adds a message under the queue lock and pulses the worker thread. The worker takes messages
 * one at a time and calls the handler outside the lock, so posting never waits for handling. After
 * STOP_EXECUTING_THREAD is accepted, Post returns false; messages queued before it are still
 * handled, then the thread ends.
 */
namespace RALRIRO.SrvKernel.SrvSystem.Messages
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using RALRIRO.SrvKernel.ErrorHandling;

    /// <summary>
    /// Очередь внутренних сообщений: принятые Post сообщения по порядку передаются обработчику
    /// EventHandleMessage в собственном потоке; STOP_EXECUTING_THREAD завершает поток.
    /// </summary>
    public class MsgDispatcher : IMsgDispatcher
    {
        private readonly Queue<MessageSpec> queue = new Queue<MessageSpec>();

        private readonly Thread thread;

        private bool stopped;

        public event HandleMessageDelegate EventHandleMessage;

        public MsgDispatcher(string name)
        {
            thread = new Thread(new ThreadStart(Run));
            thread.Name = name;
            thread.IsBackground = true;
            // The thread starts in the constructor, so a message it takes before
            // EventHandleMessage has a subscriber is dropped. As a background thread it does not
            // keep the process alive.
            thread.Start();
        }

        public bool Post(MessageSpec message)
        {
            lock (queue)
            {
                if (stopped)
                {
                    return false;
                }
                if (message.msgType == MessageType.STOP_EXECUTING_THREAD)
                {
                    stopped = true;
                }
                queue.Enqueue(message);
                Monitor.Pulse(queue);
                return true;
            }
        }

        private void Run()
        {
            while (true)
            {
                MessageSpec message;
                lock (queue)
                {
                    // The count is checked again after each wake-up, so the worker only dequeues
                    // when a message is really there.
                    while (queue.Count == 0)
                    {
                        Monitor.Wait(queue);
                    }
                    message = queue.Dequeue();
                }

                if (message.msgType == MessageType.STOP_EXECUTING_THREAD)
                {
                    return;
                }

                try
                {
                    HandleMessageDelegate handler = EventHandleMessage;
                    if (handler != null)
                    {
                        handler(message);
                    }
                }
                catch (Exception ex)
                {
                    // A throwing handler is reported, and the loop goes on with the next message.
                    ErrorHandler.Handle(ex);
                }
            }
        }
    }
}
