// Stand-in for SmartThreadPool (Amib.Threading, not served by the package registry), with only the
// members that MediaCUB calls: a group runs its work items in order on worker threads, at most
// `concurrency` at once and never more than the pool's MaxWorkerThreads, and raises OnIdle each
// time it empties; the pool is idle when nothing is queued or running.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Amib.Threading
{
    public delegate object WorkItemCallback(object state);

    public delegate void WorkItemsGroupIdleHandler(IWorkItemsGroup workItemsGroup);

    /// <summary>
    /// This interface is empty in the stub, whereas SmartThreadPool's IWorkItemResult exposes
    /// members such as IsCompleted, Result and GetResult.
    /// </summary>
    public interface IWorkItemResult
    {
    }

    public interface IWorkItemsGroup
    {
        event WorkItemsGroupIdleHandler OnIdle;
        IWorkItemResult QueueWorkItem(WorkItemCallback callback);
        IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state);
    }

    public class STPStartInfo
    {
        public int MaxWorkerThreads = 25;
    }

    public class SmartThreadPool
    {
        readonly SemaphoreSlim _workers;
        int _pending;

        public SmartThreadPool(STPStartInfo stpStartInfo)
        {
            _workers = new SemaphoreSlim(stpStartInfo.MaxWorkerThreads);
        }

        public bool IsIdle { get { return Thread.VolatileRead(ref _pending) == 0; } }

        public IWorkItemsGroup CreateWorkItemsGroup(int concurrency)
        {
            return new WorkItemsGroup(this, concurrency);
        }

        class WorkItem : IWorkItemResult
        {
            public WorkItemCallback Callback;
            public object State;
        }

        class WorkItemsGroup : IWorkItemsGroup
        {
            readonly SmartThreadPool _pool;
            readonly int _concurrency;
            readonly Queue<WorkItem> _queue = new Queue<WorkItem>();
            int _running;

            public WorkItemsGroup(SmartThreadPool pool, int concurrency)
            {
                _pool = pool;
                _concurrency = concurrency;
            }

            public event WorkItemsGroupIdleHandler OnIdle;

            public IWorkItemResult QueueWorkItem(WorkItemCallback callback)
            {
                return QueueWorkItem(callback, null);
            }

            public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state)
            {
                WorkItem item = new WorkItem { Callback = callback, State = state };
                Interlocked.Increment(ref _pool._pending);
                lock (_queue)
                {
                    _queue.Enqueue(item);
                    if (_running == _concurrency)
                        return item;
                    _running++;
                }
                // Each new slot starts a fresh background thread here, whereas SmartThreadPool
                // hands work items to its own reused worker threads.
                new Thread(Work) { IsBackground = true }.Start();
                return item;
            }

            void Work()
            {
                while (true)
                {
                    WorkItem item;
                    lock (_queue)
                    {
                        if (_queue.Count == 0)
                        {
                            _running--;
                            if (_running > 0)
                                return;
                            break;
                        }
                        item = _queue.Dequeue();
                    }
                    _pool._workers.Wait();
                    try
                    {
                        // The callback's return value is discarded in the stub, unlike
                        // SmartThreadPool, which keeps it for IWorkItemResult.Result.
                        item.Callback(item.State);
                    }
                    catch (Exception)
                    {
                        // As in SmartThreadPool, a work item's exception stays with that work item.
                    }
                    finally
                    {
                        _pool._workers.Release();
                        Interlocked.Decrement(ref _pool._pending);
                    }
                }
                WorkItemsGroupIdleHandler idle = OnIdle;
                if (idle != null)
                    idle(this);
            }
        }
    }
}
