namespace MelriLor.FenbeLio
{
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// Class of utility functions and values that are used in the fenbelio online components
    /// </summary>
    public static class Helpers
    {
        // Pre-set up jump table for valid primitive out types
        private static HashSet<System.Type> s_numericOutputTypes = new HashSet<System.Type> { typeof(double), typeof(long), typeof(float), typeof(int), typeof(short), typeof(byte) };

        /// <summary>
        /// A Datetime representing the epoch timestamp
        /// </summary>
        public static readonly System.DateTime EpochTimeStamp = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);

        /// <summary>
        /// Methods to hack the usage of generics to do value conversions
        /// </summary>
        /// <returns>The numeric value.</returns>
        /// <param name="dictionary">Dictionary.</param>
        /// <param name="keyValue">Key value.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <param name="outValue">Out value.</param>
        /// <typeparam name="OutType">The 1st type parameter.</typeparam>
        public static bool TryGetNumericValue<OutType>(IDictionary<string, object> dictionary, string keyValue, OutType defaultValue, out OutType outValue)
        {
            // Set first so every false return leaves the caller's default.
            outValue = defaultValue;
            object output;
            if (!dictionary.TryGetValue(keyValue, out output) ||
                output == null ||
                !s_numericOutputTypes.Contains(output.GetType()))
            {
                //not valid output type, used default
                return false;
            }

            // May throw OverflowException when narrowing, e.g. 300 into byte.
            object convertedValue = System.Convert.ChangeType(output, typeof(OutType));
            outValue = (OutType)convertedValue;
            return true;
        }

        /// <summary>
        /// Attempts to obtain a typed valued from a dictionary without casting it.
        /// </summary>
        /// <returns><c>true</c>, if attempt was made to get value, <c>false</c> otherwise.</returns>
        /// <param name="dictionary">Dictionary.</param>
        /// <param name="keyValue">Key value.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <param name="outValue">Out value.</param>
        /// <typeparam name="OutType">The type.</typeparam>
        public static bool TryGetTypedValue<OutType>(IDictionary<string, object> dictionary, string keyValue, OutType defaultValue, out OutType outValue)
        {
            // Numeric targets go through conversion so a long from parsed JSON can fill an int.
            if (s_numericOutputTypes.Contains(typeof(OutType)))
            {
                return TryGetNumericValue<OutType>(dictionary, keyValue, defaultValue, out outValue);
            }

            outValue = defaultValue;
            object output;
            if (!dictionary.TryGetValue(keyValue, out output) ||
                !(output is OutType))
            {
                return false;
            }

            outValue = (OutType)output;
            return true;
        }

        /// <summary>
        /// Attempts to obtain a typed valued from a dictionary without casting it.
        /// </summary>
        /// <returns><c>true</c>, if attempt was made to get value, <c>false</c> otherwise.</returns>
        /// <param name="dictionary">Dictionary.</param>
        /// <param name="keyValue">Key value.</param>
        /// <param name="outValue">Out value.</param>
        /// <typeparam name="OutType">The type.</typeparam>
        public static bool TryGetTypedValue<OutType>(IDictionary<string, object> dictionary, string keyValue, out OutType outValue)
        {
            return TryGetTypedValue<OutType>(dictionary, keyValue, default(OutType), out outValue);
        }

        /// <summary>
        /// Logs the content of a dictionary, filling in additional dictionaries and nested lists.
        /// </summary>
        /// <param name="responseData">Response data.</param>
        /// <param name="indentLevel">How deep any nested elements are</param>
        /// <param name="builder">A locally created builder that we will do a debug.log at the end of the process.</param>
        public static void LogResponse(IDictionary<string, object> responseData, int indentLevel, StringBuilder builder)
        {
            if (responseData == null)
            {
                return;
            }

            // Only the outermost call owns the builder and writes the log; nested calls append to
            // it.
            bool topLog = builder == null;

            if (builder == null)
            {
                builder = new StringBuilder();
            }

            // One tab per level; level 2 gives two tabs before the brace.
            string indents = string.Empty;
            for (int i = 0; i < indentLevel; ++i)
            {
                indents += "\t";
            }

            builder.AppendLine(indents + "{");
            string newIndents = indents + "\t";
            foreach (var kvp in responseData)
            {
                builder.AppendFormat("{0}{1}: ", newIndents, kvp.Key);

                // Nested containers start on a new line after the key; scalars stay on it.
                LogValue(kvp.Value, indentLevel, builder, kvp.Value is IList<object> || kvp.Value is IDictionary<string, object>);
            }

            builder.AppendLine(indents + "}");
            if (topLog)
            {
                UnityEngine.Debug.Log(builder.ToString());
            }
        }

        public static System.DateTime EpochTimeToUTCTime(long epochTime)
        {
            // Seconds, not milliseconds; e.g. 86400 gives 1970-01-02 UTC.
            return EpochTimeStamp.AddSeconds(epochTime);
        }

        private static void LogResponseList(IList<object> data, int indentLevel, System.Text.StringBuilder builder)
        {
            string indents = string.Empty;
            for (int i = 0; i < indentLevel; ++i)
            {
                indents += "\t";
            }

            builder.Append(indents);
            builder.AppendLine("{");
            string newIndents = indents + "\t";
            for (int i = 0; i < data.Count; ++i)
            {
                bool injectedNewLine = false;
                // data is always an IList here, so this test never passes and no indent or newline
                // is added per item.
                if (!(data is IList<object>) && !(data is IDictionary<string, object>))
                {
                    injectedNewLine = true;
                    builder.AppendFormat("{0}", newIndents);
                }

                LogValue(data[i], indentLevel, builder, injectedNewLine);
            }

            builder.Append(indents);
            builder.AppendLine("}");
        }

        private static void LogValue(object value, int indentLevel, System.Text.StringBuilder builder, bool injectNewLine)
        {
            if (injectNewLine)
            {
                builder.AppendLine();
            }

            if (value is IDictionary<string, object>)
            {
                LogResponse(value as IDictionary<string, object>, indentLevel + 1, builder);
            }
            else if (value is IList<object>)
            {
                LogResponseList(value as IList<object>, indentLevel + 1, builder);
            }
            else
            {
                // A null value is written as "null".
                builder.AppendLine(value == null ? "null" : value.ToString());
            }
        }
    }
}
