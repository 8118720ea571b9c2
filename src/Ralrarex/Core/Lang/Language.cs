/*
 * Loads one locale's texts from an embedded resource and serves them by key. FromResource takes
 * the first manifest resource of the calling assembly whose name ends in ".Lang." plus the
 * lowercased short name and ".txt". It reads that resource whole and parses it with the given
 * parser, or with the nested key=value parser when that is null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ralrarex.Core.Lang
{
    /// <summary>
    /// The texts of one locale, read from the embedded resource "Lang.{shortname}.txt" of the calling assembly.
    /// </summary>
    public class Language
    {
        readonly IDictionary<string, string> _texts;

        public Locale Locale { get; }

        /// <summary>
        /// Throws KeyNotFoundException for a key the resource lacks.
        /// </summary>
        public string this[string key] => _texts[key];

        Language(Locale locale, IDictionary<string, string> texts)
        {
            Locale = locale;
            _texts = texts;
        }

        public static Language FromResource(Locale locale, IParser parser)
        {
            var assembly = Assembly.GetCallingAssembly();
            // For Locale.Italian, whose short name is "It", the suffix is ".Lang.it.txt".
            var suffix = ".Lang." + locale.ShortName.ToLower() + ".txt";
            // First throws InvalidOperationException when no resource name matches.
            var name = assembly.GetManifestResourceNames().First(n => n.EndsWith(suffix));
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                return new Language(locale, (parser ?? new KeyValueParser()).Parse(reader.ReadToEnd()));
            }
        }

        /// <summary>
        /// One "key=value" a line; blank lines and lines starting with # are skipped.
        /// </summary>
        class KeyValueParser : IParser
        {
            public IDictionary<string, string> Parse(string txt)
            {
                var texts = new Dictionary<string, string>();
                // Trimming also drops the '\r' of CRLF line ends.
                foreach (var line in txt.Split('\n').Select(l => l.Trim()))
                {
                    var separator = line.IndexOf('=');
                    if (line.Length == 0 || line[0] == '#' || separator < 0) continue;
                    // Only the first '=' splits, so "a = b=c" maps "a" to "b=c". A repeated key
                    // keeps its last value.
                    texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
                return texts;
            }
        }
    }
}
