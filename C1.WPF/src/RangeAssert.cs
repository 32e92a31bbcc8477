/*
 * Argument guards that throw ArgumentException or ArgumentNullException when a check fails. Null
 * and emptiness are checked separately: every NotEmpty overload lets null through and rejects only
 * zero-length values.
 */
using System;
using System.Diagnostics;

namespace C1.WPF {
    [DebuggerStepThrough]
    internal static class RangeAssert {
        [DebuggerStepThrough]
        public static void IsFalse(string paramName, bool condition) {
            // Throws when the condition holds, the reverse of IsTrue.
            if (condition) throw new ArgumentException(paramName);
        }
        [DebuggerStepThrough]
        public static void IsTrue(string paramName, bool condition) {
            if (!condition) throw new ArgumentException(paramName);
        }
        #region " NotNull methods "
        [DebuggerStepThrough]
        public static void NotNull(string paramName, object value) {
            if (value == null) throw new ArgumentNullException(paramName);
        }

        [DebuggerStepThrough]
        public static void NotNull(object value) {
            if (value == null) throw new ArgumentNullException();
        }
        #endregion
        #region " NotEmpty methods "
        [DebuggerStepThrough]
        public static void NotEmpty(string paramName, string value) {
            NotEmpty(paramName, value, false);
        }

        [DebuggerStepThrough]
        public static void NotEmpty(string value) {
            NotEmpty(null, value, false);
        }

        [DebuggerStepThrough]
        public static void NotEmpty(string value, bool trim) {
            NotEmpty(null, value, trim);
        }

        [DebuggerStepThrough]
        public static void NotEmpty(string paramName, string value, bool trim) {
            // A null string passes silently; callers that must reject null call NotNull as well.
            if (value != null) {
                if (trim) {
                    // With trim, whitespace-only input such as "  " becomes "" and throws here.
                    NotEmpty(paramName, value.Trim(), false);
                    return;
                }
                if (value.Length == 0) {
                    // The single-string ArgumentException constructor takes a message, so
                    // paramName becomes the message text, not ParamName.
                    throw new ArgumentException(paramName);
                }
            }
        }
        #endregion
        #region NotEmpty for arrays

        public static void NotEmpty<T>(T[] values) {
            RangeAssert.NotEmpty<T>(null, values);
        }

        public static void NotEmpty<T>(string paramName, T[] values) {
            // A null array passes; only a zero-length array throws.
            if ((values != null) && (values.Length == 0)) {
                throw new ArgumentException(paramName);
            }
        }
        #endregion NotEmpty for arrays
    }
}
