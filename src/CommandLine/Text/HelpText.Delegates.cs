namespace CommandLine.Text
{
    /// <summary>
    /// Represents method used to handle <see cref="CommandLine.ParserResult{T}"/> when a the parsing result is <see cref="CommandLine.NotParsed{T}"/>.
    /// </summary>
    /// <param name="current">Help text with some errors</param>
    public delegate void ParsingErrorsHandler(HelpText current);
}
