/*
 * Runs ZalmeRa end to end on sandboxed machines and checks the redirect URL it logs. Each test
 * builds a PC with Pc(), which records the Machine so that Dispose deletes its folder. Tests
 * change registry keys, then call Start with a LANG and arguments in either protocol form
 * (ZalmeRa:name=value&...) or switch form (flags, then next URL, then context). They compare the
 * whole URL or pieces of its query. Set replaces every value of a key, so a test that re-sets
 * Support has to restate Version and any other value it still needs.
 */
namespace ZalmeRa.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Xunit;

    public class ZalmeRaTests : IDisposable
    {
        private const string Support = @"HKLM\Software\Hewlett-Packard\HPActiveSupport";
        private const string Devices = Support + @"\Devices";
        private const string Warranty = Support + @"\HPSF\Warranty";
        /// <summary>
        /// Expected start of every URL unless an accepted TestRedirectorURL replaces it.
        /// </summary>
        private const string Site = "https://redirector.support.example/Common/cpcRedirectorPage.asp";
        private readonly List<Machine> machines = new List<Machine>();

        public void Dispose()
        {
            foreach (Machine machine in machines)
            {
                // Recursive delete removes the registry, home and logs with the folder.
                Directory.Delete(machine.Root, true);
            }
        }

        // This PC as HP Support Assistant 8 leaves it, in test mode.
        private Machine Pc()
        {
            Machine pc = new Machine();
            machines.Add(pc);
            // These values are expected to yield GBU=BNB and PL=6U, plus SysId=8549.
            pc.Set(Support, "Version", "8.0.0", "ProductLine", "HP EliteBook 6U", "SysID", "8549");
            // The quoted 12-character serial is expected as SerialNumber=5CD1234ABC, quotes
            // removed and cut to ten characters. The SKU is expected as Model=2X7T8EA, cut at the
            // #.
            pc.Set(Devices, "SerialNumber", "'5CD1234ABCDE'", "SimulateSKU", "2X7T8EA#ABD");
            pc.Set(Warranty, "WSD", "20240115", "WED", "20270114", "CED", "20260114");
            // With test_lang False, HPHC does not decide the locale.
            pc.Set(Support + @"\HPHC", "test_lang", "False");
            return pc;
        }

        [Fact]
        public void ProtocolFormSendsThisPcAndTheNextUrl()
        {
            Machine pc = Pc();
            // nextURL is percent-encoded and holds %localeID% and %PROD_NUM%; bogus=1 and nosign
            // are unknown names, which is what produces the input-parameter warning checked below.
            string url = pc.Start("en_US.UTF-8", "ZalmeRa:nextURL=http%3A%2F%2Fwww.example.com%2F%25localeID%25%2F%25PROD_NUM%25%3Fa%3D1%26b%3D2&context=Support&sn=true&wsd=true&bogus=1&nosign&");
            // The placeholders are expected as en-US and 2X7T8EA, and the next URL is re-encoded
            // with lower-case hex. The query keeps a fixed order with Brand left empty.
            Assert.Equal(Site + "?Brand=&Model=2X7T8EA&SysId=8549&SerialNumber=5CD1234ABC&wsd=20240115&Country=US&Lang=en&ContextInfo=Support&Source=HPSA&GBU=BNB&PL=6U&NextURL=http%3a%2f%2fwww.example.com%2fen-US%2f2X7T8EA%3fa%3d1%26b%3d2", url);
            Assert.Contains("There is a problem with the input parameters submitted!!", pc.Read("ZalmeRa.log"));
        }

        [Fact]
        public void SwitchFormSendsThePrinterWithItsWarranty()
        {
            Machine pc = Pc();
            pc.Set(Devices + @"\CN4A1B2C3D", "ProductNumber", "F6U64A#B1H", "ProductLineCode", "4S", "ProductLineGroup", "IPG", "pCount", "1532");
            pc.Set(Warranty + @"\CN4A1B2C3D", "WSD", "20230301");
            // /device: picks the printer's key. Its F6U64A#B1H gives Model=F6U64A, and PL and GBU
            // come from the printer. No SysId is expected in this form.
            string url = pc.Start("en_US.UTF-8", "/pcount", "/sn", "/wsd", "/device:CN4A1B2C3D", "http://www.example.com/help", "ExtendWarranty");
            Assert.Equal(Site + "?Brand=&Model=F6U64A&SerialNumber=CN4A1B2C3D&wsd=20230301&Country=US&Lang=en&ContextInfo=ExtendWarranty&Source=HPSA&GBU=IPG&PL=4S&PCount=1532&NextURL=http%3a%2f%2fwww.example.com%2fhelp", url);
        }

        [Fact]
        public void WarrantyContextsSendSerialAndDatesWithEndDatesOnlyForEmea()
        {
            Machine pc = Pc();
            foreach (string context in new[] { "ExtendWarranty", "WarrantyMsg", "SvcCoverage" })
            {
                // The warranty contexts send serial and wsd without /sn or /wsd; under de_DE, wed
                // and ced follow too.
                Assert.Contains("&SerialNumber=5CD1234ABC&wsd=20240115&wed=20270114&ced=20260114&Country=DE&", pc.Start("de_DE.UTF-8", "http://www.example.com", context));
            }
            // Under en_US the end dates are left out.
            Assert.Contains("&SerialNumber=5CD1234ABC&wsd=20240115&Country=US&", pc.Start("en_US.UTF-8", "http://www.example.com", "ExtendWarranty"));
            // The Support context sends end dates only when asked by /wed and /ced, and no serial
            // without /sn.
            Assert.Contains("&SysId=8549&wed=20270114&ced=20260114&Country=DE&", pc.Start("de_DE.UTF-8", "/wed", "/ced", "http://www.example.com", "Support"));
        }

        [Fact]
        public void WarrantyDatesOtherThanYyyymmddFrom2000To2059AreDropped()
        {
            Machine pc = Pc();
            // A five-digit date, letters and a year before 2000 are each dropped.
            pc.Set(Warranty, "WSD", "20241", "WED", "2024ab01", "CED", "19991231");
            Assert.Contains("&SerialNumber=5CD1234ABC&Country=DE&", pc.Start("de_DE.UTF-8", "http://www.example.com", "ExtendWarranty"));
            // 20600101 is past the range and dropped, while both bounds, 20000101 and 20591231,
            // are kept.
            pc.Set(Warranty, "WSD", "20600101", "WED", "20000101", "CED", "20591231");
            Assert.Contains("&SerialNumber=5CD1234ABC&wed=20000101&ced=20591231&Country=DE&", pc.Start("de_DE.UTF-8", "http://www.example.com", "ExtendWarranty"));
        }

        [Fact]
        public void PrinterKeptByTheMachineOrTheUserSendsModelLineGroupPageCountAndInk()
        {
            Machine pc = Pc();
            // 'CZ99123ABCD' is expected as Model=CZ99123A and 4SX as PL=4S. Each ink_ or toner_
            // value part:level becomes NAME,level,part, for example CH561E:40 becomes
            // BLACK,40,CH561E, indexed s[0], s[1] and joined with & before encoding.
            string[] printer = { "ProductNumber", "'CZ99123ABCD'", "ProductLineCode", "4SX", "ProductLineGroup", "IPG", "pCount", "1532", "ink_black", "CH561E:40", "toner_cyan", "CF401A:75" };
            pc.Set(Devices + @"\CN11111111", printer);
            // The same printer kept under HKCU is expected to give the same URL.
            pc.Set(@"HKCU\Software\Hewlett-Packard\HPSF\Devices\CN22222222", printer);
            foreach (string serial in new[] { "CN11111111", "CN22222222" })
            {
                Assert.StartsWith(Site + "?Brand=&Model=CZ99123A&Country=US&Lang=en&ContextInfo=Support&Source=HPSA&GBU=IPG&PL=4S&PCount=1532&InkLevels=s%5b0%5d%3dBLACK%2c40%2cCH561E%26s%5b1%5d%3dCYAN%2c75%2cCF401A&NextURL=",
                    pc.Start("en_US.UTF-8", "/pcount", "/inklevels", "/device:" + serial, "http://www.example.com", "Support"));
            }
            // A printer with no ProductLineGroup is expected to take BNB, the GBU of this PC's
            // line.
            pc.Set(Devices + @"\CN33333333", "ProductNumber", "F6U64A");
            Assert.Contains("&GBU=BNB&", pc.Start("en_US.UTF-8", "/device:CN33333333", "http://www.example.com", "Support"));
            pc.Set(Devices + @"\CN33333333", "ProductNumber", "F6U64A", "ProductLineGroup", "PRN");
            Assert.Contains("&GBU=PRN&", pc.Start("en_US.UTF-8", "/device:CN33333333", "http://www.example.com", "Support"));
            // The device key still names PRN, yet NHP is expected once the PC's product line is
            // one the table does not know.
            pc.Set(Support, "Version", "8.0.0", "ProductLine", "HP Notebook ZZ");
            Assert.Contains("&GBU=NHP&", pc.Start("en_US.UTF-8", "/device:CN33333333", "http://www.example.com", "Support"));
        }

        [Fact]
        public void ThisPcSendsItsProductLineCodeAndTheGbuThatTheTableGivesIt()
        {
            Machine pc = Pc();
            // Pairs of ProductLine and expected fragment. A known two-character code after the
            // model name gives its GBU; an unknown code ZZ is still sent as PL but with NHP. The
            // last two rows expect PL=^4 and PL=^3 with NHP.
            string[] linesAndExpected =
            {
                "HP EliteBook 6U", "&GBU=BNB&PL=6U&",
                "HP Notebook 21", "&GBU=NPC&PL=21&",
                "HP Pavilion 1M", "&GBU=CPC&PL=1M&",
                "HP ProDesk 5U", "&GBU=BPC&PL=5U&",
                "HP Notebook ZZ", "&GBU=NHP&PL=ZZ&",
                "HP 6U", "&GBU=NHP&PL=^4&",
                string.Empty, "&GBU=NHP&PL=^3&",
            };
            for (int i = 0; i < linesAndExpected.Length; i += 2)
            {
                pc.Set(Support, "Version", "8.0.0", "ProductLine", linesAndExpected[i]);
                Assert.Contains(linesAndExpected[i + 1], pc.Start("en_US.UTF-8", "http://www.example.com", "Support"));
            }
        }

        [Fact]
        public void SerialNumberIsReadWhereTheHpsaVersionKeepsIt()
        {
            Machine pc = Pc();
            // At version 8.0.0, SimulateSerial is expected to win over SerialNumber.
            pc.Set(Devices, "SerialNumber", "5CD1234ABC", "SimulateSerial", "5CDSIMUL01", "SimulateSKU", "2X7T8EA");
            Assert.Contains("&SerialNumber=5CDSIMUL01&", pc.Start("en_US.UTF-8", "/sn", "http://www.example.com", "Support"));
            // At version 7.1.0, the serial is expected from the HPWarrantyChecker key instead.
            pc.Set(Support, "Version", "7.1.0", "ProductLine", "HP EliteBook 6U");
            pc.Set(@"HKLM\Software\Hewlett-Packard\HPWarrantyChecker", "SerialNumber", "5CD7777777");
            Assert.Contains("&SerialNumber=5CD7777777&", pc.Start("en_US.UTF-8", "/sn", "http://www.example.com", "Support"));
        }

        [Fact]
        public void LocaleIsTheOsCultureUnlessHphcOrTheHpsfCountrySetIt()
        {
            Machine pc = Pc();
            Assert.Contains("&Country=FR&Lang=fr&", pc.Start("fr_FR.UTF-8", "http://www.example.com", "Support"));
            pc.Set(Support + @"\HPSF", "Country", "CH");
            // The HPSF Country is expected only with /useccc, and only the country changes.
            Assert.Contains("&Country=CH&Lang=fr&", pc.Start("fr_FR.UTF-8", "/useccc", "http://www.example.com", "Support"));
            // A test_lang locale overrides the OS culture without any flag.
            pc.Set(Support + @"\HPHC", "test_lang", "de-AT");
            Assert.Contains("&Country=AT&Lang=de&", pc.Start("fr_FR.UTF-8", "http://www.example.com", "Support"));
            // Deleting the whole HPHC key brings back the OS culture.
            Directory.Delete(Path.Combine(pc.Root, "reg", "LocalMachine", "software", "hewlett-packard", "hpactivesupport", "hphc"), true);
            Assert.Contains("&Country=FR&Lang=fr&", pc.Start("fr_FR.UTF-8", "http://www.example.com", "Support"));
        }

        [Fact]
        public void TestModeSettingsReplaceTheSiteSysIdAndLocale()
        {
            Machine pc = Pc();
            // Simulatelocale is quoted and is expected as Country=CA, Lang=fr despite en_US;
            // SimulateSysID in HPSATest is expected to replace 8549.
            pc.Set(Support, "Version", "8.0.0", "ProductLine", "HP EliteBook 6U", "SysID", "8549", "TestRedirectorURL", "https://itg.support.example/redirect.asp", "Simulatelocale", "'fr-CA'");
            pc.Set(@"HKLM\Software\Hewlett-Packard\HPSATest", "debug", "true", "SimulateSysID", "1234");
            string url = pc.Start("en_US.UTF-8", "http://www.example.com", "Support");
            Assert.StartsWith("https://itg.support.example/redirect.asp?Brand=&Model=2X7T8EA&SysId=1234&Country=CA&Lang=fr&", url);
            // A test URL on this other host is expected to be ignored in favour of Site.
            pc.Set(Support, "Version", "8.0.0", "TestRedirectorURL", "https://itg.example.com/redirect.asp");
            Assert.StartsWith(Site + "?", pc.Start("en_US.UTF-8", "http://www.example.com", "Support"));
            // With debug false, no log is written and Start gives null.
            pc.Set(@"HKLM\Software\Hewlett-Packard\HPSATest", "debug", "false");
            Assert.Null(pc.Start("en_US.UTF-8", "http://www.example.com", "Support"));
        }

        [Fact]
        public void LaunchFailureIsReportedAsAnHpsfException()
        {
            Machine pc = Pc();
            // The URL's launch fails in the sandbox, and the failure is expected in
            // HPSFExceptions.log under Root.
            pc.Start("en_US.UTF-8", "http://www.example.com", "Support");
            Assert.Contains("Severe Error System.ComponentModel.Win32Exception: Cannot find the specified file", pc.Read("HPSFExceptions.log"));
        }
    }
}
