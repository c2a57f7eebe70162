/*
 * Builds a support redirect URL for this PC or for a given device, then opens it. The URL is built
 * from command-line flags and from data read from the registry and WMI. Main accepts either one
 * protocol-style string "ZalmeRa:key=value&..." or plain slash switches. It stores the requested
 * data flags in static fields, then calls launchURL. launchURL takes the product number,
 * product-line codes, warranty dates and system ID from getProductInfo. It then works out the
 * business group, language and country, adds the optional serial number, page count and ink
 * levels, and starts the finished URL. On 64-bit Windows, registry reads go through Wow6432Node,
 * with a per-user Devices key as fallback. Test overrides stored in the registry are honoured only
 * while debug logging is on.
 */
namespace ZalmeRa
{
    using HP.SupportFramework.Common.Utilities;
    using Microsoft.VisualBasic;
    using Microsoft.Win32;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Management;
    using System.Text;
    using System.Web;
    using System.Windows.Forms;

    internal class Program
    {
        /// <summary>
        /// Set once in Main from set64BitPath, which yields "Wow6432Node\" on 64-bit Windows and an
        /// empty string otherwise.
        /// </summary>
        public static string str64Path = string.Empty;
        /// <summary>
        /// Business-group code sent as GBU. launchURL first fills it from the device's
        /// ProductLineGroup. It then replaces it with a code derived from the letter code when it
        /// is empty, or when it is PRN and that mapping falls to its default.
        /// </summary>
        public static string gbu = "";
        /// <summary>
        /// Request flags that Main sets from the command line and launchURL reads; each stays false
        /// unless switched on. A context tag starting with ExtendWarranty, WarrantyMsg or
        /// SvcCoverage also switches on the serial-number flag and the three warranty-date flags.
        /// </summary>
        public static bool sendSerialNumber = false;
        public static bool sendWsd = false;
        public static bool sendWed = false;
        public static bool sendCed = false;
        public static bool sendPCount = false;
        public static bool sendInkLevels = false;
        /// <summary>
        /// When true, launchURL replaces the locale's country with the two-letter Country value
        /// from the support key's framework subkey, if one is stored.
        /// </summary>
        private static bool useCcc = false;
        /// <summary>
        /// Passed through as ContextInfo. In switch-style input, the first argument that no other
        /// rule claims becomes the tag.
        /// </summary>
        public static string contextTag = string.Empty;

