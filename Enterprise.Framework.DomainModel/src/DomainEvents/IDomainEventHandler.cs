namespace Enterprise.Framework.DomainModel.DomainEvents
{
    /// <summary>
    /// 领域事件
    /// </summary>
    public interface IDomainEventHandler<T> where T : IDomainEvent, new()
    {
        /// <summary>
        /// 处理事件
        /// </summary>
        void Handle(T domainEvent);
    }
}
