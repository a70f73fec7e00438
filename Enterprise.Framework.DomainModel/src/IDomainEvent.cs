namespace Enterprise.Framework.DomainModel
{
    /// <summary>
    /// 领域事件标识接口
    /// </summary>
    public interface IDomainEvent
    {
    }
}
