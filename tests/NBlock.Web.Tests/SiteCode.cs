using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using NBlock.Core;
using Ninject;

namespace NBlock.Web.Tests
{
    /// <summary>The test site's application: the default route and a resolver over the Ninject kernel.</summary>
    public class TestApplication : HttpApplication
    {
        public static IKernel Kernel;

        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
            Kernel = new StandardKernel();
            Kernel.Bind<IEnumService>().To<EnumService>().InSingletonScope();
            DependencyResolver.SetResolver(new NinjectResolver(Kernel));
        }
    }

    public class NinjectResolver : IDependencyResolver
    {
        private readonly IKernel _Kernel;
        public NinjectResolver(IKernel kernel) { _Kernel = kernel; }
        public object GetService(Type serviceType) { return _Kernel.TryGet(serviceType); }
        public IEnumerable<object> GetServices(Type serviceType) { return _Kernel.GetAll(serviceType); }
    }

    public class HomeController : Controller
    {
        public ActionResult Index() { return Content("home"); }

        public ActionResult Show(string id) { return View(id, Person.Sample(1)); }
    }
}
