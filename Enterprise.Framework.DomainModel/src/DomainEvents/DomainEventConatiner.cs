/*
 * Keeps one registry of event handlers for the whole process, grouped by the full name of the
 * event type they handle. RegisterEventHandler adds handlers to it. GetEventHandlers reads them
 * back when DomainEventHelper raises an event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Enterprise.Framework.DomainModel.DomainEvents
{
    public static class DomainEventConatiner
    {
        /// <summary>
        /// Maps an event type's full name to its handlers in registration order. Every caller
        /// shares it for the life of the process.
        /// </summary>
        static IDictionary<string, IList<object>> Container;

        static DomainEventConatiner()
        {
            Container = new Dictionary<string, IList<object>>();
        }

        public static void RegisterEventHandler<T>(IDomainEventHandler<T> handler) where T : IDomainEvent, new()
        {
            string eventName = typeof(T).FullName;
            IList<object> eventHandlers;

            // Registering the same handler twice keeps both entries, so that handler runs twice
            // for each event.
            if (Container.Keys.Contains(eventName))
            {
                eventHandlers = Container[eventName];
                eventHandlers.Add(handler);
            }
            else
            {
                eventHandlers = new List<object>();
                eventHandlers.Add(handler);
                Container.Add(eventName, eventHandlers);
            }
        }

        internal static IDomainEventHandler<T>[] GetEventHandlers<T>() where T : IDomainEvent, new()
        {
            string eventName = typeof(T).FullName;
            if (Container.Keys.Contains(eventName))
            {
                IList<object> eventHandlers = Container[eventName];
                // Entries under this key were registered for T. ToArray returns a snapshot, so
                // later registrations do not change an array already handed out.
                return eventHandlers.Select(o => o as IDomainEventHandler<T>).ToArray();
            }
            else
            {
                // An event type with no handlers yields an empty array, so raising it does
                // nothing.
                return new IDomainEventHandler<T>[] { };
            }
        }
    }
}
