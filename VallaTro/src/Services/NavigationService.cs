using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Views;

namespace VallaTro.Services
{
    /// <summary>
    /// Keeps the history of page keys; the main window shows the page of CurrentPageKey whenever
    /// Navigated is raised.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private readonly Stack<string> _history = new Stack<string>();

        public event EventHandler Navigated;

        public string CurrentPageKey => _history.Count > 0 ? _history.Peek() : null;

        /// <summary>
        /// Stays on the first page when there is nothing to go back to.
        /// </summary>
        public void GoBack()
        {
            if (_history.Count < 2)
                return;
            _history.Pop();
            Navigated?.Invoke(this, EventArgs.Empty);
        }

        public void NavigateTo(string pageKey)
        {
            NavigateTo(pageKey, null);
        }

        /// <summary>
        /// The pages take no parameter.
        /// </summary>
        public void NavigateTo(string pageKey, object parameter)
        {
            _history.Push(pageKey);
            Navigated?.Invoke(this, EventArgs.Empty);
        }
    }
}
