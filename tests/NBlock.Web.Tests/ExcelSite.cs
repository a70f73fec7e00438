/*
 * Provides the test site's Excel and search endpoints. Import flattens an IExcelImporter result
 * into JSON, mapping rows onto the Fruit entity. TemplateUrl returns the template address for a
 * key. Search filters either an in-memory Person array or the ShopContext products with an
 * ISearchConditionTranslator. Services are fetched from the MVC DependencyResolver on each call,
 * and the expected library exceptions are returned as plain text so tests can compare their
 * messages.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using NBlock.Components.Excel;
using NBlock.Core;
using NBlock.Core.ORM;
using NBlock.MVCControl;

namespace NBlock.Web.Tests
{
    public class Fruit
    {
        public string Name { get; set; }
        public int Qty { get; set; }
        public DateTime? Day { get; set; }
        public decimal? Price { get; set; }
        public long? Code { get; set; }
    }

    public class ExcelController : Controller
    {
        /// <summary>
        /// The importer is resolved again on every access rather than stored.
        /// </summary>
        private static IExcelImporter Importer { get { return DependencyResolver.Current.GetService<IExcelImporter>(); } }

        public ActionResult Import(HttpPostedFileBase file, string key)
        {
            try
            {
                var data = Importer.Import(file, key);
                // Once lists the single-cell fields as Name=Value. Default maps the unnamed
                // block's rows onto Fruit and formats Day. Genders reads the raw Gender cell,
                // which has no Fruit property. Items maps the "items" block. Tables dumps every
                // block under its key.
                return Json(new
                {
                    Once = data.OnceData.Values.Select(c => c.FieldName + "=" + c.FieldValue),
                    Default = data.RepeatData.Rows.Select(r => r.ToEntity<Fruit>()).Select(f => new { f.Name, f.Qty, Day = f.Day.Value.ToString("yyyy-MM-dd"), f.Price }),
                    Genders = data.RepeatData.Rows.Select(r => r.GetValue("Gender")),
                    Items = data.RepeatDatas["items"].Rows.Select(r => r.ToEntity<Fruit>()).Select(f => new { f.Code, f.Price }),
                    Tables = data.RepeatDatas.ToDictionary(t => t.Key, t => t.Value.Rows.Select(r => string.Join(";", r.Cells.Select(c => c.FieldName + "=" + c.FieldValue))))
                });
            }
            catch (ExcelException e)
            {
                return Content("ExcelException: " + e.Message);
            }
        }

        public ActionResult TemplateUrl(string key)
        {
            try
            {
                return Content(Importer.GetExcelTemplateUrl(key));
            }
            catch (ArgumentNullException e)
            {
                // ParamName is returned so the test can check which argument was missing.
                return Content("ArgumentNullException: " + e.ParamName);
            }
        }

        public ActionResult Search(nbSearchCondition where, bool ef = false)
        {
            var translator = DependencyResolver.Current.GetService<ISearchConditionTranslator>();
            try
            {
                // With ef=true the same conditions are applied to the ShopContext Products query
                // instead of to objects. Ordering by Id fixes the order of the joined names.
                if (ef)
                    using (var shop = new ShopContext())
                        return Content(string.Join(",", translator.Where(shop.Products, where).OrderBy(p => p.Id).Select(p => p.Name)));
                // Three fixed people give known answers for the list case: salaries 100, 300 and
                // 500, and birth years 1990, 1995 and 2000.
                var people = new[]
                {
                    new Person { Name = "Tom", Gender = Gender.Male, Salary = 100, Birthday = new DateTime(1990, 1, 1) },
                    new Person { Name = "Tina", Gender = Gender.Female, Salary = 300, Birthday = new DateTime(1995, 1, 1) },
                    new Person { Name = "Bob", Gender = Gender.Male, Salary = 500, Birthday = new DateTime(2000, 1, 1) }
                };
                return Content(string.Join(",", translator.Where(people.AsQueryable(), where).Select(p => p.Name)));
            }
            catch (ORMException e)
            {
                // A field the entity lacks makes the translator throw ORMException, whose message
                // is returned as text.
                return Content("ORMException: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Inherits every action unchanged; only the controller name differs, and the template url test
    /// expects a different folder under this name.
    /// </summary>
    public class ExcelDefaultController : ExcelController
    {
    }
}
