using System;
using System.Reflection;

namespace Framework.Gameplay
{
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public string StringValue { get; private set; }

        public StringValueAttribute(string value)
        {
            StringValue = value;
        }
    }

    public static class StringValueExtensions
    {
        // The [StringValue] of an enum member, or null without one.
        public static string GetStringValue(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : field.GetCustomAttribute<StringValueAttribute>();
            return attribute == null ? null : attribute.StringValue;
        }
    }
}
