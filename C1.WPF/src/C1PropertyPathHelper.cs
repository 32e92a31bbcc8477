/*
 * Turns a dot-separated property path, which may contain bracketed indexes such as Items[2] or
 * [key], into a compiled LINQ expression tree. CreateSelector asks MakePropertyAccess for the
 * chain of accesses, and MakePropertyAccess hands indexed segments to MakeIndexPropertyAccess,
 * which may call back into it for the name before the bracket. All of them thread a shared
 * nullCheck expression that gathers a not-null test for each reference-typed step; CreateSelector
 * uses it to return default(X) instead of reading through a null.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace C1.WPF
{
    /// <summary>
    /// Helper for working with a property path.
    /// </summary>
    public static class C1PropertyPathHelper
    {
        /// <summary>
        /// Getting property's value using its property path.
        /// </summary>
        /// <param name="item">Item to get its property's value.</param>
        /// <param name="propertyPath">Property's path.</param>
        /// <returns>Object which corresponds to property path.</returns>
        public static object GetPropertyPathValue(object item, string propertyPath)
        {
            // Delegates to a GetPropertyValue method called on item; no expression tree is built
            // on this path.
            return item.GetPropertyValue(propertyPath);
        }

        /// <summary>
        /// Creating a selector using a specified path.
        /// </summary>
        /// <typeparam name="T">Item's type.</typeparam>
        /// <typeparam name="X">Type of item's property.</typeparam>
        /// <param name="path">Item's property path.</param>
        /// <returns>Selector which returns property's value by its path.</returns>
        public static Func<T, X> CreateSelector<T, X>(string path)
        {
            ParameterExpression param = Expression.Parameter(typeof(T), "i");
            // Starts as the constant true so each step can be chained with AndAlso;
            // short-circuiting means a test only runs when all earlier steps were not null.
            Expression nullCheck = Expression.Constant(true, typeof(bool));
            Expression body = MakePropertyAccess(typeof(T), param, path, ref nullCheck);
            // If any tested step is null, the lambda returns default(X); otherwise the path is
            // read again and converted to X, so the chain is evaluated twice.
            body = Expression.Condition(nullCheck, Expression.Convert(body, typeof(X)), Expression.Default(typeof(X)));
            return Expression.Lambda<Func<T, X>>(body, param).Compile();
        }

        internal static Expression MakePropertyAccess(Type type, Expression param, string propertyPath, ref Expression nullCheck)
        {
            // Each segment is resolved against type, the static type reached so far; for example,
            // "Order.Lines[0].Name" gives three segments.
            string[] propertyArray = propertyPath.Split('.');
            Expression propertyAccess = param;
            for (int i = 0; i < propertyArray.Length; i++)
            {
                if (IsIndexedProperty(propertyArray[i]))
                {
                    // An integer indexer is tried first, and a string indexer is used only when no
                    // integer access could be built.
                    var indexPropertyAccess = MakeIndexPropertyAccess(type, propertyAccess, propertyArray[i], typeof(int), ref nullCheck);
                    if (indexPropertyAccess == null)
                    {
                        indexPropertyAccess = MakeIndexPropertyAccess(type, propertyAccess, propertyArray[i], typeof(string), ref nullCheck);
                    }

                    propertyAccess = indexPropertyAccess;
                    type = propertyAccess.Type;
                }
                else if (type.GetInterfaces().Contains(typeof(ICustomTypeDescriptor)))
                {
                    // Types implementing ICustomTypeDescriptor are read through
                    // PropertyInfoProvider.GetPropertyValue at run time; type is not updated here,
                    // so later segments are still resolved against the previous type.
                    propertyAccess = Expression.Call(
                        null,
                        typeof(PropertyInfoProvider).GetMethod("GetPropertyValue"),
                        propertyAccess,
                        Expression.Constant(propertyArray[i], typeof(string)));
                }
                else
                {
                    // Expression.Property throws if the type has no property of that name.
                    propertyAccess = Expression.Property(propertyAccess, propertyArray[i]);
                    type = propertyAccess.Type;
                }

                if (!propertyAccess.Type.IsValueType)
                {
                    // Value types cannot be null, so only reference-typed steps add a test.
                    nullCheck = Expression.AndAlso(nullCheck, Expression.NotEqual(propertyAccess, Expression.Constant(null, typeof(object))));
                }
            }

            return propertyAccess;
        }

        internal static bool IsIndexedProperty(string propertyPath)
        {
            // Any '[' marks the segment as indexed, whether it starts with the bracket or follows
            // a name.
            return propertyPath.Contains("[");
        }

        internal static Expression MakeIndexPropertyAccess(Type type, Expression currentPropertyAccess, string propertyPath, Type indexType, ref Expression nullCheck)
        {
            Expression result = null;
            if (propertyPath.StartsWith("["))
            {
                string indexedProperty = "Item";
                // Takes the text between '[' and the first ']', so only the first bracket pair is
                // used.
                string index = propertyPath.Substring(1, propertyPath.IndexOf(']') - 1);
                foreach (var propertyInfo in type.GetProperties())
                {
                    var paramInfos = propertyInfo.GetIndexParameters();
                    // Only a property named Item with exactly one index parameter of indexType
                    // qualifies.
                    if (propertyInfo.Name.Equals(indexedProperty) && paramInfos.Length == 1 && paramInfos[0].ParameterType == indexType)
                    {
                        try
                        {
                            // If the text cannot be converted to indexType, the exception is
                            // swallowed and result stays null; the break ends the search in either
                            // case.
                            object castedIndex = System.Convert.ChangeType(index, indexType, null);
                            result = Expression.Call(currentPropertyAccess, propertyInfo.GetGetMethod(), Expression.Constant(castedIndex));
                        }
                        catch
                        { 
                        }

                        break;
                    }
                }

                // Lists without a matching Item property are still reached by casting to IList,
                // but only for integer indexes that parse.
                if (result == null && indexType == typeof(int) && typeof(System.Collections.IList).IsAssignableFrom(type))
                {
                    int listIndex;
                    if (int.TryParse(index, out listIndex))
                        result = Expression.Property(Expression.Convert(currentPropertyAccess, typeof(System.Collections.IList)), "Item", Expression.Constant(listIndex));
                }
            }
            else
            {
                // Splits "Rows[2]" into "Rows" and "[2]". "Rows" is read through
                // MakePropertyAccess, so it gets its own null test, and "[2]" is then applied to
                // the property's declared type.
                string properyName = propertyPath.Substring(0, propertyPath.IndexOf('['));
                string index = propertyPath.Substring(propertyPath.IndexOf('['), propertyPath.IndexOf(']') - propertyPath.IndexOf('[') + 1);

                result = MakePropertyAccess(type, currentPropertyAccess, properyName, ref nullCheck);
                Type nextType = type.GetProperty(properyName).PropertyType;
                result = MakeIndexPropertyAccess(nextType, result, index, indexType, ref nullCheck);
            }

            return result;
        }

        internal static Expression Convert(Expression exp, Type type)
        {
            Expression result = exp;
            if (exp.Type != type)
            {
                try
                {
                    var convertOperationInfo = typeof(System.Convert).GetMethod("ChangeType", new Type[] { typeof(object), typeof(Type), typeof(IFormatProvider) });
                    // Builds a call to System.Convert.ChangeType with a null format provider, then
                    // casts its object result to type; if the call cannot be built, the catch
                    // returns exp unchanged.
                    result = Expression.Call(convertOperationInfo, exp, Expression.Constant(type, typeof(Type)), Expression.Constant(null, typeof(IFormatProvider)));
                    result = Expression.Convert(result, type);
                }
                catch
                {
                }
            }

            return result;
        }
    }
}
