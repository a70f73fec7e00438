/*
 * Ninject module whose Load binds ISearchConditionTranslator to EFSearchConditionTranslator
 * through the current MVC dependency resolver, using this module's kernel.
 */
using System.Web.Mvc;
using NBlock.Core;
using NBlock.Core.Ioc;
using Ninject.Modules;

namespace NBlock.EFSearchAdapter
{
    public class RegisterService : NinjectModule
    {
        public override void Load()
        {
            DependencyResolver.Current.RegisterService<ISearchConditionTranslator, EFSearchConditionTranslator>(Kernel);
        }
    }
}
