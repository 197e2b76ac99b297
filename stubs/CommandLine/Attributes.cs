// Stands in for the CommandLineParser 1.9 API that src/IpkBuilder/Program.cs calls: the option
// attributes, written from that caller.
using System;

namespace CommandLine
{
    /// <summary>
    /// Marks a property that takes one value, given as -short value or --long value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class OptionAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OptionAttribute"/> class.
        /// </summary>
        /// <param name="shortName">The one-letter name, used after a single dash.</param>
        /// <param name="longName">The long name, used after two dashes.</param>
        public OptionAttribute(char shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        /// <summary>
        /// Gets the one-letter name.
        /// </summary>
        public char ShortName { get; private set; }

        /// <summary>
        /// Gets the long name.
        /// </summary>
        public string LongName { get; private set; }

        /// <summary>
        /// Gets or sets the text shown for the option in the help screen.
        /// </summary>
        public string HelpText { get; set; }

        /// <summary>
        /// Gets or sets whether parsing fails when the option is not given.
        /// </summary>
        public bool Required { get; set; }
    }

    /// <summary>
    /// Marks a string array property that takes every value after the option, up to the next option.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OptionArrayAttribute : OptionAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OptionArrayAttribute"/> class.
        /// </summary>
        /// <param name="shortName">The one-letter name, used after a single dash.</param>
        /// <param name="longName">The long name, used after two dashes.</param>
        public OptionArrayAttribute(char shortName, string longName)
            : base(shortName, longName)
        {
        }
    }

    /// <summary>
    /// Marks the method that returns the usage text, written for --help and for a failed parse.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HelpOptionAttribute : Attribute
    {
    }
}
