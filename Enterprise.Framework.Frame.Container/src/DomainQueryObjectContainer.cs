/*
 * Gives domain query objects one shared container restricted to IDomainQueryObject.
 */
using Enterprise.Framework.Core.Container;
using Enterprise.Framework.Frame.Architecture;

namespace Enterprise.Framework.Frame.Container
{
    public class DomainQueryObjectContainer : ApplicationObjectContainer<IDomainQueryObject, DomainQueryObjectContainer>
    {
    }
}
