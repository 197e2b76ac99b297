// Stands in for the CommandLineParser 1.9 API that src/IpkBuilder/Program.cs calls: the usage
// text, written from that caller.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using CommandLine.Extensions;

namespace CommandLine.Text
{
    /// <summary>
    /// The usage text of an options object.
    /// </summary>
    public sealed class HelpText
    {
        private readonly string _text;

        private HelpText(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Builds the usage text: a heading with the program's name and version, then a line for each
        /// option with its names and help text, required ones marked, and a line for --help.
        /// </summary>
        /// <param name="options">The object whose properties are marked with <see cref="OptionAttribute"/>.</param>
        /// <returns>The usage text.</returns>
        public static HelpText AutoBuild(object options)
        {
            var rows = new List<KeyValuePair<string, string>>();
            foreach (var property in options.GetType().GetProperties())
            {
                var option = property.GetCustomAttribute<OptionAttribute>();
                if (option != null)
                {
                    rows.Add(new KeyValuePair<string, string>(
                        "-{0}, --{1}".FormatInvariant(option.ShortName, option.LongName),
                        (option.Required ? "Required. " : string.Empty) + option.HelpText));
                }
            }
            rows.Add(new KeyValuePair<string, string>("--help", "Display this help screen."));

            var program = (Assembly.GetEntryAssembly() ?? options.GetType().Assembly).GetName();
            var builder = new StringBuilder();
            builder.AppendLine("{0} {1}".FormatInvariant(program.Name, program.Version)).AppendLine();
            int nameWidth = rows.Max(row => row.Key.Length) + 2;
            foreach (var row in rows)
            {
                builder.Append(2.Spaces()).Append(row.Key).Append((nameWidth - row.Key.Length).Spaces()).AppendLine(row.Value);
            }

            return new HelpText(builder.ToString());
        }

        /// <summary>
        /// Gets the usage text.
        /// </summary>
        /// <param name="helpText">The help text.</param>
        public static implicit operator string(HelpText helpText)
        {
            return helpText._text;
        }
    }
}
