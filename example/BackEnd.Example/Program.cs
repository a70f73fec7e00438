// The README's example: serves the tiny MVC 3 site in Site/ in-process through Mono's ASP.NET
// runtime and prints the response to each path given on the command line.
//   mono BackEnd.Example.exe /Home/Index "/Home/List?page=1&rp=2&[Like]Name=a"
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using NBlock.Core;
using NBlock.Core.ORM;
using NBlock.MVCControl;
using Ninject;

namespace BackEnd.Example
{
    /// <summary>
    /// Created by ApplicationHost inside the site's own application domain; deriving from
    /// MarshalByRefObject lets Main call Get through a proxy across that domain boundary.
    /// </summary>
    public class Host : MarshalByRefObject
    {
        public string Get(string path)
        {
            var writer = new StringWriter();
            int query = path.IndexOf('?');
            // SimpleWorkerRequest takes the page without its leading slash and the query string
            // apart from it: "/Home/List?page=1" gives "Home/List" and "page=1", while
            // "/Home/Index" gives "Home/Index" and an empty query.
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(query < 0 ? path.TrimStart('/') : path.Substring(1, query - 1), query < 0 ? "" : path.Substring(query + 1), writer));
            return writer.ToString();
        }
    }

    public static class Program
    {
        public static void Main(string[] paths)
        {
            // Each run copies the site into a new uniquely named directory under the temp folder,
            // so runs never share files.
            string site = Path.Combine(Path.GetTempPath(), "backend-example-" + Guid.NewGuid().ToString("N"));
            string output = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var file in Directory.GetFiles(Path.Combine(output, "Site"), "*", SearchOption.AllDirectories))
            {
                // The path below Site is kept, e.g. Site/Views/Home/Index.cshtml lands at
                // Views/Home/Index.cshtml in the copy; the + 1 drops the separator.
                string target = Path.Combine(site, file.Substring(Path.Combine(output, "Site").Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            // This program goes in as a .dll too, where MVC looks for the site's controllers.
            foreach (var file in Directory.GetFiles(output).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
                File.Copy(file, Path.Combine(site, "bin", Path.GetFileNameWithoutExtension(file) + ".dll"));

            // ApplicationHost loads Host from the site's bin folder, which is why the assemblies
            // had to be copied there first.
            var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site);
            foreach (var path in paths)
                Console.WriteLine("GET " + path + Environment.NewLine + host.Get(path));
        }
    }

    public class ExampleApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
            var kernel = new StandardKernel(new NBlock.Components.Excel.RegisterService(), new NBlock.EFSearchAdapter.RegisterService());
            kernel.Bind<IEnumService>().To<EnumService>().InSingletonScope();
            // DependencyResolver.Current, which List uses to get ISearchConditionTranslator, now
            // answers from this kernel; TryGet gives null for an unbound type instead of throwing.
            DependencyResolver.SetResolver(t => kernel.TryGet(t), t => kernel.GetAll(t));
        }
    }

    public enum Level { Junior, Senior }

    public class Staff
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Level Level { get; set; }
        public DateTime Joined { get; set; }
    }

    public class HomeController : Controller
    {
        /// <summary>
        /// Fixed in-memory data shared by all requests; Index shows the first entry.
        /// </summary>
        private static readonly Staff[] People =
        {
            new Staff { Id = 1, Name = "Alice", Level = Level.Senior, Joined = new DateTime(2015, 3, 1) },
            new Staff { Id = 2, Name = "Bob", Level = Level.Junior, Joined = new DateTime(2020, 7, 15) },
            new Staff { Id = 3, Name = "Carol", Level = Level.Junior, Joined = new DateTime(2022, 1, 10) }
        };

        public ActionResult Index()
        {
            return View(People[0]);
        }

        public ActionResult List(nbPageInfo pageInfo, nbSearchCondition where)
        {
            // Filters the in-memory array through whichever ISearchConditionTranslator the kernel
            // binds; ToList materializes the matches so the count and the page come from one
            // evaluation.
            var found = DependencyResolver.Current.GetService<ISearchConditionTranslator>().Where(People.AsQueryable(), where).ToList();
            // PageIndex counts from 0: with a page size of 2 and index 1, when all three people
            // match, Skip(2).Take(2) yields only Carol while Total stays 3.
            var page = new Pageable<Staff> { Page = found.Skip(pageInfo.PageIndex * pageInfo.PageSize).Take(pageInfo.PageSize).AsQueryable(), Total = found.Count };
            return Json(pageInfo.ToGridData(page), JsonRequestBehavior.AllowGet);
        }
    }
}
