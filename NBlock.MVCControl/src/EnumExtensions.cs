/*
 * Returns the text of the DescriptionAttribute on an enum value's member, or the value's ToString
 * when the member has none.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace NBlock.MVCControl
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum e)
        {
            Type type = e.GetType();
            // An undefined or combined flags value, such as 5 or "A, B", matches no member, so its
            // ToString is returned unchanged.
            MemberInfo[] members = type.GetMember(e.ToString());
            if (members != null && members.Length > 0)
            {
                object[] arrDesc = members[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (arrDesc != null && arrDesc.Length > 0)
                {
                    return ((DescriptionAttribute)arrDesc[0]).Description;
                }
            }
            return e.ToString();
        }
    }
}
