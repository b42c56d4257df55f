using System;
using System.Collections.Generic;
using System.Linq;

namespace Selrolio.Data.Navigation.Models
{
    /// <summary>
    /// Navigation history as a stack, where the last page pushed is the first one returned.
    /// </summary>
    public class JournalService
    {
        public Stack<Route> History { get; }

        internal JournalService()
        {
            History = new Stack<Route>();
        }

        /// <summary>
        /// Determines if there is previous page(s) in the History Stack.
        /// </summary>
        /// <returns>Returns true if there is a previous page or more, and false if this is a current page</returns>
        public bool CanGoBack()
        {
            return History.Any();
        }

        /// <summary>
        /// Adds a page to the history stack.
        /// </summary>
        /// <param name="page"></param>
        public void AddPage(Route page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page), "Page must be non null");

            History.Push(page);
        }

        /// <summary>
        /// Gets the previous page to navigate back to.
        /// </summary>
        /// <returns></returns>
        public Route GetPreviousPage()
        {
            // Pop removes the returned page, so calling this twice goes back two pages.
            if (!CanGoBack()) throw new InvalidOperationException("Cannot get a previous page, history is empty");

            return History.Pop();
        }

        /// <summary>
        /// Same precondition as GetPreviousPage, but the page stays on the stack.
        /// </summary>
        public Route PeekPreviousPage()
        {
            if (!CanGoBack()) throw new InvalidOperationException("Cannot get a previous page, history is empty");

            return History.Peek();
        }

        /// <summary>
        /// Clears the journal.
        /// </summary>
        public void Clear()
        {
            History.Clear();
        }
    }
}
