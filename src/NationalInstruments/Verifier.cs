using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace NationalInstruments
{
    /// <summary>
    /// Extension methods to make verifications on variables.
    /// </summary>
    public static class Verifier
    {
        /// <summary>
        /// Prevents the stripping from Release build configurations, to be used in NonDistribution projects.<para/>
        /// This method is a placeholder to prevent the stripping by the compiler of the extension methods of this class in Release builds; nothing is done in this method.
        /// </summary>
        /// <typeparam name="T">The type of the object being acted on.</typeparam>
        /// <param name="value">Object to verify that its methods should not be stripped.</param>
        [Conditional("NONDISTRIBUTION")]
        public static void VerifyNothing<T>(this T value)
        {
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if the conditions defined by the specified <paramref name="checker"/> is not met.
        /// </summary>
        /// <remarks>This method will be compiled out in non-debug builds, use <see cref="Verify{T}"/> if the method is required for verification in non-debug builds.</remarks>
        /// <typeparam name="T">The type of the object being acted on.</typeparam>
        /// <param name="value">The object that will be passed into the <paramref name="checker"/> and <paramref name="generateException"/> when they are run.</param>
        /// <param name="checker">Method used to check <paramref name="value"/> for the specified conditions.</param>
        /// <param name="generateException">Method used to generate the exception when the conditions are not met.</param>
        /// <param name="valueName">Name of the value that will be passed to <paramref name="generateException"/> when it is run.</param>
        [Conditional("DEBUG")]
        public static void VerifyDebugOnly<T>(this T value, Func<T, bool> checker, Action<string> generateException, string valueName)
        {
            // Because of the Conditional attribute, builds without DEBUG drop the whole call at
            // the call site, including evaluation of its arguments, so no argument expression may
            // have a side effect the program relies on.
            value.Verify(checker, generateException, valueName);
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if the conditions defined by the specified <paramref name="checker"/> is not met.
        /// </summary>
        /// <remarks>This method will be compiled out in non-debug builds, use <see cref="Verify{T}"/> if the method is required for verification in non-debug builds.</remarks>
        /// <typeparam name="T">The type of the object being acted on.</typeparam>
        /// <param name="value">The object that will be passed into the <paramref name="checker"/> and <paramref name="generateException"/> when they are run.</param>
        /// <param name="checker">Method used to check <paramref name="value"/> for the specified conditions.</param>
        /// <param name="generateException">Method used to generate the exception when the conditions are not met.</param>
        /// <param name="valueName">Name of the value that will be passed to <paramref name="generateException"/> when it is run.</param>
        /// <param name="message">Additional message passed to <paramref name="generateException"/> when it is run.</param>        
        [Conditional("DEBUG")]
        public static void VerifyDebugOnly<T>(this T value, Func<T, bool> checker, Action<string, string> generateException, string valueName, string message)
        {
            // The message is forwarded untouched. A generator that rejects empty messages, such as
            // ArgumentNullMessage, then throws about the message instead of the checked value.
            value.Verify(checker, generateException, valueName, message);
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if <paramref name="check"/> is not met.
        /// </summary>
        /// <remarks>This method will be compiled out in non-debug builds, use <see cref="Verify{T}"/> if the method is required for verification in non-debug builds.</remarks>
        /// <typeparam name="T">The type of the object being acted on.</typeparam>
        /// <param name="value">The object that will be passed into the <paramref name="generateException"/> when it is run.</param>
        /// <param name="check">The condition that will be tested.</param>
        /// <param name="generateException">Method used to generate the exception when the conditions are not met.</param>
        /// <param name="valueName">Name of the value that will be passed to <paramref name="generateException"/> when it is run.</param>
        [Conditional("DEBUG")]
        public static void VerifyDebugOnly<T>(this T value, bool check, Action<string> generateException, string valueName)
        {
            // The caller evaluates the check before the call, so in DEBUG builds its expression
            // always runs. The checker overloads run their test only inside Verify.
            value.Verify(check, generateException, valueName);
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if <paramref name="check"/> is not met.
        /// </summary>
        /// <remarks>This method will be compiled out in non-debug builds, use <see cref="Verify{T}"/> if the method is required for verification in non-debug builds.</remarks>
        /// <typeparam name="T">The type of the object being acted on.</typeparam>
        /// <param name="value">The object that will be passed into the <paramref name="generateException"/> when it is run.</param>
        /// <param name="check">The condition that will be tested.</param>
        /// <param name="generateException">Method used to generate the exception when the conditions are not met.</param>
        /// <param name="valueName">Name of the value that will be passed to <paramref name="generateException"/> when it is run.</param>
        /// <param name="message">Additional message passed to <paramref name="generateException"/> when it is run.</param>        
        [Conditional("DEBUG")]
        public static void VerifyDebugOnly<T>(this T value, bool check, Action<string, string> generateException, string valueName, string message)
        {
            value.Verify(check, generateException, valueName, message);
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if <paramref name="checker"/> is not met.
        /// </summary>
        /// <remarks>This method will be compiled out in non-debug builds, use <see cref="Verify"/> if the method is required for verification in non-debug builds.</remarks>
        /// <param name="checker">Method used to check conditions.</param>
        /// <param name="generateException">Method used to generate the exception when the conditions are not met.</param>
        [Conditional("DEBUG")]
        public static void VerifyDebugOnly(Func<bool> checker, Action generateException)
        {
            // Forwards to the non-generic Verify. In builds without DEBUG, neither the checker nor
            // generateException is ever invoked.
            Verify(checker, generateException);
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if <paramref name="check"/> is not met.
        /// </summary>
        /// <remarks>This method will be compiled out in non-debug builds, use <see cref="Verify"/> if the method is required for verification in non-debug builds.</remarks>
        /// <param name="check">The condition that will be tested.</param>
        /// <param name="generateException">Method used to generate the exception when the condition is not met.</param>
        [Conditional("DEBUG")]
        public static void VerifyDebugOnly(bool check, Action generateException)
        {
            // The Boolean is computed at the call site only in DEBUG builds; otherwise the whole
            // expression is skipped.
            Verify(check, generateException);
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if <paramref name="check"/> is not met.
        /// </summary>
        /// <remarks>This method will be compiled out in non-debug builds, use <see cref="Verify"/> if the method is required for verification in non-debug builds.</remarks>
        /// <param name="check">The condition that will be tested.</param>
        /// <param name="generateException">Method used to generate the exception when the condition is not met.</param>
        /// <param name="message">Additional message passed to <paramref name="generateException"/> when it is run.</param>
        [Conditional("DEBUG")]
        public static void VerifyDebugOnly(bool check, Action<string> generateException, string message)
        {
            Verify(check, generateException, message);
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if <paramref name="checker"/> is not met.
        /// </summary>
        /// <remarks>This method will be compiled out in non-debug builds, use <see cref="Verify"/> if the method is required for verification in non-debug builds.</remarks>
        /// <param name="checker">Method used to check conditions.</param>
        /// <param name="generateException">Method used to generate the exception when the conditions are not met.</param>
        /// <param name="message">Additional message passed to <paramref name="generateException"/> when it is run.</param>
        [Conditional("DEBUG")]
        public static void VerifyDebugOnly(Func<bool> checker, Action<string> generateException, string message)
        {
            // The checker delegate is created and called only in DEBUG builds.
            Verify(checker, generateException, message);
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if the conditions defined by the specified <paramref name="checker"/> is not met.
        /// </summary>
        /// <typeparam name="T">The type of the object being acted on.</typeparam>
        /// <param name="value">The object that will be passed into the <paramref name="checker"/> and <paramref name="generateException"/> when they are run.</param>
        /// <param name="checker">Method used to check <paramref name="value"/> for the specified conditions.</param>
        /// <param name="generateException">Method used to generate the exception when the conditions are not met.</param>
        /// <param name="valueName">Name of the value that will be passed to <paramref name="generateException"/> when it is run.</param>
        public static void Verify<T>(this T value, Func<T, bool> checker, Action<string> generateException, string valueName)
        {
            // Both delegates are checked before the checker runs, so a null generateException
            // throws even when the condition holds. If generateException returns instead of
            // throwing, Verify returns normally and the caller continues.
            checker.VerifyArgumentIsNotNull(nameof(checker));
            generateException.VerifyArgumentIsNotNull(nameof(generateException));
            if (!checker(value))
            {
                generateException(valueName);
            }
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if the conditions defined by the specified <paramref name="checker"/> is not met.
        /// </summary>
        /// <typeparam name="T">The type of the object being acted on.</typeparam>
        /// <param name="value">The object that will be passed into the <paramref name="checker"/> and <paramref name="generateException"/> when they are run.</param>
        /// <param name="checker">Method used to check <paramref name="value"/> for the specified conditions.</param>
        /// <param name="generateException">Method used to generate the exception when the conditions are not met.</param>
        /// <param name="valueName">Name of the value that will be passed to <paramref name="generateException"/> when it is run.</param>
        /// <param name="message">Additional message passed to <paramref name="generateException"/> when it is run.</param>
        public static void Verify<T>(this T value, Func<T, bool> checker, Action<string, string> generateException, string valueName, string message)
        {
            checker.VerifyArgumentIsNotNull(nameof(checker));
            generateException.VerifyArgumentIsNotNull(nameof(generateException));
            // The value goes to the checker only. generateException receives the name and message,
            // never the value itself.
            if (!checker(value))
            {
                generateException(valueName, message);
            }
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if <paramref name="check"/> is not met.
        /// </summary>
        /// <typeparam name="T">The type of the object being acted on.</typeparam>
        /// <param name="value">The object that will be passed into the <paramref name="generateException"/> when it is run.</param>
        /// <param name="check">The condition that will be tested.</param>
        /// <param name="generateException">Method used to generate the exception when the condition is not met.</param>
        /// <param name="valueName">Name of the value that will be passed to <paramref name="generateException"/> when it is run.</param>
        public static void Verify<T>(this T value, bool check, Action<string> generateException, string valueName)
        {
            // The value is not read at all; it only lets the method be called as an extension. The
            // null check on generateException runs even when check is true.
            generateException.VerifyArgumentIsNotNull(nameof(generateException));
            if (!check)
            {
                generateException(valueName);
            }
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if <paramref name="check"/> is not met.
        /// </summary>
        /// <typeparam name="T">The type of the object being acted on.</typeparam>
        /// <param name="value">The object that will be passed into the <paramref name="generateException"/> when it is run.</param>
        /// <param name="check">The condition that will be tested.</param>
        /// <param name="generateException">Method used to generate the exception when the condition is not met.</param>
        /// <param name="valueName">Name of the value that will be passed to <paramref name="generateException"/> when it is run.</param>
        /// <param name="message">Additional message passed to <paramref name="generateException"/> when it is run.</param>
        public static void Verify<T>(this T value, bool check, Action<string, string> generateException, string valueName, string message)
        {
            generateException.VerifyArgumentIsNotNull(nameof(generateException));
            if (!check)
            {
                // The name and message are passed in that order, which matches the Action<string,
                // string> fields of ExceptionGenerator.
                generateException(valueName, message);
            }
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if <paramref name="checker"/> is not met.
        /// </summary>
        /// <param name="checker">Method used to check conditions.</param>
        /// <param name="generateException">Method used to generate the exception when the conditions are not met.</param>
        public static void Verify(Func<bool> checker, Action generateException)
        {
            // The checker runs exactly once per call, after both delegates pass their null checks.
            checker.VerifyArgumentIsNotNull(nameof(checker));
            generateException.VerifyArgumentIsNotNull(nameof(generateException));
            if (!checker())
            {
                generateException();
            }
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if <paramref name="check"/> is not met.
        /// </summary>
        /// <param name="check">The condition that will be tested.</param>
        /// <param name="generateException">Method used to generate the exception when the condition is not met.</param>
        public static void Verify(bool check, Action generateException)
        {
            generateException.VerifyArgumentIsNotNull(nameof(generateException));
            if (!check)
            {
                // generateException takes no arguments here, so the exception it throws must carry
                // all its context itself.
                generateException();
            }
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if <paramref name="checker"/> is not met.
        /// </summary>
        /// <param name="checker">Method used to check conditions.</param>
        /// <param name="generateException">Method used to generate the exception when the conditions are not met.</param>
        /// <param name="message">Additional message passed to <paramref name="generateException"/> when it is run.</param>
        public static void Verify(Func<bool> checker, Action<string> generateException, string message)
        {
            checker.VerifyArgumentIsNotNull(nameof(checker));
            generateException.VerifyArgumentIsNotNull(nameof(generateException));
            if (!checker())
            {
                generateException(message);
            }
        }

        /// <summary>
        /// Used to verify conditions, will throw an exception if <paramref name="check"/> is not met.
        /// </summary>
        /// <param name="check">The condition that will be tested.</param>
        /// <param name="generateException">Method used to generate the exception when the condition is not met.</param>
        /// <param name="message">Additional message passed to <paramref name="generateException"/> when it is run.</param>
        public static void Verify(bool check, Action<string> generateException, string message)
        {
            // When this is paired with ExceptionGenerator.InvalidOperation, a null or empty
            // message makes that generator throw ArgumentNullException or ArgumentException
            // instead of InvalidOperationException.
            generateException.VerifyArgumentIsNotNull(nameof(generateException));
            if (!check)
            {
                generateException(message);
            }
        }

        /// <summary>
        /// Will throw an System.ArgumentNullException if value is Null.<para/>
        /// valueName will be passed to the System.ArgumentNullException when it is thrown.
        /// </summary>
        /// <typeparam name="T">Type of the object being acted on.</typeparam>
        /// <param name="value">Object being verified.</param>
        /// <param name="valueName">Name of the passed in object that is being verified.</param>
        public static void VerifyArgumentIsNotNull<T>(this T value, string valueName) where T : class
        {
            // The class constraint keeps value types out, since a non-nullable struct can never be
            // null. Only null fails; the content is not inspected.
            if (value == null)
            {
                throw new ArgumentNullException(valueName);
            }
        }

        /// <summary>
        /// Will throw an System.InvalidOperationException if value is Null.<para/>
        /// valueName will be passed to the System.InvalidOperationException when it is thrown.
        /// </summary>
        /// <typeparam name="T">Type of the object being acted on.</typeparam>
        /// <param name="value">Object being verified.</param>
        /// <param name="valueName">Name of the passed in object that is being verified.</param>
        public static void VerifyValueIsNotNull<T>(this T value, string valueName) where T : class
        {
            // This is the same test as VerifyArgumentIsNotNull, but it reports a bad object state
            // rather than a bad argument, with valueName as the whole message.
            if (value == null)
            {
                throw new InvalidOperationException(valueName);
            }
        }

        /// <summary>
        /// Will throw an System.ArgumentNullException if value is Null.<para/>
        /// Will throw an System.ArgumentException value is an empty string.<para/>
        /// valueName will be passed to the System.ArgumentNullException and/or System.ArgumentException when it is thrown.
        /// </summary>
        /// <param name="value">String being verified.</param>
        /// <param name="valueName">Name of the passed in object that is being verified.</param>
        public static void VerifyArgumentIsNotNullOrEmpty(this string value, string valueName)
        {
            // Null and empty are reported with different exception types, so a caller catching
            // only ArgumentNullException will miss the empty case.
            if (value == null)
                throw new ArgumentNullException(valueName);
            // Only the length is checked, so whitespace such as "  " passes.
            if (value.Length == 0)
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The value {0} should not be Null or Empty", valueName));
        }

        /// <summary>
        /// Will throw an System.ArgumentNullException value is Null.<para/>
        /// Will throw an System.ArgumentException if value is an empty collection.<para/>
        /// valueName will be passed to the System.ArgumentNullException when it is thrown.
        /// </summary>
        /// <typeparam name="T">The type of the element in the collection.</typeparam>
        /// <param name="value">The collection being verified.</param>
        /// <param name="valueName">Name of the passed in object that is being verified.</param>
        public static void VerifyArgumentIsNotNullOrEmpty<T>(this IEnumerable<T> value, string valueName)
        {
            // Null is checked first so that Any() is never called on a null sequence.
            if (value == null)
                throw new ArgumentNullException(valueName);
            // Any() pulls the first element, so a lazy sequence runs its projection for that
            // element here and again when the caller enumerates it.
            if (!value.Any())
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The value {0} should not be Null or Empty", valueName));
        }

        /// <summary>
        /// Will throw an System.InvalidOperationException if value is Null.<para/>
        /// Will throw an System.InvalidOperationException if value is an Empty string.<para/>
        /// valueName will be passed to the System.InvalidOperationException when it is thrown.
        /// </summary>
        /// <param name="value">The string being verified.</param>
        /// <param name="valueName">Name of the passed in object that is being verified.</param>
        public static void VerifyValueIsNotNullOrEmpty(this string value, string valueName)
        {
            // Null and empty get separate messages, both as InvalidOperationException.
            if (value == null)
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "The value {0} should not be Null", valueName));
            if (value.Length == 0)
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "The value {0} should not be Empty", valueName));
        }

        /// <summary>
        /// Will throw an System.ArgumentNullException value is Null.<para/>
        /// Will throw an System.ArgumentException if value contains Null.<para/>
        /// argumentName will be passed to the System.ArgumentNullException and/or System.ArgumentException when it is thrown.
        /// </summary>
        /// <typeparam name="T">The type of the element in the collection.</typeparam>
        /// <param name="value">The collection of elements being verified.</param>
        /// <param name="argumentName">Name of the passed in object that is being verified.</param>
        public static void VerifyArgumentIsNotNullOrContainsNull<T>(this IEnumerable<T> value, string argumentName) where T : class
        {
            // A null collection throws ArgumentNullException before any element is scanned.
            value.VerifyArgumentIsNotNull(argumentName);
            // Any stops at the first null element; when there is none, the whole sequence is
            // enumerated.
            if (value.Any(element => (element == null)))
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Elements in {0} should not be null", argumentName));
        }

        /// <summary>
        /// Will throw an System.InvalidOperationException value is Null.<para/>
        /// Will throw an System.InvalidOperationException if value contains Null.<para/>
        /// valueName will be passed to the System.InvalidOperationException when it is thrown.
        /// </summary>
        /// <typeparam name="T">The type of the element in the collection.</typeparam>
        /// <param name="value">The collection of elements being verified.</param>
        /// <param name="valueName">Name of the passed in object that is being verified.</param>
        public static void VerifyValueIsNotNullOrContainsNull<T>(this IEnumerable<T> value, string valueName) where T : class
        {
            value.VerifyValueIsNotNull(valueName);
            if (value.Any(element => (element == null)))
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Elements in {0} should not be null", valueName));
        }

        /// <summary>
        /// Will throw an System.ArgumentException if value and other are Reference Equal.<para/>
        /// </summary>
        /// <param name="value">The value being verified.</param>
        /// <param name="other">The value being compared to.</param>
        /// <param name="argumentName">The name of the value being verified.</param>
        public static void VerifyArgumentNotReferenceEqualsTo(this object value, object other, string argumentName)
        {
            // With object operands, == compares references. Two nulls count as equal, two distinct
            // strings with the same text do not, and separately boxed value types are always
            // different objects.
            if (value == other)
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "{0} was an invalid value", argumentName));
        }

        /// <summary>
        /// Will throw an System.InvalidOperationException if value and other are Reference Equal.<para/>
        /// </summary>
        /// <param name="value">The value being verified.</param>
        /// <param name="other">The value being compared to.</param>
        /// <param name="valueName">The name of the value being verified.</param>
        public static void VerifyValueNotReferenceEqualsTo(this object value, object other, string valueName)
        {
            // This is the same reference test as above; a null value matches only a null other.
            if (value == other)
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "{0} was an invalid value", valueName));
        }

        /// <summary>
        /// Will throw an System.ArgumentOutOfRangeException if the enum is undefined.<para/>
        /// </summary>
        /// <param name="enumValue">The enum value being verified.</param>
        /// <param name="valueName">The name of the value being verified.</param>
        [Conditional("NONDISTRIBUTION")]
        public static void VerifyArgumentIsValidEnumValue(this Enum enumValue, string valueName)
        {
            // This method is conditional on NONDISTRIBUTION, so builds without that symbol drop
            // the check and its arguments entirely.
            var enumType = enumValue.GetType();
            // Flags enums are exempt because combined values such as A | B are not individually
            // defined, so any value of a Flags enum passes, including undefined bits.
            if (!Enum.IsDefined(enumType, enumValue) && enumType.GetCustomAttributes(typeof(FlagsAttribute), false).Length == 0)
            {
                throw new ArgumentOutOfRangeException(valueName);
            }
        }

        /// <summary>
        /// Will throw an System.InvalidOperationException if the enum is undefined.<para/>
        /// </summary>
        /// <param name="enumValue">The enum value being verified.</param>
        /// <param name="valueName">The name of the value being verified.</param>
        [Conditional("NONDISTRIBUTION")]
        public static void VerifyValueIsValidEnumValue(this Enum enumValue, string valueName)
        {
            // The same rule as VerifyArgumentIsValidEnumValue applies: the check is compiled out
            // without NONDISTRIBUTION, and Flags enums always pass.
            var enumType = enumValue.GetType();
            if (!Enum.IsDefined(enumType, enumValue) && enumType.GetCustomAttributes(typeof(FlagsAttribute), false).Length == 0)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "The value [{0}] falls outside the range of the enumeration [{1}]", valueName, enumType.FullName));
            }
        }

        /// <summary>
        /// Will throw an System.ArgumentOutOfRange if <paramref name="index"/> does not exist in <paramref name="collection"/>.<para/>
        /// <paramref name="argumentName"/> will be passed to the System.ArgumentOutOfRange when it is thrown.
        /// </summary>
        /// <param name="index">Index being verified.</param>
        /// <param name="collection">The collection being used in the verification.</param>
        /// <param name="argumentName">Name of the index argument that is being verified.</param>
        public static void VerifyArgumentInRange(this int index, ICollection collection, string argumentName)
        {
            // Only Count is read, so any ICollection works, including non-generic ones.
            index.VerifyArgumentInRange(collection.Count, argumentName);
        }

        /// <summary>
        /// Will throw an System.ArgumentOutOfRange if<paramref name="index"/> should not be negative or will not index into a collection of size <paramref name="count"/>.<para/>
        /// <paramref name="argumentName"/> will be passed to the System.ArgumentOutOfRange when it is thrown.
        /// </summary>
        /// <param name="index">Index being verified.</param>
        /// <param name="count">The size of a collection that the index</param>
        /// <param name="argumentName">Name of the argument that is being verified.</param>
        public static void VerifyArgumentInRange(this int index, int count, string argumentName)
        {
            // Valid indexes run from 0 through count - 1. With count 3, indexes 0, 1 and 2 pass
            // and 3 or -1 throw; with count 0 every index throws.
            index.Verify(0 <= index && index < count, ExceptionGenerator.ArgumentOutOfRange, argumentName);
        }

        /// <summary>
        /// Will throw an System.ArgumentException if <paramref name="value"/> is not of type <typeparamref name="T"/>.<para/>
        /// <paramref name="valueName"/> will be passed to the System.ArgumentException when it is thrown.
        /// </summary>
        /// <typeparam name="T">The type that value should be.</typeparam>
        /// <param name="value">The object being cast.</param>
        /// <param name="valueName">The name of the object being cast.</param>
        public static void VerifyArgumentIsOfType<T>(this object value, string valueName)
        {
            // A null value is never of type T, so null always fails. valueName becomes the
            // exception message, not its parameter name.
            if (!(value is T))
            {
                throw new ArgumentException(valueName);
            }
        }

        /// <summary>
        /// Will throw an System.InvalidOperationException if <paramref name="value"/> is not of type <typeparamref name="T"/>.<para/>
        /// <paramref name="valueName"/> will be passed to the System.InvalidOperationException when it is thrown.
        /// </summary>
        /// <typeparam name="T">The type that value should be.</typeparam>
        /// <param name="value">The object being cast.</param>
        /// <param name="valueName">The name of the object being cast.</param>
        public static void VerifyValueIsOfType<T>(this object value, string valueName)
        {
            // This is the same test as VerifyArgumentIsOfType, reported as
            // InvalidOperationException; null fails here too.
            if (!(value is T))
            {
                throw new InvalidOperationException(valueName);
            }
        }
    }
}
