using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace ARM
{
    public static class EnumExt
    {
        /// <summary>
        /// Значение перечисления - его описание ([Description], иначе имя)
        /// </summary>
        public static Dictionary<T, string> GetDescriptionsMap<T>() where T : struct
        {
            Dictionary<T, string> map = new Dictionary<T, string>();
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                DescriptionAttribute d = (DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute));
                map[(T)f.GetValue(null)] = d == null ? f.Name : d.Description;
            }
            return map;
        }
    }
}
