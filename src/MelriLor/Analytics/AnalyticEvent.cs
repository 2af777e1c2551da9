/*
 * Holds an event name and a map from attribute names to IConvertible values, filled by chained Add
 * calls that each return the same event. Adding a name that already exists replaces its value.
 * Send hands the event to Analytics.Send, which passes it on to every provider.
 */
using System;
using System.Collections.Generic;
using MelriLor.Core;

namespace MelriLor.Analytics
{
    public class AnalyticEvent
    {
        public string Name { get; private set; }
        public Dictionary<string,IConvertible> Attributes = new Dictionary<string, IConvertible>();

        public AnalyticEvent(string name)
        {
            Name = name;
        }

        public AnalyticEvent AddString(string name,string Value)
        {
            // Null or empty strings are logged and dropped, so the key stays absent or keeps an
            // earlier value.
            if (string.IsNullOrEmpty(Value))
            {
                Log.Error("{0} value was null - Ignoring", name);
                return this;
            }
            Attributes[name] = Value;
            return this;
        }

        public AnalyticEvent AddInt(string name, int Value)
        {
            Attributes[name] = Value;
            return this;
        }

        public AnalyticEvent AddFloat(string name, float Value)
        {
            Attributes[name] = Value;
            return this;
        }

        public AnalyticEvent AddDouble(string name, double Value)
        {
            Attributes[name] = Value;
            return this;
        }

        public AnalyticEvent Add<T>(string name, T value) where T : IConvertible
        {
            // For string T, a null or empty value is logged and skipped, as in AddString.
            if (typeof(T) == typeof(string))
            {
                if (value == null || value.ToString() == String.Empty)
                {
                    Log.Error("{0} value was null", name);
                    return this;
                }
            }

            // Only a reference-type T can reach here; its default(T) is also null, so the key is
            // stored with a null value that Send later reports.
            if (value == null)
            {
                Attributes[name] = default(T);
                return this;
            }

            Attributes[name] = value;
            return this;
        }
        
        public void Send()
        {
            // Null values are only logged; the event is still sent with them.
            foreach (var keyPair in Attributes)
            {
                if (keyPair.Value == null)
                {
                    Log.Error("{0} had a null value.", keyPair.Key);
                }
            }
            Analytics.Send(this);
        }
    }
}
