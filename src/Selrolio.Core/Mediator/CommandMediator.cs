/*
 * Routes the order's progress messages through one shared instance: Register appends a callback to
 * the list kept for its message, and NotifyColleagues calls each callback on that list with the
 * given argument. Both lock the same dictionary, and notification copies the list first, so a
 * callback that registers another leaves the round in progress unchanged. Nothing removes a
 * callback, and callbacks run one after another on the notifier's thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selrolio.Core.Mediator
{
    /// <summary>
    /// Passes the order's progress messages between view models and views that do not know each
    /// other. Every callback registered for a message is called, in order of registration.
    /// </summary>
    public sealed class CommandMediator
    {
        public enum ViewModelMessages
        {
            CommandValidated,
            CommandNotEnded,
            CommandCanceled,
            CommandOnProgress,
            CommandEnded
        }

        public static CommandMediator Instance { get; } = new CommandMediator();

        private readonly Dictionary<ViewModelMessages, List<Action<object>>> _callbacks = new Dictionary<ViewModelMessages, List<Action<object>>>();

        private CommandMediator()
        {
        }

        public void Register(Action<object> callback, ViewModelMessages message)
        {
            lock (_callbacks)
            {
                if (!_callbacks.TryGetValue(message, out var list))
                {
                    _callbacks[message] = list = new List<Action<object>>();
                }
                // There is no duplicate check, so a callback registered twice runs twice per
                // notification.
                list.Add(callback);
            }
        }

        public void NotifyColleagues(ViewModelMessages message, object args)
        {
            List<Action<object>> targets;
            lock (_callbacks)
            {
                if (!_callbacks.TryGetValue(message, out var list))
                {
                    return;
                }
                targets = list.ToList();
            }
            foreach (var callback in targets)
            {
                callback(args);
            }
        }
    }
}
