using System;

namespace SportsData
{
    /// <summary>
    /// Reads an enum value from its name as written in tuning and documents.
    /// </summary>
    public static class StringToEnumValue
    {
        public static T ToEnum<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }
    }
}
