using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NBlock.Components.Excel
{
    public static class Extensions
    {
        /// <summary>
        /// 将excel数据行映射成实体
        /// </summary>
        /// <typeparam name="T">映射实体</typeparam>
        /// <param name="row">数据行</param>
        /// <returns></returns>
        public static T ToEntity<T>(this ImportRow row, T entity = null) where T : class
        {
            if (row == null) throw new ArgumentNullException("row", "row不能为Null");
            return CreateEntity<T>(entity, key =>
            {
                // Matching ignores case, and a named block's cell ("skills.Skill") matches by the
                // part after the block's name. If two cells share a name, the first one wins.
                var c = row.Cells.FirstOrDefault(cell => cell.FieldName.Substring(cell.FieldName.IndexOf('.') + 1).Equals(key, StringComparison.CurrentCultureIgnoreCase));
                return (c == null ? null : c.FieldValue);
            });
        }
        /// <summary>
        /// 将excel数据转成指定实体
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="entity"></param>
        /// <param name="getValue">根据属性名称，获取属性值方法</param>
        /// <returns></returns>
        private static T CreateEntity<T>(T entity, Func<string, string> getValue) where T : class
        {
            T entityT = entity ?? Activator.CreateInstance<T>();
            //映射实体属性，通过FieldName查找EXCEL表格内容，并赋值给Property
            PropertyInfo[] poList = entityT.GetType().GetProperties();
            //逐一对实体属性赋值
            foreach (PropertyInfo po in poList)
            {
                string excelValue = getValue.Invoke(po.Name);
                // A null value means no such column exists. An empty string still sets string
                // properties, but other types skip it.
                if (excelValue != null)
                {
                    if (po.PropertyType.FullName == "System.String")
                    {
                        po.SetValue(entityT, excelValue, null);
                    }
                    else
                    {
                        if (excelValue.Trim() != "")
                        {
                            // Nullable types are detected from the type name, and those not listed
                            // are parsed by their underlying type's Parse(string). Other generic
                            // types end up being set to null.
                            if (po.PropertyType.IsGenericType)
                            {
                                object vChange = null;
                                Type valueType = Nullable.GetUnderlyingType(po.PropertyType);
                                MethodInfo parse = valueType == null ? null : valueType.GetMethod("Parse", new[] { typeof(string) });
                                // IndexOf > 0 also matches, for example, Int32 inside a longer
                                // type name. Conversions use the current culture and throw on bad
                                // text.
                                if (po.PropertyType.FullName.IndexOf("Int32") > 0)
                                    vChange = Convert.ToInt32(excelValue);
                                else if (po.PropertyType.FullName.IndexOf("Decimal") > 0)
                                    vChange = Convert.ToDecimal(excelValue);
                                else if (po.PropertyType.FullName.IndexOf("Double") > 0)
                                    vChange = Convert.ToDouble(excelValue);
                                else if (po.PropertyType.FullName.IndexOf("DateTime") > 0)
                                    vChange = Convert.ToDateTime(excelValue);
                                else if (parse != null)
                                    vChange = parse.Invoke(null, new object[] { excelValue });
                                po.SetValue(entityT, vChange, null);
                            }
                            else
                            {
                                // Non-generic value types are parsed with their static
                                // Parse(string). Types without such a method are skipped silently.
                                MethodInfo m = po.PropertyType.GetMethod("Parse", new[] { typeof(string) });
                                if (m != null)
                                    po.SetValue(entityT, m.Invoke(null, new object[] { excelValue }), null);
                            }
                        }
                    }
                }
            }
            return entityT;
        }
    }
}