        /// <summary>
        /// Joins all arguments with single spaces, parses them in one of two forms, then hands the
        /// result to launchURL. Any exception from the launch is logged and, where possible,
        /// reported through the logging assembly, so Main itself always returns normally.
        /// </summary>
        private static void Main(string[] args)
        {
            string nextURL = "";
            string serialNumberFlag = string.Empty;
            string wsd = string.Empty;
            string deviceSerial = string.Empty;
            string key = string.Empty;
            string value = string.Empty;
            string lowerInput = string.Empty;
            string parameters = string.Empty;
            string inputParameters = string.Empty;
            // The prefix is compared in lowercase, so "ZALMERA:" also matches. Only the test copy
            // is lowercased, so parameter values keep their original case.
            string prefix = "ZalmeRa:".ToLower();
            char[] separator = new char[] { '&' };
            char[] keyValueSeparator = new char[] { '=' };

            str64Path = set64BitPath();

            DebugLog.Init(Application.ProductName, false, false);
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("============Begin " + Application.ProductName + " v" + Application.ProductVersion + "============");

            // If the first argument is empty, all parsing is skipped and launchURL runs with an
            // empty next URL and context.
            if ((args.Length != 0) && !string.IsNullOrEmpty(args[0]))
            {
                StringBuilder builder = new StringBuilder();
                foreach (string arg in args)
                {
                    builder.Append(arg + " ");
                }
                // Joining restores the spaces between arguments, so a protocol string that the
                // shell split into pieces is parsed as one; e.g. ["ZalmeRa:context=A", "B"]
                // becomes "ZalmeRa:context=A B".
                inputParameters = builder.ToString().Trim();
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("ZalmeRa input - inputParameters = " + inputParameters);

                lowerInput = inputParameters.ToLower();
                if ((args.Length != 0) && lowerInput.StartsWith(prefix))
                {
                    int inputLength = lowerInput.Length;
                    int prefixLength = prefix.Length;
                    // The prefix is cut from the original-case string. When the input is only the
                    // prefix, parameters stays empty, the split yields one empty pair, and that
                    // pair falls to the default branch.
                    if (inputLength > prefixLength)
                    {
                        parameters = inputParameters.Substring(prefixLength, inputLength - prefixLength);
                        if (DebugLog.IsDebug)
                            DebugLog.LogDebugMessage("ZalmeRa input = " + parameters);
                    }
                    // Pairs are split on '&' before URL-decoding, so an encoded %26 inside a value
                    // survives as a literal '&'. Example: "nextURL=a%3Fb%26c&sn=true" gives
                    // nextURL "a?b&c" and serialNumberFlag "true".
                    string[] pairs = parameters.Split(separator);
                    foreach (string pair in pairs)
                    {
                        // The limit of 2 keeps any further '=' inside the value, e.g.
                        // "nextURL=x?a=1" gives the value "x?a=1".
                        string[] keyValue = pair.Split(keyValueSeparator, 2);
                        key = keyValue[0];
                        value = (keyValue.Length > 1) ? HttpUtility.UrlDecode(keyValue[1]) : string.Empty;
                        // Keys match case-insensitively, but the boolean switches need the value
                        // to be exactly lowercase "true". If a key repeats, the last occurrence
                        // wins for string values, while a boolean that has been set stays set.
                        switch (key.ToLower())
                        {
                            case "nexturl":
                                nextURL = value;
                                break;

                            case "context":
                                contextTag = value;
                                break;

                            // sn and wsd only record their text here. Whether they are switched on
                            // is decided after parsing, where the text is compared
                            // case-insensitively with true.
                            case "sn":
                                serialNumberFlag = value;
                                break;

                            case "wsd":
                                wsd = value;
                                break;

                            case "useccc":
                                if (value == "true")
                                {
                                    useCcc = true;
                                }
                                break;

                            case "pcount":
                                if (value == "true")
                                {
                                    sendPCount = true;
                                }
                                break;

                            case "inklevels":
                                if (value == "true")
                                {
                                    sendInkLevels = true;
                                }
                                break;

                            case "wed":
                                if (value == "true")
                                {
                                    sendWed = true;
                                }
                                break;

                            case "ced":
                                if (value == "true")
                                {
                                    sendCed = true;
                                }
                                break;

                            case "device":
                                deviceSerial = value;
                                break;

                            // Unknown keys, including the empty key left by a trailing '&', are
                            // only logged and otherwise ignored.
                            default:
                                if (DebugLog.IsDebug)
                                    DebugLog.LogDebugMessage("There is a problem with the input parameters submitted!!");

                                break;
                        }
                    }
                }
                else
                {
                    // Switch form: each argument is tested in turn against the exact switches,
                    // then the device, URL and context rules. The first rule that matches decides
                    // what happens to that argument.
                    foreach (string arg in args)
                    {
                        if (arg.ToLower() == "/inklevels")
                        {
                            sendInkLevels = true;
                            continue;
                        }
                        if (arg.ToLower() == "/pcount")
                        {
                            sendPCount = true;
                            continue;
                        }
                        if (arg.ToLower() == "/useccc")
                        {
                            useCcc = true;
                            continue;
                        }
                        if (arg.ToLower() == "/sn")
                        {
                            sendSerialNumber = true;
                            continue;
                        }
                        if (arg.ToLower() == "/wsd")
                        {
                            sendWsd = true;
                            continue;
                        }
                        if (arg.ToLower() == "/wed")
                        {
                            sendWed = true;
                            continue;
                        }
                        if (arg.ToLower() == "/ced")
                        {
                            sendCed = true;
                            continue;
                        }
                        // "/device:" is eight characters long, so Substring(8) keeps the serial in
                        // its original case. A bare "/device:" leaves deviceSerial unchanged.
                        if (arg.ToLower().StartsWith("/device:"))
                        {
                            if (arg.Length > 8)
                            {
                                deviceSerial = arg.Substring(8);
                            }
                            continue;
                        }
                        // An argument beginning with http, or with nexturl followed by '=' or ':',
                        // becomes the next URL. A later match overwrites an earlier one.
                        if (arg.ToLower().StartsWith("http") || arg.ToLower().StartsWith("nexturl"))
                        {
                            nextURL = arg.ToLower().StartsWith("nexturl") ? arg.Substring(7).TrimStart('=', ':') : arg;
                            continue;
                        }
                        // Only the first leftover argument is kept as the context tag; later
                        // leftovers are ignored.
                        if (contextTag == string.Empty)
                        {
                            contextTag = arg;
                            continue;
                        }
                    }
                }
            }
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("siteURL = " + nextURL + " and contextTag = " + contextTag);

            // The tag checks use case-sensitive StartsWith, so "warrantymsg" does not force the
            // flags. In protocol form sendSerialNumber and sendWsd are still false at this point,
            // so only the parsed text or the tag can switch them on.
            if ((((sendSerialNumber || (serialNumberFlag.ToLower() == "true")) || contextTag.StartsWith("ExtendWarranty")) || contextTag.StartsWith("WarrantyMsg")) || contextTag.StartsWith("SvcCoverage"))
            {
                sendSerialNumber = true;
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Serial number switched on");
            }
            if ((((sendWsd || (wsd.ToLower() == "true")) || contextTag.StartsWith("ExtendWarranty")) || contextTag.StartsWith("WarrantyMsg")) || contextTag.StartsWith("SvcCoverage"))
            {
                sendWsd = true;
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Wsd switched on");
            }
            // wed and ced have no text form, so only their flag or the tag counts here. launchURL
            // still drops them for countries outside the isCountryEMEA list.
            if (((sendWed || contextTag.StartsWith("ExtendWarranty")) || contextTag.StartsWith("WarrantyMsg")) || contextTag.StartsWith("SvcCoverage"))
            {
                sendWed = true;
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Wed switched on");
            }
            if (((sendCed || contextTag.StartsWith("ExtendWarranty")) || contextTag.StartsWith("WarrantyMsg")) || contextTag.StartsWith("SvcCoverage"))
            {
                sendCed = true;
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Ced switched on");
            }
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("device serial:" + deviceSerial);

            try
            {
                launchURL(nextURL, contextTag, deviceSerial);
            }
            catch (Exception exception)
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("An exception occurred - error msg: " + exception.Message);

                // Builds the severity and exception-type enum values and an exception wrapper by
                // name through DynamicInvoke, then calls ReportExceptionData on the wrapper. If
                // any step fails, the inner catch only logs it, so a reporting failure never
                // leaves Main.
                try
                {
                    object severity = DynamicInvoke.Invoke("HP.SupportFramework.Logging.dll", "HP.SupportFramework.Logging.HPSFException+SeverityLevel", null, "Severe", null, true, false);
                    object exceptionType = DynamicInvoke.Invoke("HP.SupportFramework.Logging.dll", "HP.SupportFramework.Logging.HPSFException+ExceptionType", null, "Error", null, true, false);
                    object hpsfException = DynamicInvoke.Invoke("HP.SupportFramework.Logging.dll", "HP.SupportFramework.Logging.HPSFException", "HP.SupportFramework.Logging.HPSFException", new object[] { severity, exceptionType, exception }, null, true, false);
                    DynamicInvoke.Invoke("HP.SupportFramework.Logging.dll", "HP.SupportFramework.Logging.HPSFException", "ReportExceptionData", null, hpsfException, true, false);
                }
                catch (Exception exception2)
                {
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("An exception occurred trying to create an HPSFException - error msg: " + exception2.Message);

                }
            }
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("============End session============\r\n");

        }

