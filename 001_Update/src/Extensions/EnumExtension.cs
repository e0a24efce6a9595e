/*
 * Reflection helpers that read attributes on enum members, look a member up by its Description
 * text, and list or load all members of an enum type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Update.Extensions
{
    public static class EnumExtension
    {
        /// <summary>
        /// 从枚举扩展特性
        /// </summary>
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            // The member is found by name, so value must be a single defined member; an undefined
            // or combined value has no field with that name.
            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());
            return Attribute.GetCustomAttribute(fi, typeof(T)) as T;
        }

        /// <summary>
        /// 从枚举扩展特性 多值
        /// </summary>
        public static IEnumerable<T> GetAttributes<T>(this Enum value) where T : Attribute
        {
            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());
            var listAttributes = Attribute.GetCustomAttributes(fi, typeof(T));
            foreach (var item in listAttributes)
            {
                yield return item as T;
            }
        }

        /// <summary>
        /// 获取线性枚举项的描述信息
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            DescriptionAttribute desca = GetAttribute<DescriptionAttribute>(value);
            if (null == desca)
            {
                return string.Empty;
            }

            return desca.Description;
        }

        /// <summary>
        /// 获取枚举项的值
        /// </summary>
        public static int GetValue(this Enum value)
        {
            // For an int-based enum, this hash code equals the numeric value.
            return value.GetHashCode();
        }

        /// <summary>
        /// 根据名称获取枚举值
        /// </summary>
        public static T? ToEnum<T>(this string str) where T : struct, Enum
        {
            if (null == str)
            {
                return default(T?);
            }

            // Matching is against each member's Description, not its name, in Enum.GetValues
            // order. The first match wins, a null or unmatched string gives null, and members
            // without the attribute have an empty description.
            foreach (var item in GetEnumList<T>())
            {
                if (item.GetDescription() == str)
                {
                    return item;
                }
            }

            return default(T?);
        }

        public static IEnumerable<T> GetEnumList<T>() where T : struct, Enum
        {
            foreach (T item in Enum.GetValues(typeof(T)))
            {
                yield return item;
            }
        }

        public static void CtorEnumList<T>(this IList<T> items) where T : struct, Enum
        {
            // The list is cleared first, so it ends up holding exactly the enum's members.
            items.Clear();
            foreach (var item in GetEnumList<T>())
            {
                items.Add(item);
            }
        }
    }
}
