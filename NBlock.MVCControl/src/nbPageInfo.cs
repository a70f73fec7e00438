/*
 * Fills nbPageInfo from the request for controller actions; the ModelBinder attribute routes
 * binding of this type to nbPagerBinder. The binder reuses any model already present or creates a
 * new one. It reads Request.Params and accepts two parameter names for page, size, sort field and
 * sort direction, with the first taking precedence. It fills in defaults for page size, sort field
 * and direction, and parses the column list and summary pairs from comma-separated text.
 */
using System;
using System.Web;
using System.Web.Mvc;


namespace NBlock.MVCControl
{
    /// <summary>
    /// 系状分页返回集
    /// </summary>
    [ModelBinder(typeof(nbPagerBinder))]
    public class nbPageInfo : NBlock.Core.ORM.PageInfo
    {
        /// <summary>
        /// keyWord关键字查询
        /// </summary>
        public string Keywords { get; set; }

        /// <summary>
        /// 查询条件
        /// </summary>
        public string SearchData { get; set; }

        /// <summary>
        /// 表格键
        /// </summary>
        public string ColKey { get; set; }

        /// <summary>
        /// 存放列的标签
        /// </summary>
        public string[] ColsInfo { get; set; }

        /// <summary>
        /// A parameterless constructor is needed because the binder creates the instance with new
        /// when no model exists.
        /// </summary>
        public nbPageInfo()
        {
        }
    }

    /// <summary>
    /// 系状分页绑定，用于Controller层方法
    /// </summary>
    public class nbPagerBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            // Reusing bindingContext.Model keeps any values already set on an existing instance.
            nbPageInfo pageInfo = (nbPageInfo)bindingContext.Model ?? new nbPageInfo();
            var requestParams = controllerContext.HttpContext.Request.Params;

            #region ***获取页码，JqGrid pagepageNum pageSize orderField orderDirection***
            // num is shared by both parse chains; each branch reads it only when its own TryParse
            // succeeded.
            int num;
            //SingleGrid类型
            if (int.TryParse(requestParams["pagepageNum"], out num))//当前页码，pageNum从1开始
            {
                // The client counts pages from 1 and PageIndex from 0, so pagepageNum=3 gives
                // PageIndex 2; if neither name parses, PageIndex is left unchanged.
                pageInfo.PageIndex = num - 1;
            }
            else if (int.TryParse(requestParams["page"], out num))//JqGrid类型
            {
                pageInfo.PageIndex = num - 1;
            }

            if (int.TryParse(requestParams["numPerPage"], out num))//每页股数
            {
                pageInfo.PageSize = num;
            }
            else if (int.TryParse(requestParams["rp"], out num))//JqGrid类型
            {
                pageInfo.PageSize = num;
            }
            else
            {
                // A size of 20 is used when neither numPerPage nor rp parses as an int.
                pageInfo.PageSize = 20;
            }

            int index;
            var field = requestParams["orderField"] ?? requestParams["sortname"];//排序字段
            if (!string.IsNullOrEmpty(field))
            {
                // Keeps only the text before '$', so "Name$x" gives "Name"; index > 0 means a '$'
                // at position 0 leaves the whole field as it is.
                index = field.IndexOf('$');
                if (index > 0)
                {
                    pageInfo.SortName = field.Substring(0, index);
                }
                else
                {
                    pageInfo.SortName = field;
                }
            }
            else
            {
                // Sorting falls back to "Id" when no field is sent.
                pageInfo.SortName = "Id";
            }

            // The direction text is stored verbatim, with "asc" used when it is missing or empty.
            var orderSeq = requestParams["orderDirection"] ?? requestParams["sortorder"];//排序方向asc,desc
            if (!string.IsNullOrEmpty(orderSeq))
                pageInfo.SortOrder = orderSeq;
            else
                pageInfo.SortOrder = "asc";
            #endregion

            #region ***查询条件***
            //Keywords
            string keywords = requestParams["keywords"];
            // Empty values are skipped, so an existing Keywords value is not cleared.
            if (!string.IsNullOrEmpty(keywords))
            {
                pageInfo.Keywords = keywords;
            }

            //SearchData
            string searchData = requestParams["searchData"];
            if (!string.IsNullOrEmpty(searchData))
            {
                pageInfo.SearchData = searchData;
            }
            #endregion

            #region ***统计列***
            string colkey = requestParams["colkey"];
            if (!string.IsNullOrEmpty(colkey))
            {
                pageInfo.ColKey = colkey;
            }
            string colsinfo = requestParams["colsinfo"];
            if (!string.IsNullOrEmpty(colsinfo))
            {
                // Split on commas without trimming, so "a, b" gives "a" and " b".
                pageInfo.ColsInfo = colsinfo.Split(',');
            }
            else
            {
                // An empty array rather than null, so ColsInfo is always safe to pass on to the
                // grid data conversion.
                pageInfo.ColsInfo = new string[] { };
            }

            //汇总统计
            string summaryStr = requestParams["summary"];
            if (!string.IsNullOrEmpty(summaryStr))
            {
                // Expects comma-separated "Member$Method" pairs; "Price$A,Qty$B" adds two items:
                // Price with A and Qty with B.
                foreach (var item in summaryStr.Split(','))
                {
                    var itemArr = item.Split('$');
                    pageInfo.SummaryItems.Add(new Core.ORM.SummaryItem { Member = itemArr[0], Method = itemArr[1] });
                }
            }
            #endregion

            return pageInfo;
        }
    }
}
