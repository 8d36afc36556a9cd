using System;
using System.Threading;
using VallaTro.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VallaTro.Tests
{
    /// <summary>
    /// The program's one ViewModelLocator, made once for all tests as App.xaml makes it.
    /// </summary>
    public static class Locator
    {
        /// <summary>
        /// The tests keep pool threads blocked in waits, and Mono adds a pool thread only every
        /// half second, while NtripClient gives a connect half a second and Mono completes it on a
        /// pool thread: so the pool is grown to eight threads before the first test.
        /// </summary>
        private static readonly Lazy<ViewModelLocator> instance = new Lazy<ViewModelLocator>(() =>
        {
            ThreadPool.SetMinThreads(32, 32);
            var running = new CountdownEvent(8);
            for (int i = 0; i < 8; i++)
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    running.Signal();
                    running.Wait();
                });
            running.Wait();
            return new ViewModelLocator();
        });

        public static ViewModelLocator Instance => instance.Value;

        /// <summary>
        /// The locator's registered instance of a service.
        /// </summary>
        public static T Get<T>()
        {
            _ = instance.Value;
            return CommonServiceLocator.ServiceLocator.Current.GetInstance<T>();
        }

        /// <summary>
        /// Waits up to ten seconds for the condition.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }
    }
}
