/*
 * Sets up the test site's application: routes, the Ninject kernel and its bindings, the database,
 * the profiler package and a trace listener whose output a request can read back. The assembly
 * attribute runs MiniProfilerPackage.PreStart before the application starts, and Application_Start
 * calls PostStart after the database exists. HomeController holds small actions that return bound
 * models, grid data, Ajax messages and failures as text or JSON for the tests to inspect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using NBlock.Core;
using NBlock.Core.ORM;
using NBlock.MVCControl;
using NBlock.MVCControl.Filters;
using Ninject;

[assembly: PreApplicationStartMethod(typeof(NBlock.Log.MiniProfilerPackage), "PreStart")]

namespace NBlock.Web.Tests
{
    /// <summary>The test site's application: the default route and a resolver over the Ninject kernel.</summary>
    public class TestApplication : HttpApplication
    {
        public static IKernel Kernel;
        public static readonly System.IO.StringWriter TraceLog = new System.IO.StringWriter();

        protected void Application_Start()
        {
            // Path segments map to controller, action and id; a bare path "/" reaches Home.Index.
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
            Kernel = new StandardKernel(new NBlock.Components.Excel.RegisterService(), new NBlock.EFSearchAdapter.RegisterService());
            Kernel.Bind<IEnumService>().To<EnumService>().InSingletonScope();
            // Both contexts are bound to the same service, so GetAll yields one of each, with one
            // instance per request.
            Kernel.Bind<NBlock.Core.ORM.EF.DbContextBase>().To<ShopContext>().InRequestScope();
            Kernel.Bind<NBlock.Core.ORM.EF.DbContextBase>().To<AuditContext>().InRequestScope();
            // This runs before any request arrives, so the tables exist before a context first
            // queries them.
            SiteContext.CreateDatabase();
            NBlock.Log.MiniProfilerPackage.PostStart();
            DependencyResolver.SetResolver(new NinjectResolver(Kernel));
            // AutoFlush makes each trace write reach TraceLog at once, so /Home/Trace sees it
            // without a flush.
            System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(TraceLog));
            System.Diagnostics.Trace.AutoFlush = true;
        }
    }

    public class NinjectResolver : IDependencyResolver
    {
        private readonly IKernel _Kernel;
        public NinjectResolver(IKernel kernel) { _Kernel = kernel; }
        /// <summary>
        /// TryGet returns null for a type it cannot resolve, which lets MVC fall back to its own
        /// defaults.
        /// </summary>
        public object GetService(Type serviceType) { return _Kernel.TryGet(serviceType); }
        public IEnumerable<object> GetServices(Type serviceType) { return _Kernel.GetAll(serviceType); }
    }

    public class HomeController : Controller
    {
        public ActionResult Index() { return Content("home"); }

        public ActionResult Show(string id) { return View(id, Person.Sample(1)); }

        public ActionResult Trace() { return Content(TestApplication.TraceLog.ToString()); }

        public ActionResult Bind(nbPageInfo pageInfo, nbSearchCondition where)
        {
            return Json(new { pageInfo.PageIndex, pageInfo.PageSize, pageInfo.SortName, pageInfo.SortOrder, pageInfo.Keywords, pageInfo.SearchData,
                pageInfo.ColKey, pageInfo.ColsInfo, pageInfo.SummaryItems, where.Items }, JsonRequestBehavior.AllowGet);
        }

        public ActionResult People(nbPageInfo pageInfo)
        {
            // Paging is done here over five sample people with a zero-based PageIndex, so index 1
            // with size 2 gives Tom3 and Tom4.
            var people = Enumerable.Range(1, 5).Select(Person.Sample).ToList();
            // The Salary summary is fixed at five times the sample salary of 1200.50.
            var page = new Pageable<Person> { Page = people.Skip(pageInfo.PageIndex * pageInfo.PageSize).Take(pageInfo.PageSize).AsQueryable(), Total = people.Count,
                Summary = new Dictionary<string, object> { { "Salary", 6002.5m } } };
            return Json(pageInfo.ToGridData(page), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Message() { return Json(AjaxMessage.Successful.SetData(5), JsonRequestBehavior.AllowGet); }

        public ActionResult Upload() { return new FileUploadJsonResult { Data = new AjaxMessage { Msg = "ok" }, JsonRequestBehavior = JsonRequestBehavior.AllowGet }; }

        [AjaxException]
        public ActionResult Fail(string message) { throw new InvalidOperationException(message); }
    }
}
