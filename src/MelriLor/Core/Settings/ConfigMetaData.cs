/*
 * Two attributes that carry label data: ConfigMetaData holds a name and a group with default usage
 * rules, while ConfigValueMetaData pairs a name with a value and may be repeated on one property
 * or field.
 */
using System;

namespace MelriLor.Core.Settings
{
    public class ConfigMetaData : Attribute
    {
        public string Name;
        public string Group;
                    
        public ConfigMetaData(string name, string group)
        {
            Name = name;
            Group = group;
        }
    }

    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field, AllowMultiple = true)]
    public class ConfigValueMetaData : Attribute
    {
        public string Name;
        public string Value;

        public ConfigValueMetaData(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
