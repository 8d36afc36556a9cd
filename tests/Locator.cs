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
        private static readonly Lazy<ViewModelLocator> instance = new Lazy<ViewModelLocator>(() => new ViewModelLocator());

        public static ViewModelLocator Instance => instance.Value;

        /// <summary>
        /// The locator's registered instance of a service.
        /// </summary>
        public static T Get<T>() => instance.Value == null ? default(T) : CommonServiceLocator.ServiceLocator.Current.GetInstance<T>();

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