        /// <summary>
        /// Assembles the redirect query string in a fixed parameter order and opens it with
        /// Process.Start. Its inputs are the static flags set by Main, getProductInfo for the
        /// device, and the locale helpers. Optional parameters are appended only when their value
        /// is non-empty.
        /// </summary>
        public static void launchURL(string nextURL, string contextInfo, string deviceSerial = "")
        {
            // This is the default redirector. In debug mode a TestRedirectorURL registry value
            // replaces it, but only if that value's host passes the suffix check in
            // getTestRedirectorURL.
            string siteURL = "https://redirector.support.example/Common/cpcRedirectorPage.asp";
            string source = "HPSA";

            string modelNumber = string.Empty;
            string country = "us";
            string lang = "en";
            string serialNumber = string.Empty;
            string productLine = string.Empty;
            string productLineCode = string.Empty;
            string sysID = string.Empty;
            string wsd = string.Empty;
            string wed = string.Empty;
            string ced = string.Empty;
            string encodedModel = string.Empty;
            string encodedNextURL = string.Empty;


            if (DebugLog.IsDebug)
            {
                string testURL = getTestRedirectorURL();
                if (testURL != "")
                {
                    siteURL = testURL;
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("Test Redirector URL : " + siteURL);
                }
            }
            // getProductInfo fixes the array order: product number, per-device line code, letter
            // code, WSD, product-line group, system ID, CED, WED. The letter code at index 2 is
            // what drives the business-group switch below.
            string[] productInfo = getProductInfo(deviceSerial);
            modelNumber = productInfo[0];
            productLine = productInfo[1];
            productLineCode = productInfo[2];
            wsd = productInfo[3];
            gbu = productInfo[4];
            sysID = productInfo[5];
            ced = productInfo[6];
            wed = productInfo[7];
            // editedProdNum cuts the model at its first URL-special character. The result is then
            // inserted unencoded, both into the query and into %PROD_NUM%.
            encodedModel = editedProdNum(modelNumber);
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("model number = " + modelNumber);
                DebugLog.LogDebugMessage("encodedModel number = " + encodedModel);
                DebugLog.LogDebugMessage("productLine : " + productLine);
                DebugLog.LogDebugMessage("pcProductLine : " + productLineCode);
            }
            string productLineGbu;
            // Maps the two-character letter code to a business group. Unknown codes fall to NHP,
            // and so do the ^-prefixed codes that ProductLine2LetterCode returns when its lookup
            // fails.
            switch (productLineCode)
            {
                case "6U":
                case "6X":
                case "8J":
                case "AN":
                case "FD":
                case "TA":
                case "FF":
                    productLineGbu = "BNB";
                    break;

                case "21":
                case "4T":
                case "7S":
                case "7V":
                case "KV":
                case "9G":
                    productLineGbu = "NPC";
                    break;

                case "1M":
                case "2G":
                case "2H":
                case "6J":
                case "6V":
                    productLineGbu = "CPC";
                    break;

                case "5U":
                case "5X":
                case "7F":
                    productLineGbu = "BPC";
                    break;

                default:
                    productLineGbu = "NHP";
                    break;
            }
            // The stored group wins unless it is empty, or it is PRN while the code maps to the
            // default. Examples: gbu empty and code 21 gives NPC; gbu PRN and code ZZ gives NHP;
            // gbu PRN and code 21 keeps PRN.
            if (gbu == string.Empty || (gbu == "PRN" && productLineGbu == "NHP"))
            {
                gbu = productLineGbu;
            }
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("gbu : " + gbu);

