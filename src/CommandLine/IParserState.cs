using System.Collections.Generic;

namespace CommandLine
{
    /// <summary>
    /// Maintains an internal state that can be interrogated to verify the results of the parsing routine.
    /// </summary>
    public interface IParserState
    {
        /// <summary>
        /// Gets a value indicating errors occurred.
        /// </summary>
        IList<ParsingError> Errors { get; }
    }
}
