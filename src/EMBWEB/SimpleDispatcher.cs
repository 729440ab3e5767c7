/*
 * Runs posted actions one at a time, in posting order, on a single background thread. Start must
 * be called before posted work can run, and Shutdown queues a final action that ends the loop,
 * then blocks until every action posted before it has run.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Controllayer.EMBWEB
{
    public class SimpleDispatcher
    {
        private BlockingCollection<Action> dispatchQueue;
        private bool isShutdown;
        private Thread dispatchThread;
        CancellationTokenSource cts;
        public SimpleDispatcher()
        {
            dispatchQueue = new BlockingCollection<Action>();
            cts = new CancellationTokenSource();///中止處理序的物件
        }


        public void Start()
        {
            var dispatcherStarted = new ManualResetEventSlim();
            dispatchThread = new Thread(() => {

                dispatcherStarted.Set();//代表開啟執行緒
                while (!isShutdown)
                {   
                    var action = dispatchQueue.Take();//會阻塞執行緒處理
                    action();
                }
            });

            dispatchThread.Start();
            // Start returns only once the worker thread is actually running.
            dispatcherStarted.Wait();
        }

        public void Shutdown()
        {
            var dispatcherStopped = new ManualResetEventSlim();

            // This action sits behind any pending ones, so the flag is set only after they finish,
            // and the caller's wait ends just before the loop exits.
            dispatchQueue.Add(() => {

                isShutdown = true;//宣告中斷
                dispatcherStopped.Set();
            });
            cts.Cancel();

            dispatcherStopped.Wait();
        }
        public void PostTask(Action action)
        {
            dispatchQueue.Add(action);
        }


    }
}
