/*
 * Copies the values of public properties from one object onto another of the same type using
 * reflection, so an existing instance is updated in place. It returns without doing anything if
 * either object is null.
 */
using System.Reflection;

namespace track.application.Extensions
{
    public static class ObjectExtensions
    {
        public static void UpdateFrom<T>(this T target, T source)
        {
            if (target == null || source == null) return;

            // Properties are read from typeof(T), the static type, so a property declared only on
            // a derived runtime type is not copied.
            foreach (var prop in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (prop.GetIndexParameters().Length != 0) continue;
                if (prop.GetSetMethod(nonPublic: false) == null) continue;
                if (prop.GetGetMethod(nonPublic: false) == null) continue;

                // If reading or writing a property throws, that property is skipped and the loop
                // carries on. For reference-type properties, target ends up holding the same
                // instance as source.
                try
                {
                    var value = prop.GetValue(source);
                    prop.SetValue(target, value);
                }
                catch
                {
                }
            }
        }
    }
}
