/*
 * Raises a domain event by calling each handler registered for its type, one after another in
 * registration order, on the caller's thread.
 */
namespace Enterprise.Framework.DomainModel.DomainEvents
{
    public static class DomainEventHelper
    {
        public static void RaiseEvent<T>(T domainEvent) where T : IDomainEvent, new()
        {
            IDomainEventHandler<T>[] handlers = DomainEventConatiner.GetEventHandlers<T>();
            foreach (IDomainEventHandler<T> handler in handlers)
            {
                // An exception from a handler ends the loop and reaches the caller, and the later
                // handlers are not run.
                handler.Handle(domainEvent);
            }
        }
    } 
}
