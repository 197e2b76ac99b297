using System;
using System.Globalization;
using System.Linq;
using NationalInstruments;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    /// <summary>
    /// Contains the identifying fields for a maintainer of a package.
    /// </summary>
    public sealed class MaintainerIdentifier
    {
        readonly string _maintainerString;

        private MaintainerIdentifier(string maintainerString)
        {
            _maintainerString = maintainerString;
        }

        /// <summary>
        /// Gets the default maintainer identifier.
        /// </summary>
        public static MaintainerIdentifier Default
        {
            get
            {
                // Holds an empty string, so ToString returns "" rather than a "name <email>" pair.
                return new MaintainerIdentifier(String.Empty);
            }
        }
        
        /// <summary>
        /// Creates a maintainer identifier from name and email components.
        /// </summary>
        /// <param name="name">Maintainer's name.</param>
        /// <param name="email">Maintainer's email.</param>
        /// <returns>A maintainer identifier with the specified name and email.</returns>
        public static MaintainerIdentifier Create(string name, string email)
        {
            name.VerifyArgumentIsNotNull("Maintainer name can not be null.");
            email.VerifyArgumentIsNotNull("Maintainer email can not be null.");

            return new MaintainerIdentifier(CreateMaintainerString(name, email));
        }

        /// <summary>
        /// Converts a string to a MaintainerIdentifier.
        /// </summary>
        /// <param name="input">String to convert to a MaintainerIdentifier.</param>
        /// <returns>A MaintainerIdentifier.  If input is a valid maintainer string this returns a valid MaintainerIdentifier,
        /// otherwise throws an ArgumentException. If input is null, returns null.</returns>
        internal static MaintainerIdentifier Deserialize(string input)
        {
            // Null passes through as null instead of throwing, unlike Create.
            if (input == null)
            {
                return null;
            }

            // the "user <someone@somewhere>" maintainer string is stored as two items in the array
            var items = input.Split(new[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);
            // Splitting on both angle brackets with empty parts removed must leave exactly two
            // parts: "name <mail>" gives "name " and "mail". Input without brackets, input with
            // only "<mail>", or input with text after the closing bracket, even a single space,
            // gives a different count and throws.
            if (items.Length != 2)
            {
                var exceptionMessage = String.Format(CultureInfo.CurrentUICulture, "Unable to parse {0} as MaintainerIdentifier", input);
                throw new ArgumentException(exceptionMessage);
            }

            // Trimming here means Create rebuilds the string with exactly one space before the
            // opening bracket.
            var name = items[0].Trim();
            var email = items[1].Trim();

            return Create(name, email);
        }

        /// <summary>
        /// Creates a Maintainer string from a name and email pair.
        /// </summary>
        /// <param name="name">Maintainer's name.</param>
        /// <param name="email">Maintainer's email.</param>
        /// <returns>A string representing the maintainer.</returns>
        private static string CreateMaintainerString(string name, string email)
        {
            return String.Format(CultureInfo.InvariantCulture, "{0} <{1}>", name, email);
        }

        /// <summary>
        /// Override for ToString to return the string after having checked for and/or deserialized input.
        /// </summary>
        /// <returns>Validated string.</returns>
        public override string ToString()
        {
            return _maintainerString;
        }
    }
}
