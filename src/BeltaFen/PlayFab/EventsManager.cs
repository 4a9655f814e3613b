using System;
using System.Collections.Generic;

namespace BeltaFen.PlayFab
{
    public enum AuthManagerEventsEnum
    {
        USER_IS_LOGGED,
        NEW_USER_IS_CREATED,
        ERROR
    }

    /// <summary>
    /// Handlers of AuthManager's events; each event can hold several handlers, run in the order
    /// they were added.
    /// </summary>
    public class EventsManager
    {
        private Dictionary<AuthManagerEventsEnum, List<Action>> Handlers = new Dictionary<AuthManagerEventsEnum, List<Action>>();

        public void Add(AuthManagerEventsEnum _event, Action _handler)
        {
            if (!Handlers.ContainsKey(_event))
            {
                Handlers[_event] = new List<Action>();
            }

            Handlers[_event].Add(_handler);
        }

        public void Trigger(AuthManagerEventsEnum _event)
        {
            if (!Handlers.ContainsKey(_event))
            {
                return;
            }

            // A copy, so a handler that adds another handler does not break the loop.
            foreach (Action handler in Handlers[_event].ToArray())
            {
                handler();
            }
        }
    }
}