            string locale = getLocale();
            if (DebugLog.IsDebug)
            {
                string testLocale = getTestLocale();
                if ((testLocale != "") && !(testLocale == "False"))
                {
                    locale = testLocale;
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("use simulate locale = " + locale);
                }
            }
            // Expects a locale shaped like xx-YY: "fr-CA" gives lang "fr" and country "CA". A
            // locale shorter than five characters makes Substring throw; the exception reaches
            // Main's catch and no URL is opened.
            lang = locale.Substring(0, 2);
            country = locale.Substring(3, 2);
            // The framework country, when stored, overrides only the country; the language still
            // comes from the locale.
            if (useCcc)
            {
                string hPSFCountry = getHPSFCountry();
                if (hPSFCountry != string.Empty)
                {
                    country = hPSFCountry;
                }
            }
            if (DebugLog.IsDebug)
            {
                DebugLog.LogDebugMessage("lang = " + lang);
                DebugLog.LogDebugMessage("country = " + country);
                // In debug mode a test_lang value overrides only the country, taken from its
                // characters 3 and 4; "de-AT" gives AT while lang keeps the locale's value.
                string testLanguage = getTestLanguage();
                if (((testLanguage != "") && !(testLanguage == "False")))
                {
                    country = testLanguage.Substring(3, 2);
                    DebugLog.LogDebugMessage("use Simulate country = " + country);
                }
            }
            // The placeholders are filled before the whole next URL is encoded once, so the
            // redirector receives it as a single NextURL value.
            nextURL = nextURL.Replace("%localeID%", locale);
            nextURL = nextURL.Replace("%PROD_NUM%", encodedModel);
            encodedNextURL = HttpUtility.UrlEncode(nextURL);
            string pCount = string.Empty;
            if (sendPCount)
            {
                // The page count and the ink string are each URL-encoded as one value, so the '&'
                // and '=' inside the ink list stay within the InkLevels parameter.
                pCount = HttpUtility.UrlEncode(getPCount(deviceSerial));
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Pcount to send = " + pCount);

            }
            string inkLevels = string.Empty;
            if (sendInkLevels)
            {
                inkLevels = HttpUtility.UrlEncode(getInkLevels(deviceSerial));
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("InkLevels to send = " + inkLevels);

            }
            if (sendSerialNumber)
            {
                // An explicit device serial is used as given; otherwise the PC's serial comes from
                // getSystemSerialNumber. Quotes are removed, then the serial is cut to 10
                // characters and trimmed: "ABC 12345678'" becomes "ABC 123456".
                serialNumber = (deviceSerial == string.Empty) ? getSystemSerialNumber() : deviceSerial;
                serialNumber = serialNumber.Replace("'", string.Empty);
                if (serialNumber.Length > 10)
                {
                    serialNumber = serialNumber.Substring(0, 10);
                }
                serialNumber = serialNumber.Trim();
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Serial number being sent = " + serialNumber);

            }
            if (sendWsd)
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Wsd being sent = " + wsd);

            }
            else
            {
                // null has the same effect as empty in the URL builder, which skips both.
                wsd = null;
            }
            // WED and CED need both their flag and a country on the isCountryEMEA list. The
            // country is upper-cased first so that lowercase codes still match the uppercase list.
            if (sendWed && isCountryEMEA(country.ToUpper()))
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("WED being sent = " + wed);

            }
            else
            {
                wed = null;
            }
            if (sendCed && isCountryEMEA(country.ToUpper()))
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("CED being sent = " + ced);

            }
            else
            {
                ced = null;
            }
            // PL falls back to the letter code when no per-device line code was found.
            string productLineForUrl = (productLine == string.Empty) ? productLineCode : productLine;
            // Brand is always sent empty. SysId, the serial, the three dates, the page count and
            // the ink levels appear only when non-empty. Country, language, context, source, GBU
            // and PL are always present, and NextURL comes last.
            string fullURL = siteURL + "?Brand=&Model=" + encodedModel +
                (string.IsNullOrEmpty(sysID) ? string.Empty : ("&SysId=" + sysID)) +
                (string.IsNullOrEmpty(serialNumber) ? string.Empty : ("&SerialNumber=" + HttpUtility.UrlEncode(serialNumber))) +
                (string.IsNullOrEmpty(wsd) ? string.Empty : ("&wsd=" + wsd)) +
                (string.IsNullOrEmpty(wed) ? string.Empty : ("&wed=" + wed)) +
                (string.IsNullOrEmpty(ced) ? string.Empty : ("&ced=" + ced)) +
                "&Country=" + country.ToUpper() +
                "&Lang=" + lang +
                "&ContextInfo=" + HttpUtility.UrlEncode(contextInfo) +
                "&Source=" + source +
                "&GBU=" + gbu + "&PL=" + productLineForUrl +
                (string.IsNullOrEmpty(pCount) ? string.Empty : ("&PCount=" + pCount)) +
                (string.IsNullOrEmpty(inkLevels) ? string.Empty : ("&InkLevels=" + inkLevels)) +
                "&NextURL=" + encodedNextURL;
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("Full url = " + fullURL);

            // Passing a URL to Process.Start hands it to the shell's default handler. Any
            // exception thrown here reaches Main's catch.
            Process.Start(fullURL);
        }

        /// <summary>
        /// Case-sensitive match against sixteen uppercase two-letter codes, which is why callers
        /// upper-case the code first.
        /// </summary>
        private static bool isCountryEMEA(string countryCode)
        {
            switch (countryCode)
            {
                case "AT":
                case "BE":
                case "CH":
                case "DE":
                case "DK":
                case "ES":
                case "FI":
                case "FR":
                case "GB":
                case "IE":
                case "IT":
                case "NL":
                case "NO":
                case "PL":
                case "PT":
                case "SE":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reads one value as text. A missing value gives an empty string, and any read error is
        /// logged and also yields the empty string. The value is fetched twice: once for the null
        /// test and once for the conversion.
        /// </summary>
        private static string getValueFromDevice(RegistryKey deviceSubkey, string valueName)
        {
            string value = string.Empty;
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("Checking " + valueName);

            try
            {
                if (deviceSubkey.GetValue(valueName) != null)
                {
                    value = deviceSubkey.GetValue(valueName).ToString();
                }
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage(valueName + " Value : " + value);

                return value;
            }
            catch (Exception exception)
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Exception while getting " + valueName + " !!!! : " + exception.Message);

            }
            return value;
        }
        /// <summary>
        /// Collects ink and toner readings from the device's machine key, or from the per-user
        /// device key when the machine key is missing. A value qualifies when its name contains
        /// ink_, toner_ or inkcartridge_ in any case and its text contains a ':'. Each qualifying
        /// value becomes an entry s[i]=NAME,second,first, entries are joined by '&amp;', and i
        /// counts only accepted values.
        /// </summary>
        public static string getInkLevels(string deviceSerial = "")
        {
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("*** start getInkLevels for " + deviceSerial + " ***");

            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport\Devices\" + deviceSerial);
                if (key == null)
                {
                    key = Registry.CurrentUser.OpenSubKey(@"Software\Hewlett-Packard\HPSF\Devices\" + deviceSerial);
                }
                if (key != null)
                {
                    string[] valueNames = key.GetValueNames();
                    string inkLevels = string.Empty;
                    int index = 0;
        
                    foreach (string valueName in valueNames)
                    {
                        if (valueName.ToLower().Contains("ink_") || valueName.ToLower().Contains("toner_") || valueName.ToLower().Contains("inkcartridge_"))
                        {
                            string level = getValueFromDevice(key, valueName);
                            if (level.Contains(":"))
                            {
                                // Example: the value Ink_Cyan = "50:C1" becomes
                                // "s[0]=CYAN,C1,50&". NAME is everything after the first
                                // underscore, upper-cased, and only the first two ':'-separated
                                // parts are used.
                                inkLevels = inkLevels + "s[" + index + "]=" + valueName.Substring(valueName.IndexOf('_') + 1).ToUpper() + "," + level.Split(new char[] { ':' })[1] + "," + level.Split(new char[] { ':' })[0] + "&";
                                index++;
                            }
                        }
                    }
                    // Drops the trailing '&' and all spaces. With no accepted values the string is
                    // empty and Substring(0, -1) throws; the catch then returns an empty string,
                    // as it also does when the key is missing.
                    return inkLevels.Substring(0, inkLevels.Length - 1).Replace(" ", "");
                }
            }
            catch (Exception exception)
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Excpetion in getInkLevels!!  " + exception.Message);
            }
            return "";
        }

        /// <summary>
        /// Returns the pCount value of the device key, trying the machine key first and the
        /// per-user key second. A missing value gives an empty string; a non-string value fails the
        /// cast, is caught, and also gives an empty string.
        /// </summary>
        public static string getPCount(string deviceSerial = "")
        {
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("*** start getPCount for " + deviceSerial + " ***");

            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport\Devices\" + deviceSerial);
                if (key == null)
                {
                    key = Registry.CurrentUser.OpenSubKey(@"Software\Hewlett-Packard\HPSF\Devices\" + deviceSerial);
                }
                if (key != null)
                {
                    return (string)key.GetValue("pCount", string.Empty);
                }
            }
            catch (Exception exception)
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Excpetion in getPCount!!  " + exception.Message);
            }
            return "";
        }

        /// <summary>
        /// Gathers the eight product fields that launchURL needs, in the order of the returned
        /// array. For another device, meaning a serial different from the Devices key's
        /// SerialNumber, the product number, line code and group come from that device's own keys.
        /// The current PC instead gets a system ID and can fall back to WMI for its SKU.
        /// </summary>
        public static string[] getProductInfo(string deviceSerial = "")
        {
            string productNumber = string.Empty;
            string productLineCode = string.Empty;
            // The letter code is read first and is always returned at index 2. It also replaces
            // the line code when no product number is found.
            string letterCode = ProductLine2LetterCode;
            string wsd = string.Empty;
            string ced = string.Empty;
            string wed = string.Empty;
            string productLineGroup = string.Empty;
            string sysID = string.Empty;
            bool isCurrentPC = true;

            // Only in debug mode, a SimulateSKU value chosen by getSimulateProdNumFromReg seeds
            // the product number.
            if (DebugLog.IsDebug)
            {
                string simulateProdNum = getSimulateProdNumFromReg(deviceSerial);
                if (!string.IsNullOrEmpty(simulateProdNum))
                {
                    productNumber = simulateProdNum;
                }
            }

            RegistryKey devicesKey = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport\Devices");
            // This is the current PC's serial. It is empty when the Devices key is missing, and in
            // that case the device-specific branch below is skipped.
            string currentSerial = (devicesKey == null) ? string.Empty : (string)devicesKey.GetValue("SerialNumber", string.Empty);
            if ((deviceSerial != string.Empty) && (devicesKey != null))
            {
                if (DebugLog.IsDebug)
                {
                    DebugLog.LogDebugMessage("Check Serial Number, if it's from current PC or not");
                    DebugLog.LogDebugMessage("Cuurent PC : " + currentSerial);
                    DebugLog.LogDebugMessage("deviceSerial : " + deviceSerial);
                }

                // The per-device keys are read only when the serial belongs to another device.
                // Each field tries the machine key first and falls back to the per-user key only
                // if the machine key gave nothing.
                if (currentSerial != deviceSerial)
                {
                    RegistryKey deviceKey = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport\Devices\" + deviceSerial);
                    RegistryKey userDeviceKey = Registry.CurrentUser.OpenSubKey(@"Software\Hewlett-Packard\HPSF\Devices\" + deviceSerial);
                    if (deviceKey != null)
                    {
                        productNumber = (string)deviceKey.GetValue("ProductNumber", string.Empty);
                    }
                    if ((productNumber == string.Empty) && (userDeviceKey != null))
                    {
                        productNumber = (string)userDeviceKey.GetValue("ProductNumber", string.Empty);
                    }
                    // Quotes are stripped and lengths are capped: the product number at 8
                    // characters and the line code at 2; e.g. "'ABC123XYZ'" becomes "ABC123XY".
                    productNumber = productNumber.Replace("'", string.Empty);
                    if (productNumber.Length > 8)
                    {
                        productNumber = productNumber.Substring(0, 8);
                    }
                    if (deviceKey != null)
                    {
                        productLineCode = (string)deviceKey.GetValue("ProductLineCode", string.Empty);
                    }
                    if ((productLineCode == string.Empty) && (userDeviceKey != null))
                    {
                        productLineCode = (string)userDeviceKey.GetValue("ProductLineCode", string.Empty);
                    }
                    productLineCode = productLineCode.Replace("'", string.Empty);
                    if (productLineCode.Length > 2)
                    {
                        productLineCode = productLineCode.Substring(0, 2);
                    }
                    if (deviceKey != null)
                    {
                        productLineGroup = (string)deviceKey.GetValue("ProductLineGroup", string.Empty);
                    }
                    if ((productLineGroup == string.Empty) && (userDeviceKey != null))
                    {
                        productLineGroup = (string)userDeviceKey.GetValue("ProductLineGroup", string.Empty);
                    }
                    isCurrentPC = false;
                }
            }
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("warranty path : Software\\" +
                    set64BitPath() + "Hewlett-Packard\\HPActiveSupport\\HPSF\\Warranty" +
                    ((deviceSerial == string.Empty) || (currentSerial == deviceSerial) ? string.Empty : ("\\" + deviceSerial)));

            // Warranty dates come from the Warranty key itself for the current PC or when no
            // serial is given, and otherwise from a subkey named after the device's serial.
            RegistryKey warrantyKey = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport\HPSF\Warranty" + ((deviceSerial == string.Empty) || (currentSerial == deviceSerial) ? string.Empty : ("\\" + deviceSerial)));
            if (warrantyKey != null)
            {
                wsd = (string)warrantyKey.GetValue("WSD", string.Empty);
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("wsd : " + wsd);

                // Each date must pass IsValidWSDStr or it is cleared, so launchURL only ever sends
                // dates of eight digits.
                if (!IsValidWSDStr(wsd))
                {
                    wsd = string.Empty;
                }
                wed = (string)warrantyKey.GetValue("WED", string.Empty);
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("wed : " + wed);

                if (!IsValidWSDStr(wed))
                {
                    wed = string.Empty;
                }
                ced = (string)warrantyKey.GetValue("CED", string.Empty);
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("ced : " + ced);

                if (!IsValidWSDStr(ced))
                {
                    ced = string.Empty;
                }
            }
            else
            {
                // If the machine warranty key is missing, the per-user device key is tried, with
                // the same validation applied to each date.
                warrantyKey = Registry.CurrentUser.OpenSubKey(@"Software\Hewlett-Packard\HPSF\Devices\" + deviceSerial);
                if (warrantyKey != null)
                {
                    wsd = (string)warrantyKey.GetValue("WSD", string.Empty);
                    if (!IsValidWSDStr(wsd))
                    {
                        wsd = string.Empty;
                    }
                    wed = (string)warrantyKey.GetValue("WED", string.Empty);
                    if (!IsValidWSDStr(wed))
                    {
                        wed = string.Empty;
                    }
                    ced = (string)warrantyKey.GetValue("CED", string.Empty);
                    if (!IsValidWSDStr(ced))
                    {
                        ced = string.Empty;
                    }
                }
            }
            // sysID is still empty at this point, so this block runs exactly for the current PC. A
            // simulated ID takes priority over the stored SysID.
            if ((sysID == string.Empty) && isCurrentPC)
            {
                sysID = getSimulateSysID();

                RegistryKey supportKey = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport");
                if ((sysID == string.Empty) && (supportKey != null))
                {
                    sysID = (string)supportKey.GetValue("SysID", string.Empty);
                }
            }
            // With no product number from simulation or from the device keys, the SKU is read from
            // WMI's MS_SystemInformation and the line code becomes the letter code. Only the first
            // instance is used. If wmiCall returns null, the foreach throws and the empty catch
            // leaves the product number empty.
            if (productNumber == string.Empty)
            {
                productLineCode = letterCode;
                try
                {
                    foreach (ManagementObject instance in wmiCall("wmi", "Select * from MS_SystemInformation"))
                    {
                        productNumber = instance["SystemSKU"].ToString();
                        break;
                    }
                }
                catch
                {
                }
            }
            return new string[] { productNumber, productLineCode, letterCode, wsd, productLineGroup, sysID, ced, wed };
        }

        /// <summary>
        /// Returns the SimulateSysID value from the test key, or an empty string when the key or
        /// value is missing or reading fails.
        /// </summary>
        private static string getSimulateSysID()
        {
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("*** start getSimulateSysID ***");

            string str = string.Empty;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPSATest");
                if (key != null)
                {
                    str = (string)key.GetValue("SimulateSysID", string.Empty);
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("SimulateSysID : " + str);

                }
            }
            catch
            {
            }
            return str;
        }

        /// <summary>
        /// Accepts eight-character date strings shaped yyyyMMdd: the year, month and day parts must
        /// each be numeric per Information.IsNumeric, and the year must fall between 2000 and 2059.
        /// "20240115" passes, "19991231" fails on the year, and "2024-1-1" fails on length. A null
        /// input throws inside the try and returns false.
        /// </summary>
        public static bool IsValidWSDStr(string dateStr)
        {
            try
            {
                if (dateStr.Length != 8)
                {
                    return false;
                }
                string year = dateStr.Substring(0, 4);
                string month = dateStr.Substring(4, 2);
                string day = dateStr.Substring(6);
                if (!(Information.IsNumeric(year) && Information.IsNumeric(month) && Information.IsNumeric(day)))
                {
                    return false;
                }
                int yearNumber = Convert.ToInt32(year);
                if ((yearNumber < 2000) || (yearNumber > 2059))
                {
                    return false;
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Reads the support software's Version to choose where the PC serial lives: major 7 uses
        /// the warranty-checker key, major 8 the Devices key, and any other major the support root
        /// key. In that key a SimulateSerial value wins, then its SerialNumber, then the support
        /// root's SerialNumber. An empty or malformed version makes the Version constructor throw,
        /// and the catch returns an empty serial.
        /// </summary>
        public static string getSystemSerialNumber()
        {
            string serialNumber = string.Empty;
            try
            {
                string version = string.Empty;
                string name;

                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Start Getting HPSA Version to select the right path for SerialNumber Regsitry");

                // This method uses the registry-based Set64BitPath for its paths, while most
                // helpers use the file-system check in set64BitPath.
                name = @"Software\" + Set64BitPath() + @"Hewlett-Packard\HPActiveSupport";
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(name))
                {
                    if (key != null)
                    {
                        version = (string)key.GetValue("Version");
                    }
                    else
                    {
                        version = string.Empty;
                    }
                }
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("HPSA Version : " + version);

                int major = new Version(version).Major;
                if (major == 7)
                {
                    name = @"SOFTWARE\" + Set64BitPath() + @"Hewlett-Packard\HPWarrantyChecker";
                }
                else if (major == 8)
                {
                    name = @"SOFTWARE\" + Set64BitPath() + @"Hewlett-Packard\HPActiveSupport\Devices";
                }
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Path according to HPSA Version : " + name );

                using (RegistryKey key2 = Registry.LocalMachine.OpenSubKey(name))
                {
                    if (key2 != null)
                    {
                        if (DebugLog.IsDebug)
                            DebugLog.LogDebugMessage("Checking for SimulateSerial");

                        serialNumber = (string)key2.GetValue("SimulateSerial", "");
                    }
                }

                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("SimulateSerial : " + serialNumber);

                if (string.IsNullOrEmpty(serialNumber))
                {
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("SimulateSerial is Empty, checking for the real SerialNumber");

                    // If no key exists at the chosen path, OpenSubKey returns null, the GetValue
                    // call throws, and the catch leaves the serial empty. The second branch passes
                    // a default of "" to GetValue, so an absent value yields an empty string
                    // rather than null.
                    if (Registry.LocalMachine.OpenSubKey(name).GetValue("SerialNumber") != null)
                    {
                        serialNumber = (string)Registry.LocalMachine.OpenSubKey(name).GetValue("SerialNumber");
                        if (DebugLog.IsDebug)
                            DebugLog.LogDebugMessage("Actual Value : " + serialNumber);

                    }
                    else if (Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport").GetValue("SerialNumber", "") != null)
                    {
                        serialNumber = (string)Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport").GetValue("SerialNumber", "");
                        if (DebugLog.IsDebug)
                        {
                            DebugLog.LogDebugMessage("SerialNumber was checked under this path : Software\\" + set64BitPath() + "Hewlett-Packard\\HPActiveSupport");
                            DebugLog.LogDebugMessage("Actual Value : " + serialNumber);
                        }
                    }
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage(" SerialNumber  = " + serialNumber);
                }
            }
            catch (Exception exception)
            {
                if (DebugLog.IsDebug)
                    DebugLog.LogDebugMessage("Exception in getSystemSerialNumber:" + exception.Message);
            }
            return serialNumber;
        }

        /// <summary>
        /// Keeps the text before the first '(' and escapes spaces and '#'; null or empty input
        /// gives an empty string. Example: "Model X (2)" becomes "Model%20X%20".
        /// </summary>
        private static string convert(string str)
        {
            if ((str != null) && !str.Equals(""))
            {
                int index = str.IndexOf("(");
                if (index >= 0)
                {
                    str = str.Substring(0, index);
                }
                str = str.Replace(" ", "%20");
                str = str.Replace("#", "%23");
                return str;
            }
            return "";
        }

        /// <summary>
        /// A test_lang value in the support key's locale subkey overrides the locale from
        /// LangCountry.GetLangCountryCode, unless that value is empty or "False". A missing key
        /// also leads to LangCountry, and any exception yields en-US.
        /// </summary>
        internal static string getLocale()
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport\HPHC");
                string str = (key == null) ? string.Empty : (string)key.GetValue("test_lang", "");
                if ((str == "") || (str == "False"))
                {
                    LangCountry country = new LangCountry();
                    str = country.GetLangCountryCode();
                }
                return str;
            }
            catch (Exception)
            {
                return "en-US";
            }
        }

        /// <summary>
        /// Runs a WMI query against root\&lt;svr&gt; on the local machine. A null result means
        /// building the scope or running Get failed, and callers have to handle that.
        /// </summary>
        public static ManagementObjectCollection wmiCall(string svr, string query)
        {
            try
            {
                ManagementScope scope = new ManagementScope(@"\\localhost\root\" + svr);
                ObjectQuery objectQuery = new ObjectQuery(query);
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, objectQuery);
                return searcher.Get();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Cuts the input at each special character in turn, which leaves the text before the
        /// earliest one. Example: "X1 Y?Z" loses "?Z" on the '?' pass and " Y" on the space pass,
        /// giving "X1". A null input throws.
        /// </summary>
        public static string editedProdNum(string inValue)
        {
            string[] specialCharacters = new string[] { "?", "=", "&", "+", " ", "#" };
            for (int i = 0; i < specialCharacters.Length; i++)
            {
                int index = inValue.IndexOf(specialCharacters[i]);
                if (index >= 0)
                {
                    inValue = inValue.Substring(0, index);
                }
            }
            return inValue;
        }

        /// <summary>
        /// True only when the test key's debug value is the string "true". A missing key makes the
        /// call on the null key throw, and the catch returns false.
        /// </summary>
        public static bool GetTestModeSetting()
        {
            bool flag = false;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPSATest");
                if ((key.GetValue("debug") != null) && ((string)key.GetValue("debug") == "true"))
                {
                    flag = true;
                }
                return flag;
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }


        /// <summary>
        /// Chooses the device the same way getProductInfo does. If the serial equals the Devices
        /// key's SerialNumber (including both being empty), SimulateSKU is read from the Devices
        /// key itself. Any other serial reads it from the device's machine key and then from its
        /// per-user key. The result has quotes removed and is capped at 8 characters; a missing
        /// Devices key or any error gives an empty string.
        /// </summary>
        private static string getSimulateProdNumFromReg(string deviceSerial)
        {
            if (DebugLog.IsDebug)
                DebugLog.LogDebugMessage("*** start getSimulateProdNumFromReg ***");

            string simulatedSku = string.Empty;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport\Devices");
                if (key != null)
                {
                    string currentSerial = (string)key.GetValue("SerialNumber", string.Empty);
                    if (DebugLog.IsDebug)
                    {
                        DebugLog.LogDebugMessage("Check Serial Number, if it's from current PC or not");
                        DebugLog.LogDebugMessage("Cuurent PC : " + currentSerial);
                        DebugLog.LogDebugMessage("deviceSerial : " + deviceSerial);
                    }
                    if (currentSerial != deviceSerial)
                    {
                        RegistryKey deviceKey = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport\Devices\" + deviceSerial);
                        RegistryKey userDeviceKey = Registry.CurrentUser.OpenSubKey(@"Software\Hewlett-Packard\HPSF\Devices\" + deviceSerial);
                        if (deviceKey != null)
                        {
                            simulatedSku = (string)deviceKey.GetValue("SimulateSKU", string.Empty);
                        }
                        if ((simulatedSku == string.Empty) && (userDeviceKey != null))
                        {
                            simulatedSku = (string)userDeviceKey.GetValue("SimulateSKU", string.Empty);
                        }
                    }
                    else
                    {
                        simulatedSku = (string)key.GetValue("SimulateSKU", string.Empty);
                    }
                    simulatedSku = simulatedSku.Replace("'", string.Empty);
                    if (simulatedSku.Length > 8)
                    {
                        simulatedSku = simulatedSku.Substring(0, 8);
                    }
                }
            }
            catch
            {
            }
            return simulatedSku;
        }
        /// <summary>
        /// Returns the TestRedirectorURL value only when its host ends with the expected support
        /// suffix. Otherwise, and when the key or value is missing, it returns an empty string.
        /// </summary>
        private static string getTestRedirectorURL()
        {
            string testURL = string.Empty;

            try
            {
                testURL = (string)Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport").GetValue("TestRedirectorURL", "");

                int hostStart = testURL.IndexOf("//") + 2;
                int hostEnd = testURL.IndexOf("/", hostStart);
                if (hostEnd < 0)
                {
                    hostEnd = testURL.Length;
                }
                if (!testURL.Substring(hostStart, hostEnd - hostStart).EndsWith(".support.example"))
                {
                    testURL = string.Empty;
                }
            }
            catch
            {
                testURL = string.Empty;
            }
            return testURL;
        }

        /// <summary>
        /// Returns "Wow6432Node\" when Is64BitSystem is true, which turns paths into
        /// Software\Wow6432Node\..., the 32-bit registry view. On 32-bit Windows it returns an
        /// empty string.
        /// </summary>
        public static string set64BitPath()
        {
            if (!Is64BitSystem)
            {
                return string.Empty;
            }
            return @"Wow6432Node" + "\\";
        }

        /// <summary>
        /// Decides by checking for notepad.exe in the SysWOW64 folder under the system drive's
        /// Windows folder; that folder exists only on 64-bit Windows. The file check runs again on
        /// every access.
        /// </summary>
        public static bool Is64BitSystem
        {
            get
            {
                return (Environment.SystemDirectory != string.Empty) && File.Exists(Path.GetPathRoot(Environment.SystemDirectory) + @"Windows\syswow64\notepad.exe");
            }
        }

        /// <summary>
        /// Returns the raw test_lang text from the same subkey that getLocale reads. A missing key
        /// or value throws inside the try and gives an empty string.
        /// </summary>
        private static string getTestLanguage()
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport\HPHC");
                string str = key.GetValue("test_lang").ToString();
                key.Close();
                return str;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Reads Simulatelocale with quotes removed and keeps it only when it is exactly five
        /// characters long, like "fr-FR". A wrong length gives an empty string, a missing key or
        /// value gives "False", and launchURL treats both as no override.
        /// </summary>
        private static string getTestLocale()
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport");
                string str = key.GetValue("Simulatelocale").ToString();
                str = str.Replace("'", string.Empty);
                if (str.Length != 5)
                {
                    str = string.Empty;
                }
                key.Close();
                return str;
            }
            catch
            {
                return "False";
            }
        }
        /// <summary>
        /// Returns the Country value from the support key's framework subkey when it is exactly two
        /// characters long. Any other length, or a missing key or value, gives an empty string, and
        /// launchURL then keeps the locale's country.
        /// </summary>
        private static string getHPSFCountry()
        {
            string str = "";
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + set64BitPath() + @"Hewlett-Packard\HPActiveSupport\HPSF");
                str = key.GetValue("Country").ToString();
                if (str.Length != 2)
                {
                    str = string.Empty;
                }
                key.Close();
            }
            catch
            {
            }
            return str;
        }

        /// <summary>
        /// Reverses a fixed set of percent escapes. Matching is case-sensitive, so lowercase "%3d"
        /// decodes but "%3D" does not, and "%5C%5C" becomes a single backslash. Example:
        /// "a%20b%3dc" becomes "a b=c".
        /// </summary>
        public static string decodeString(string inValue)
        {
            inValue = inValue.Replace("%5C%5C", @"\");
            inValue = inValue.Replace("%20", " ");
            inValue = inValue.Replace("%3f", "?");
            inValue = inValue.Replace("%3d", "=");
            inValue = inValue.Replace("%26", "&");
            inValue = inValue.Replace("%2b", "+");
            inValue = inValue.Replace("%23", "#");
            inValue = inValue.Replace("%5d", "]");
            inValue = inValue.Replace("%5b", "[");
            inValue = inValue.Replace("%2c", ",");
            return inValue;
        }
        /// <summary>
        /// Escapes nine characters using lowercase hex, matching decodeString's table; '%' itself
        /// and backslashes are left unchanged. Because no replacement targets '%' or a hex digit,
        /// earlier escapes are never escaped again: "a b=c" becomes "a%20b%3dc".
        /// </summary>
        public static string encodeURL(string inValue)
        {
            inValue = inValue.Replace("?", "%3f");
            inValue = inValue.Replace("=", "%3d");
            inValue = inValue.Replace("&", "%26");
            inValue = inValue.Replace("+", "%2b");
            inValue = inValue.Replace(" ", "%20");
            inValue = inValue.Replace("#", "%23");
            inValue = inValue.Replace("]", "%5d");
            inValue = inValue.Replace("[", "%5b");
            inValue = inValue.Replace(",", "%2c");
            return inValue;
        }

        /// <summary>
        /// Returns the last two characters of the support key's ProductLine value when that value
        /// has at least 11 characters; e.g. an 11-character value ending in 6U gives "6U". Shorter
        /// non-empty text gives ^4, an empty or missing value ^3, a missing key ^2, and an
        /// exception ^1. None of these codes appear in launchURL's switch, so all of them map to
        /// NHP.
        /// </summary>
        public static string ProductLine2LetterCode
        {
            get
            {
                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + Set64BitPath() + @"Hewlett-Packard\HPActiveSupport");
                    if (key != null)
                    {
                        string input = (string)key.GetValue("ProductLine", "");
                        if (!string.IsNullOrEmpty(input))
                        {
                            if (input.Length >= 11)
                            {
                                return input.Substring(input.Length - 2, 2);
                            }
                            return "^4";
                        }
                        return "^3";
                    }
                    return "^2";
                }
                catch (Exception exception)
                {
                    if (DebugLog.IsDebug)
                        DebugLog.LogDebugMessage("Exception in ProductLine2LetterCode method:" + exception.Message);

                    return "^1";
                }
            }
        }

        /// <summary>
        /// Returns "Wow6432Node\" only when the support key exists under Wow6432Node and has a
        /// Version value. The result therefore follows where the support software registered, not
        /// the bitness of the OS. Any error gives an empty string.
        /// </summary>
        public static string Set64BitPath()
        {
            try
            {
                string str = "";
                if ((Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Hewlett-Packard\HPActiveSupport") != null) && (Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Hewlett-Packard\HPActiveSupport").GetValue("Version", null) != null))
                {
                    str = @"Wow6432Node" + "\\";
                }
                return str;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// A 64-bit process (8-byte IntPtr), or a 32-bit process on 64-bit Windows (which has
        /// PROCESSOR_ARCHITEW6432 set), gets ProgramFiles(x86). Any other process gets
        /// ProgramFiles.
        /// </summary>
        public static string ProgramFilesx86()
        {
            if ((8 == IntPtr.Size) || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")))
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
            return Environment.GetEnvironmentVariable("ProgramFiles");
        }

    }
}
