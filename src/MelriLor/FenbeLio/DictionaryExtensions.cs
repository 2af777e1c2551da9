/*
 * Each method passes its arguments unchanged to the matching Helpers.TryGetTypedValue overload, so
 * callers can write dictionary.TryGetTypedValue(...) on any IDictionary<string, object>.
 */
namespace MelriLor.FenbeLio
{
    using System.Collections.Generic;

    /// <summary>
    /// Extension forms of Helpers.TryGetTypedValue, for reading server replies and task metadata.
    /// </summary>
    public static class DictionaryExtensions
    {
        public static bool TryGetTypedValue<OutType>(this IDictionary<string, object> dictionary, string keyValue, out OutType outValue)
        {
            return Helpers.TryGetTypedValue<OutType>(dictionary, keyValue, out outValue);
        }

        /// <summary>
        /// The defaultValue is passed through as well; Helpers decides what outValue holds when the
        /// key is missing.
        /// </summary>
        public static bool TryGetTypedValue<OutType>(this IDictionary<string, object> dictionary, string keyValue, OutType defaultValue, out OutType outValue)
        {
            return Helpers.TryGetTypedValue<OutType>(dictionary, keyValue, defaultValue, out outValue);
        }
    }
}
