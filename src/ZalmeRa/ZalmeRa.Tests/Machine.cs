/*
 * Gives each test its own sandboxed PC: a random folder under the temp path that holds a
 * file-based registry, a home folder and a temp folder. Set writes registry keys into it as
 * values.xml files. Start runs ZalmeRa.exe under mono with MONO_REGISTRY_PATH, HOME and TMPDIR
 * pointed into that folder, then reads the log left there to get the final URL. The constructor
 * turns on the HPSATest debug flag, so every run logs unless a test sets it otherwise. Root is
 * never deleted here; the owner must remove it.
 */
namespace ZalmeRa.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Security;
    using System.Text.RegularExpressions;

    // A PC of its own for each test: a Mono registry (HKLM and HKCU), a temp folder, and ZalmeRa.exe run under mono.
    internal sealed class Machine
    {
        /// <summary>
        /// The random name keeps concurrent tests apart; the folder itself is first created by the
        /// Set call in the constructor.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "zalmera-" + Path.GetRandomFileName());

        public Machine()
        {
            // With debug other than true, no log is left and Start returns null.
            Set(@"HKLM\Software\Hewlett-Packard\HPSATest", "debug", "true");
        }

        // Writes the key (HKLM\... or HKCU\...) with these string values, in place of any it had.
        public void Set(string key, params string[] namesAndValues)
        {
            // Both prefixes are five characters, so Substring(5) strips either; any key not under
            // HKLM goes to HKCU. Example: HKLM\Software\X becomes
            // Root/reg/LocalMachine/software/x/values.xml.
            string hive = key.StartsWith(@"HKLM\") ? @"reg\LocalMachine\" : @"home\.mono\registry\CurrentUser\";
            // The lower-cased path is what tests rely on when they delete a key's folder by hand.
            string folder = Path.Combine(Root, (hive + key.Substring(5).ToLower()).Replace('\\', Path.DirectorySeparatorChar));
            string xml = "<values>";
            // Takes name, value pairs; an odd count throws on the last name.
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                // Escaping keeps quotes, ampersands and angle brackets in names and values, such
                // as '5CD1234ABCDE', valid in the XML.
                xml += "<value name=\"" + SecurityElement.Escape(namesAndValues[i]) + "\" type=\"string\">" + SecurityElement.Escape(namesAndValues[i + 1]) + "</value>";
            }
            Directory.CreateDirectory(folder);
            // The file is overwritten, but subkeys live in child folders and survive.
            File.WriteAllText(Path.Combine(folder, "values.xml"), xml + "</values>");
        }

        // Starts ZalmeRa as a page or a shortcut would; returns the log's "Full url =", or null where nothing was logged.
        public string Start(string lang, params string[] args)
        {
            // Removes the previous run's log, so a run that logs nothing gives null rather than an
            // old URL.
            File.Delete(Path.Combine(Root, "ZalmeRa.log"));
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZalmeRa.exe") + "\" \"" + string.Join("\" \"", args) + "\"");
            info.UseShellExecute = false;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, "reg");
            info.EnvironmentVariables["HOME"] = Path.Combine(Root, "home");
            // Path.GetTempPath in the child resolves from TMPDIR, so the logs land in Root.
            info.EnvironmentVariables["TMPDIR"] = Root;
            info.EnvironmentVariables["LANG"] = lang;
            // LC_ALL would override LANG and decide the culture, so it is removed.
            info.EnvironmentVariables.Remove("LC_ALL");
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
            }
            // The dot stops at a line end, so only the first logged URL's line is taken; Trim
            // drops a trailing carriage return.
            Match url = Regex.Match(Read("ZalmeRa.log"), "Full url = (.*)");
            return url.Success ? url.Groups[1].Value.Trim() : null;
        }

        /// <summary>
        /// A missing file gives an empty string, so Contains assertions fail instead of throwing.
        /// </summary>
        public string Read(string file)
        {
            string path = Path.Combine(Root, file);
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }
    }
}
