using System;

namespace NationalInstruments
{
    /// <summary>
    /// Generator of common exceptions, usage:
    /// ExceptionGenerator.ArgumentNullMessage(nameof(arg), "Some useful error message.");
    /// </summary>
    public static class ExceptionGenerator
    {
        /// <summary>
        /// Generator for ArgumentNull exception.
        /// </summary>
        public static readonly Action<string> ArgumentNull = ThrowArgumentNull;

        /// <summary>
        /// Generator for ArgumentNull exception with a message.
        /// </summary>
        public static readonly Action<string, string> ArgumentNullMessage = ThrowArgumentNull;

        /// <summary>
        /// Generator for Argument exception.
        /// </summary>
        public static readonly Action<string> Argument = ThrowArgument;

        /// <summary>
        /// Generator for Argument exception with a message.
        /// </summary>
        public static readonly Action<string, string> ArgumentMessage = ThrowArgument;

        /// <summary>
        /// Generator for ArgumentOutOfRange exception.
        /// </summary>
        public static readonly Action<string> ArgumentOutOfRange = ThrowArgumentOutOfRange;

        /// <summary>
        /// Generator for ArgumentOutOfRange exception with a message.
        /// </summary>
        public static readonly Action<string, string> ArgumentOutOfRangeMessage = ThrowArgumentOutOfRange;

        /// <summary>
        /// Generator for InvalidOperation exception only with a message.
        /// </summary>
        public static readonly Action<string> InvalidOperation = ThrowInvalidOperation;

        /// <summary>
        /// Throws System.ArgumentNullException
        /// </summary>
        /// <param name="valueName">Argument name, that was null.</param>
        public static void ThrowArgumentNull(string valueName)
        {
            // These methods never return normally; the Action fields above let Verify take them as
            // exception generators. A null name is rejected first, so the caller gets an
            // ArgumentNullException for "valueName" instead of the intended exception. An empty
            // name is accepted.
            valueName.VerifyArgumentIsNotNull(nameof(valueName));
            throw new ArgumentNullException(valueName);
        }

        /// <summary>
        /// Throws System.ArgumentNullException
        /// </summary>
        /// <param name="valueName">Argument name, that was null.</param>
        /// <param name="message">Error message.</param>
        public static void ThrowArgumentNull(string valueName, string message)
        {
            valueName.VerifyArgumentIsNotNull(nameof(valueName));
            // Unlike the one-argument overload, an empty message is rejected here as well as a
            // null one.
            message.VerifyArgumentIsNotNullOrEmpty(nameof(message));
            throw new ArgumentNullException(valueName, message);
        }

        /// <summary>
        /// Throws System.ArgumentException
        /// </summary>
        /// <param name="message">Error message.</param>
        public static void ThrowArgument(string message)
        {
            // Only null is rejected, so an empty message still produces an ArgumentException,
            // unlike ThrowInvalidOperation.
            message.VerifyArgumentIsNotNull(nameof(message));
            throw new ArgumentException(message);
        }

        /// <summary>
        /// Throws System.ArgumentException
        /// </summary>
        /// <param name="valueName">Argument name, that was null.</param>
        /// <param name="message">Error message.</param>
        public static void ThrowArgument(string valueName, string message)
        {
            valueName.VerifyArgumentIsNotNull(nameof(valueName));
            message.VerifyArgumentIsNotNullOrEmpty(nameof(message));
            // ArgumentException takes the message first and the parameter name second, the reverse
            // of ArgumentNullException and ArgumentOutOfRangeException below.
            throw new ArgumentException(message, valueName);
        }

        /// <summary>
        /// Throws System.ArgumentOutOfRangeException
        /// </summary>
        /// <param name="valueName">Argument name, that was null.</param>
        public static void ThrowArgumentOutOfRange(string valueName)
        {
            valueName.VerifyArgumentIsNotNull(nameof(valueName));
            throw new ArgumentOutOfRangeException(valueName);
        }

        /// <summary>
        /// Throws System.ArgumentOutOfRangeException
        /// </summary>
        /// <param name="valueName">Argument name, that was null.</param>
        /// <param name="message">Error message.</param>
        public static void ThrowArgumentOutOfRange(string valueName, string message)
        {
            valueName.VerifyArgumentIsNotNull(nameof(valueName));
            message.VerifyArgumentIsNotNullOrEmpty(nameof(message));
            throw new ArgumentOutOfRangeException(valueName, message);
        }

        /// <summary>
        /// Throws System.InvalidOperationException
        /// </summary>
        /// <param name="message">Error message.</param>
        public static void ThrowInvalidOperation(string message)
        {
            // Both null and empty messages are rejected before the intended exception is thrown.
            message.VerifyArgumentIsNotNullOrEmpty(nameof(message));
            throw new InvalidOperationException(message);
        }
    }
}
