namespace ZALDANO.Common
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Text attached to an enum member, read back through StringEnum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class StringValueAttribute : Attribute
    {
        private string _value;

        public StringValueAttribute(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// Display name and description of a role; it only marks the enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class RoleAttribute : Attribute
    {
        public RoleAttribute(string name, string description)
        {
        }
    }

    public static class StringEnum
    {
        /// <summary>
        /// The [StringValue] text of an enum member; null when the member has none.
        /// </summary>
        public static string GetStringValue(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null)
                return null;
            StringValueAttribute[] attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attributes.Length > 0 ? attributes[0].Value : null;
        }
    }
}
