// Stands in for the CommandLineParser 1.9 API that src/IpkBuilder/Program.cs calls: the parser,
// its settings and its errors, written from that caller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CommandLine.Extensions;
using CommandLine.Parsing;

namespace CommandLine
{
    /// <summary>
    /// Settings shared by a <see cref="Parser"/>'s calls.
    /// </summary>
    public sealed class ParserSettings
    {
        /// <summary>
        /// Gets or sets the writer that takes the usage text and the parsing errors.
        /// </summary>
        public TextWriter HelpWriter { get; set; }
    }

    /// <summary>
    /// One fault found in the command line.
    /// </summary>
    public sealed class ParsingError
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParsingError"/> class.
        /// </summary>
        /// <param name="message">What went wrong.</param>
        public ParsingError(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Gets what went wrong.
        /// </summary>
        public string Message { get; private set; }
    }

    /// <summary>
    /// Fills the properties marked with <see cref="OptionAttribute"/> from the command line.
    /// </summary>
    public sealed class Parser
    {
        private static readonly Parser _default = new Parser { Settings = new ParserSettings { HelpWriter = Console.Error } };

        /// <summary>
        /// Gets the parser that writes its help and errors to the error stream.
        /// </summary>
        public static Parser Default
        {
            get { return _default; }
        }

        /// <summary>
        /// Gets the parser's settings.
        /// </summary>
        public ParserSettings Settings { get; private set; }

        /// <summary>
        /// Parses the arguments into the options object. On --help, or on any missing required
        /// option, unknown option or missing value, it writes the errors and the usage text to
        /// <see cref="ParserSettings.HelpWriter"/> and ends the process with exit code 1.
        /// </summary>
        /// <param name="args">The command line arguments.</param>
        /// <param name="options">The object whose marked properties take the values.</param>
        /// <returns>True; a failed parse does not return.</returns>
        public bool ParseArgumentsStrict(string[] args, object options)
        {
            var optionProperties = options.GetType().GetProperties()
                .Where(property => property.GetCustomAttribute<OptionAttribute>() != null)
                .ToList();
            var givenProperties = new HashSet<PropertyInfo>();
            var errors = new List<ParsingError>();

            for (int index = 0; index < args.Length; index++)
            {
                var name = args[index];
                if (name == "--help")
                {
                    ExitWithUsage(options, errors);
                }

                var property = optionProperties.FirstOrDefault(candidate => NamesOption(name, candidate.GetCustomAttribute<OptionAttribute>()));
                if (property == null)
                {
                    errors.Add(new ParsingError("Unknown option or value {0}.".FormatInvariant(name)));
                    continue;
                }

                var values = new List<string>();
                while (index + 1 < args.Length && !IsOptionName(args[index + 1]))
                {
                    values.Add(args[++index]);
                }

                givenProperties.Add(property);
                if (SetValues(options, property, values) == PresentParserState.Failure)
                {
                    errors.Add(new ParsingError("Option {0} takes {1}.".FormatInvariant(name, property.PropertyType.IsArray ? "one or more values" : "one value")));
                }
            }

            foreach (var property in optionProperties.Where(property => !givenProperties.Contains(property)))
            {
                var attribute = property.GetCustomAttribute<OptionAttribute>();
                if (attribute.Required)
                {
                    errors.Add(new ParsingError("Required option -{0}, --{1} is missing.".FormatInvariant(attribute.ShortName, attribute.LongName)));
                }
            }

            if (errors.Count > 0)
            {
                ExitWithUsage(options, errors);
            }

            return true;
        }

        private static bool NamesOption(string name, OptionAttribute attribute)
        {
            return name == "-" + attribute.ShortName || name == "--" + attribute.LongName;
        }

        private static bool IsOptionName(string argument)
        {
            // A negative number such as "-1" is a value, not an option.
            return argument.Length > 1 && argument[0] == '-' && !argument.IsNumeric();
        }

        private static PresentParserState SetValues(object options, PropertyInfo property, List<string> values)
        {
            if (property.PropertyType.IsArray && values.Count > 0)
            {
                property.SetValue(options, values.ToArray());
                return PresentParserState.Success;
            }

            if (!property.PropertyType.IsArray && values.Count == 1)
            {
                property.SetValue(options, values[0]);
                return PresentParserState.Success;
            }

            return PresentParserState.Failure;
        }

        private void ExitWithUsage(object options, List<ParsingError> errors)
        {
            foreach (var error in errors)
            {
                Settings.HelpWriter.WriteLine(error.Message);
            }

            var helpMethod = options.GetType().GetMethods().First(method => method.GetCustomAttribute<HelpOptionAttribute>() != null);
            Settings.HelpWriter.Write(helpMethod.Invoke(options, null));
            Settings.HelpWriter.Flush();
            Environment.Exit(1);
        }
    }
}
