/*
 * Reflection helpers for enums. They read attributes off the field behind an enum value, use
 * DescriptionAttribute text as a display name, and map that text back to a value by scanning every
 * member of the enum type. GetEnumList supplies the member order that ToEnum and CtorEnumList rely
 * on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelviVex.Extensions
{
    public static class EnumExtension
    {
        /// <summary>
        /// 获取Attribute属性扩展
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T GetAttribute<T>(this Enum value) where T:Attribute
        {
            // The value's ToString must name a single declared member, because an undefined number
            // or a combined flags value gives no field to look up. Returns null when the member
            // has no T attribute.
            return Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(T)) as T;
        }


        /// <summary>
        /// 获取Attribute属性扩展
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static IEnumerable<T> GetAttributes<T>(this Enum value) where T : Attribute
        {
            var field = value.GetType().GetField(value.ToString());

            // Collects every T attribute on the member, which matters for attribute types that
            // allow several per field.
            var attres = Attribute.GetCustomAttributes(field, typeof(T));
            foreach(var attr in attres)
            {
                if (attr is T)
                    yield return attr as T;
              
            }
        }


        /// <summary>
        /// 获取desribe描述
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetDescription(this Enum value)
        {
            // A member without DescriptionAttribute gives an empty string, not its name.
            var attr = GetAttribute<DescriptionAttribute>(value);
            if (attr == null)
                return string.Empty;
            else
                return attr.Description;
        }

        /// <summary>
        /// hash值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetValue(this Enum value)
        {
            // Enum.GetHashCode hashes the underlying value, so for an int-backed enum this is the
            // numeric value itself.
            return value.GetHashCode();
        }
        
        /// <summary>
        /// 通过Description转换Enum
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="str"></param>
        /// <returns></returns>
        public static T? ToEnum<T>(this string str) where T : struct, System.Enum
        {
            if (str == null)
                return null;

            // Returns the first member in GetEnumList order whose description equals str exactly,
            // with case counting. An empty str matches the first member that has no description.
            foreach (var item in GetEnumList<T>())
            {
                if (item.GetDescription() == str)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取枚举集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static IEnumerable<T> GetEnumList<T>() where T : struct, System.Enum
        {
            // Enum.GetValues lists members sorted by underlying value, and an alias that shares a
            // value appears once per name.
            foreach(var item in Enum.GetValues(typeof(T)))
            {
                if (item is T)
                {
                    yield return (T)item;
                }
            }
        }
            
        /// <summary>
        /// 枚举类型转换集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        public static void CtorEnumList<T>(this IList<T> items) where T : struct,Enum 
        {
            // Replaces the list's contents rather than appending, so a second call still leaves
            // one entry per member.
            items.Clear();
            foreach(var item in GetEnumList<T>())
            {
                items.Add(item);
            }
        }

    }
}
