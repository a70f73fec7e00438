namespace Enterprise.Framework.DomainModel
{
    /// <summary>
    /// 实体标识接口
    /// </summary>
    public interface IEntity
    {
    }
}
