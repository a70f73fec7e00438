/*
 * Ninject module that binds IExcelImporter to NPOIImporter and IExcelStorage to
 * DefaultExcelStorage through the MVC DependencyResolver, both with transient scope.
 */
using System.Web.Mvc;
using Ninject.Modules;
using NBlock.Core.Ioc;

namespace NBlock.Components.Excel
{
    public class RegisterService : NinjectModule
    {
        public override void Load()
        {
            DependencyResolver.Current.RegisterService<IExcelImporter, NPOIImporter>(Kernel, IocScope.Transient);
            DependencyResolver.Current.RegisterService<IExcelStorage, DefaultExcelStorage>(Kernel, IocScope.Transient);
        }
    }
}
