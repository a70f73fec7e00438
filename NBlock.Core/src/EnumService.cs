/*
 * Serves enum types, looked up by full name in any assembly loaded into the current domain, as
 * select-list options and translates between member names and display texts. FindEnum resolves the
 * key, GetEnumDataSource builds one option per member name with its text from GetText, and
 * GetEnumText and GetEnumValue reuse these lookups. For an unknown key or value each method
 * returns an empty list or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Mvc;

namespace NBlock.Core
{
    /// <summary>
    /// 基于 CLR 枚举的枚举服务：key 为枚举类型的完整名称，选项值为枚举成员名，
    /// 文本取 [Description]，没有时为成员名
    /// </summary>
    public class EnumService : IEnumService
    {
        public IList<SelectListItem> GetEnumDataSource(string key)
        {
            Type type = FindEnum(key);
            if (type == null)
                return new List<SelectListItem>();
            return Enum.GetNames(type)
                .Select(name => new SelectListItem { Value = name, Text = GetText(type, name) })
                .ToList();
        }

        public string GetEnumText(string key, string value)
        {
            Type type = FindEnum(key);
            if (type == null || string.IsNullOrEmpty(value))
                return null;
            try
            {
                // 成员名或数值都可以
                string name = Enum.Parse(type, value, true).ToString();
                // Enum.Parse accepts numbers outside the enum, e.g. "7" gives the name "7", which
                // IsDefined rejects; a [Flags] combination gives "A, B", which is not a defined
                // name either, so both yield null.
                return Enum.IsDefined(type, name) ? GetText(type, name) : null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public string GetEnumValue(string key, string text)
        {
            // Both the display text and the member name are accepted; the first match in
            // Enum.GetNames order wins, so a text shared by two members gives the earlier one.
            var item = GetEnumDataSource(key).FirstOrDefault(o => o.Text == text || o.Value == text);
            return item == null ? null : item.Value;
        }

        private static string GetText(Type type, string name)
        {
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(type.GetField(name), typeof(DescriptionAttribute));
            return description != null ? description.Description : name;
        }

        private static Type FindEnum(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            // If several loaded assemblies define an enum with this name, the one from the first
            // assembly in GetAssemblies order is used.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType(key, false))
                .FirstOrDefault(type => type != null && type.IsEnum);
        }
    }
}
