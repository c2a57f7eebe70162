// Stand-in for Microsoft.VisualBasic.Information, which Debian's Mono does not ship and the NuGet package
// of that name lacks; written from ZalmeRa's call. Mono loads it from the program's folder.
namespace Microsoft.VisualBasic
{
    using System;
    using System.Globalization;

    public static class Information
    {
        public static bool IsNumeric(object expression)
        {
            double number;
            // Unlike Visual Basic's IsNumeric, &H hex and &O octal strings give false here.
            return double.TryParse(Convert.ToString(expression, CultureInfo.CurrentCulture), NumberStyles.Any, CultureInfo.CurrentCulture, out number);
        }
    }
}
