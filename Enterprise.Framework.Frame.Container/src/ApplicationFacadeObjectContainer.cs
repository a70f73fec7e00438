/*
 * Gives application facade objects their own single shared container, limited to types matching
 * IApplicationFacadeObject.
 */
using Enterprise.Framework.Core.Container;
using Enterprise.Framework.Frame.Architecture;

namespace Enterprise.Framework.Frame.Container
{
    public class ApplicationFacadeObjectContainer : ApplicationObjectContainer<IApplicationFacadeObject, ApplicationFacadeObjectContainer>
    {

    } 
}
