using System;

namespace CommandLine.Parsing
{
    /// <summary>
    /// Marked [Flags], so states can combine as bits; Undefined is the empty set.
    /// </summary>
    [Flags]
    internal enum PresentParserState : ushort
    {
        /// <summary>
        /// Represents a <see cref="CommandLine.Infrastructure.Maybe{T}"/> that have no value.
        /// </summary>
        Undefined = 0x0,

        /// <summary>
        /// Represents a <see cref="CommandLine.Infrastructure.Maybe{T}"/> that have a value.
        /// </summary>
        Success = 0x1,

        /// <summary>
        /// Represents a <see cref="CommandLine.Infrastructure.Maybe{T}"/> that represents a failed parsing condition.
        /// </summary>
        Failure = 0x2,

        /// <summary>
        /// A separate bit (0x4) that can be set alongside Success or Failure.
        /// </summary>
        MoveOnNextElement = 0x4
    }
}
