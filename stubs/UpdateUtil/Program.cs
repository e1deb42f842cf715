// Stand-in for upd.exe, the update utility the server's Updates/Updateutil.cs starts: from the first
// update URL that answers it fetches the component's LastVersion file and, unless only a check is
// asked, the module files it names into the destination, and reports the result as the last line
// of Reports/checks.log in its own folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace UpdateUtil
{
    public static class Program
    {
        /// <summary>The file the server reads a component's modules from (its Resources.LastVersionFileName).</summary>
        private const string LastVersionFileName = "LastVersion.xml";

        private static readonly string[] Options = { "/component", "/action", "/destination", "/urls", "/dump", "/check", "/proxyserver", "/proxyport", "/proxyuser", "/proxypass" };

        public static async Task<int> Main(string[] args)
        {
            // Updateutil quotes no value, so a value is every word up to the next option.
            var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string option = null;
            foreach (string arg in args)
            {
                if (Options.Contains(arg, StringComparer.OrdinalIgnoreCase))
                    options[option = arg] = string.Empty;
                else if (option != null)
                    options[option] = (options[option] + " " + arg).Trim();
            }
            string Get(string name) => options.TryGetValue(name, out string value) ? value : string.Empty;

            string destination = Get("/destination"), current = null, error;
            try
            {
                string local = Path.Combine(destination, LastVersionFileName);
                current = File.Exists(local) ? VersionOf(File.ReadAllBytes(local)) : null;

                var handler = new HttpClientHandler { UseProxy = Get("/proxyserver") != string.Empty };
                if (handler.UseProxy)
                {
                    var proxy = new WebProxy(new UriBuilder(Get("/proxyserver")) { Port = int.Parse(Get("/proxyport")) }.Uri);
                    if (Get("/proxyuser") != string.Empty)
                        proxy.Credentials = new NetworkCredential(Get("/proxyuser"), Get("/proxypass"));
                    handler.Proxy = proxy;
                }

                using var http = new HttpClient(handler);
                var failures = new List<string>();
                // Updateutil joins the base URLs, each ending in '/', with ';' (and at times a space).
                foreach (string url in Get("/urls").Split(new[] { ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    byte[] lastVersion;
                    try
                    {
                        lastVersion = await http.GetByteArrayAsync(url + LastVersionFileName);
                    }
                    catch (Exception e)
                    {
                        failures.Add($"{url}: {e.Message}");
                        continue;
                    }

                    long size = lastVersion.Length;
                    if (!options.ContainsKey("/check"))
                    {
                        foreach (var module in XDocument.Load(new MemoryStream(lastVersion)).Descendants("Module"))
                        {
                            string name = (string)module.Attribute("Name");
                            byte[] data = await http.GetByteArrayAsync(url + name);
                            string path = Path.Combine(destination, name);
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            await File.WriteAllBytesAsync(path, data);
                            size += data.Length;
                        }
                        // The module list comes last, so it never names a file not yet there.
                        Directory.CreateDirectory(destination);
                        await File.WriteAllBytesAsync(Path.Combine(destination, LastVersionFileName), lastVersion);
                    }

                    // A check changes nothing, so its status stays Unknown.
                    Report(Get("/component"), options.ContainsKey("/check") ? "Unknown" : "Updated", null, (int)((size + 1023) / 1024), current, VersionOf(lastVersion));
                    return 0;
                }
                error = "No update URL answered: " + string.Join("; ", failures);
            }
            catch (Exception e)
            {
                error = e.Message;
            }

            Report(Get("/component"), "Failed", error, 0, current, null);
            return 1;
        }

        /// <summary>The highest module version a LastVersion file names.</summary>
        private static string VersionOf(byte[] lastVersion) =>
            XDocument.Load(new MemoryStream(lastVersion)).Descendants("Module").Select(m => (string)m.Attribute("Version"))
                .Where(v => Version.TryParse(v, out _)).OrderBy(Version.Parse).LastOrDefault();

        /// <summary>
        /// Appends the result line Updateutil reads: a time, then the result as JSON (status names
        /// are ComponentUpdateStatus members, the size is in KB).
        /// </summary>
        private static void Report(string component, string status, string error, int sizeKb, string current, string next)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} " + JsonSerializer.Serialize(new
                { Component = component, Result = status, Error = error, UpdateSize = sizeKb, CurrentVersion = current, NewVersion = next });
            string reports = Path.Combine(AppContext.BaseDirectory, "Reports");
            Directory.CreateDirectory(reports);
            File.AppendAllLines(Path.Combine(reports, "checks.log"), new[] { line });
            Console.WriteLine(line);
        }
    }
}
