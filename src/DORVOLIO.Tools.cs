/*
 * Adds extension helpers that read an enum member's Description text and parse strings into
 * BtnFunction or PrintType, each falling back rather than throwing on names it cannot resolve.
 */
namespace DORVOLIO
{
    using System.ComponentModel;

    // EnumsTools
    public static class EnumsTools
    {
        /// <summary>
        /// An undefined numeric enum value prints as a number, finds no field, and so returns that
        /// number as text.
        /// </summary>
        public static string DescriptionAttr<T>(this T source)
        {
            var fi = source.GetType().GetField(source.ToString());
            if (fi == null)
                return source.ToString();
            var attributes = (DescriptionAttribute[]) fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes != null && attributes.Length > 0 ? 
                attributes[0].Description 
                : source.ToString();
        }
        public static Enums.BtnFunction ToBtnEnum(this object description)
        {
            Enums.BtnFunction re;
            System.Enum.TryParse(description.ToString(), out re);
            return re;
        }
        
        public static Enums.PrintType ToPrintTypeEnum(this object description)
        {
            Enums.PrintType re;
            System.Enum.TryParse(description.ToString(), out re);
            return re;
        }
    }
}
