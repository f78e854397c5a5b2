/*
 * Gives an enum value its display text from the member's DescriptionAttribute, and falls back to
 * the member name when there is none.
 */
using System;
using System.ComponentModel;

namespace MelveRex.Extensions
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            var type = value.GetType();
            // An undefined number formats as digits and matches no member, so it falls through to
            // that text.
            var memInfo = type.GetMember(value.ToString());
            
            if (memInfo.Length > 0)
            {
                var attributes = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes.Length > 0)
                {
                    return ((DescriptionAttribute)attributes[0]).Description;
                }
            }
            
            return value.ToString();
        }
    }
}
