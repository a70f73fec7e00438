namespace Enterprise.Framework.Frame.Architecture
{
    /// <summary>
    /// 应用层外观对象
    /// </summary>
    public interface IApplicationFacadeObject
    {
    }

    /// <summary>
    /// 应用层查询对象
    /// </summary>
    public interface IApplicationQueryObject
    {
    }

    /// <summary>
    /// 领域查询对象
    /// </summary>
    public interface IDomainQueryObject
    {
    }

    /// <summary>
    /// 领域服务对象
    /// </summary>
    public interface IDomainServiceObject
    {
    }
}
