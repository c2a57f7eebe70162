// Stand-in for LangCountry of HP Support Framework (HP.SupportFramework.Common.dll), which no registry serves;
// written from ZalmeRa's calls: the OS culture as ll-CC, en-US where it names no country.
namespace HP.SupportFramework.Common.Utilities
{
    using System.Globalization;

    public class LangCountry
    {
        public string GetLangCountryCode()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            if (culture.IsNeutralCulture || (culture.Name == string.Empty))
            {
                return "en-US";
            }
            return culture.TwoLetterISOLanguageName + "-" + new RegionInfo(culture.Name).TwoLetterISORegionName;
        }
    }
}
