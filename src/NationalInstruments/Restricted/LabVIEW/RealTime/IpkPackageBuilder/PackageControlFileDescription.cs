using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    /// <summary>
    /// Represents all of the metadata found in a package control file.
    /// </summary>
    public sealed class PackageControlFileDescription : IIpkPackageControlFileDescription, IEquatable<IIpkPackageControlFileDescription>
    {
        /// <summary>
        /// Every field starts non-null, so the getters never return null before a setter runs.
        /// </summary>
        private string _packageName = string.Empty;
        private string _source = string.Empty;
        private string _homepage = string.Empty;
        private string _description = string.Empty;
        private string _section = string.Empty;
        /// <summary>
        /// One shared empty list serves all instances; it is never modified.
        /// </summary>
        private IReadOnlyList<string> _architecture = _emptyStringArray;
        private IReadOnlyList<string> _depends = _emptyStringArray;
        private IReadOnlyList<string> _recommends = _emptyStringArray;
        private IReadOnlyList<string> _suggests = _emptyStringArray;
        private IReadOnlyList<string> _enhance = _emptyStringArray;
        private IReadOnlyList<string> _provides = _emptyStringArray;
        private IReadOnlyList<string> _conflicts = _emptyStringArray;
        private IReadOnlyList<string> _breaks = _emptyStringArray;
        private IReadOnlyList<string> _replaces = _emptyStringArray;
        private IpkPackagePriority _priority = IpkPackagePriority.Optional;
        private IpkPackageVersion _version = IpkPackageVersion.Default;
        private MaintainerIdentifier _maintainer = MaintainerIdentifier.Default;
        private Dictionary<string, string> _attributes = _emptyStringDictionary;

        /// <summary>
        /// Static initializers run before any instance is built, so the instance fields above can
        /// use these even though they are declared later.
        /// </summary>
        private static readonly IReadOnlyList<string> _emptyStringArray = new string[0];
        private static readonly Dictionary<string, string> _emptyStringDictionary = new Dictionary<string, string>(0);

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageControlFileDescription"/> class.
        /// </summary>
        public PackageControlFileDescription()
        {
            // Pre-populate some of the default values.
            Priority = IpkPackagePriority.Optional;
            Maintainer = IpkPackageControlFileFieldHelpers.DefaultMaintainer;
            Section = IpkPackageControlFileFieldHelpers.DefaultSection;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageControlFileDescription"/> class.
        /// </summary>
        /// <param name="package">Value for the Package property.</param>       
        /// <param name="version">Value for the Version property.</param>
        /// <param name="architecture">Value for the Architecture property.</param>
        /// <param name="description">Value for the Description property.</param>
        /// <param name="attributes">The optional attributes that control how to populate the PackageControlFileDescription
        ///                          with attributes that are out of scope for this class.</param>
        public PackageControlFileDescription(string package, IpkPackageVersion version, IEnumerable<string> architecture, string description, IReadOnlyDictionary<string, string> attributes = null)
            : this()
        {
            // Required Attributes
            Package = package;
            Version = version;
            // This bypasses the Architecture setter's validation. A null architecture throws from
            // ToList.
            _architecture = architecture.ToList();

            // Optional Attributes
            Source = package;
            Description = description;
            if (attributes != null)
            {
                // Field names are validated, then every attribute that names a known field is
                // routed through that field's setter in OrderedFields order. Only the unknown
                // names remain in Attributes.
                Attributes = attributes;
                // Move the attributes that name a known field onto that field.
                foreach (var field in IpkPackageControlFileFieldInfo.OrderedFields)
                {
                    string value;
                    if (_attributes.TryGetValue(field.Name, out value))
                    {
                        // A value that a field's validator rejects throws here, leaving the object
                        // partly populated.
                        field.SetValue(this, value);
                        _attributes.Remove(field.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the package.
        /// </summary>
        public string Package
        {
            get { return _packageName; }
            set { _packageName = IpkPackageControlFileFieldHelpers.ValidatePackageName(value); }
        }

        /// <summary>
        /// Gets or sets the version of the package.
        /// </summary>
        public IpkPackageVersion Version
        {
            get { return _version; }
            set { _version = IpkPackageControlFileFieldHelpers.ValidateValueNotNull(value); }
        }

        /// <summary>
        /// Gets or sets the architectures this package is compatible with --
        /// typically &lt;arch&gt; &lt;arch&gt; 'all' for architecture-independent packages, etc.
        /// </summary>
        /// <remarks>
        /// It is intended that this field is used with a full package which is capable of supporting 
        /// multiple versions for multiple architectures.   An example might be "pentium pentium4".
        /// </remarks>
        public IEnumerable<string> Architecture
        {
            get { return _architecture; }
            set { _architecture = IpkPackageControlFileFieldHelpers.StrictValidateStringValues(value, IpkPackageControlFileFieldNames.Architecture); }
        }

        /// <summary>
        /// Gets or sets the maintainer email ID -- an RFC 822 email address
        /// that is responsible for maintaining the IPK file in question.
        /// </summary>
        public MaintainerIdentifier Maintainer
        {
            get { return _maintainer; }
            set { _maintainer = IpkPackageControlFileFieldHelpers.ValidateValueNotNull(value); }
        }

        /// <summary>
        /// Gets or sets the description of the package.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = IpkPackageControlFileFieldHelpers.ValidateValueNotNull(value); }
        }

        /// <summary>
        /// Gets or sets the section indication where the package would fit best.
        /// </summary>
        public string Section
        {
            get { return _section; }
            set { _section = IpkPackageControlFileFieldHelpers.StrictValidateStringValue(value, IpkPackageControlFileFieldNames.Section); }
        }

        /// <summary>
        /// Gets or sets the priority feild of the package.
        /// Able to be omitted from control files.
        /// </summary>
        public IpkPackagePriority Priority
        {
            get { return _priority; }
            set { _priority = IpkPackageControlFileFieldHelpers.ValidatePriorityValue(value); }
        }

        /// <summary>
        /// Gets or sets the source package where possible to find the original of this package.
        /// </summary>
        public string Source
        {
            get { return _source; }
            set { _source = IpkPackageControlFileFieldHelpers.ValidateSource(value); }
        }

        /// <summary>
        /// Gets or sets the homepage of this package where possible to find the original of this package.
        /// </summary>
        public string Homepage
        {
            get { return _homepage; }
            set { _homepage = IpkPackageControlFileFieldHelpers.ValidateHomepage(value); }
        }

        /// <summary>
        /// Gets or sets the list of packages this one depends on.
        /// Only package names with optional relationship operators would be valid.
        /// </summary>
        /// <remarks>
        /// Able to be omitted from control files.
        /// </remarks>
        public IEnumerable<string> Depends
        {
            get { return _depends; }
            set { _depends = IpkPackageControlFileFieldHelpers.ValidatePackageNames(value); }
        }

        /// <summary>
        /// Gets or sets the list of packages that are recommended (but not required) to run this one.
        /// Only package names with optional relationship operators would be valid.
        /// </summary>
        /// <remarks>
        /// Able to be omitted from control files.
        /// </remarks>
        public IEnumerable<string> Recommends
        {
            get { return _recommends; }
            set { _recommends = IpkPackageControlFileFieldHelpers.ValidatePackageNames(value); }
        }

        /// <summary>
        /// Gets or sets the list of packages that are suggested as useful in conjunction with this one.
        /// Only package names with optional relationship operators would be valid.
        /// </summary>
        /// <remarks>
        /// Able to be omitted from control files.
        /// </remarks>
        public IEnumerable<string> Suggests
        {
            get { return _suggests; }
            set { _suggests = IpkPackageControlFileFieldHelpers.ValidatePackageNames(value); }
        }

        /// <summary>
        /// Gets or sets the list of packages that are enhanced by installing this one.
        /// Only package names with optional relationship operators would be valid.
        /// </summary>
        /// <remarks>
        /// Able to be omitted from control files.
        /// </remarks>
        public IEnumerable<string> Enhances
        {
            get { return _enhance; }
            set { _enhance = IpkPackageControlFileFieldHelpers.ValidatePackageNames(value); }
        }

        /// <summary>
        /// Gets or sets the list of packages that this package provides.
        /// Only package names with optional relationship operators would be valid.
        /// </summary>
        /// <remarks>
        /// Able to be omitted from control files.
        /// </remarks>
        public IEnumerable<string> Provides
        {
            get { return _provides; }
            set { _provides = IpkPackageControlFileFieldHelpers.ValidatePackageNames(value); }
        }

        /// <summary>
        /// Gets or sets the list of packages that conflict with this one.
        /// Only package names with optional relationship operators would be valid.
        /// </summary>
        /// <remarks>
        /// Able to be omitted from control files.
        /// </remarks>
        public IEnumerable<string> Conflicts
        {
            get { return _conflicts; }
            set { _conflicts = IpkPackageControlFileFieldHelpers.ValidatePackageNames(value); }
        }

        /// <summary>
        /// Gets or sets the list of packages that this package breaks.
        /// Only package names with optional relationship operators would be valid.
        /// </summary>
        /// <remarks>
        /// Able to be omitted from control files.
        /// </remarks>
        public IEnumerable<string> Breaks
        {
            get { return _breaks; }
            set { _breaks = IpkPackageControlFileFieldHelpers.ValidatePackageNames(value); }
        }

        /// <summary>
        /// Gets or sets the list of packages this one replaces.
        /// Only package names with optional relationship operators would be valid.
        /// </summary>
        /// <remarks>
        /// Able to be omitted from control files.
        /// </remarks>
        public IEnumerable<string> Replaces
        {
            get { return _replaces; }
            set { _replaces = IpkPackageControlFileFieldHelpers.ValidatePackageNames(value); }
        }


        /// <summary>
        /// Gets or sets whether or not the package is essential.
        /// </summary>
        /// <remarks>
        /// Able to be omitted from control files.
        /// </remarks>
        public bool Essential { get; set; }

        /// <summary>
        /// Gets or sets the Custom attributes.
        /// </summary>
        public IReadOnlyDictionary<string, string> Attributes
        {
            get
            {
                return _attributes;
            }
            set
            {
                _attributes = IpkPackageControlFileFieldHelpers.ValidateFieldNames(value);
            }
        }

        public bool Equals(IIpkPackageControlFileDescription other)
        {
            if (ReferenceEquals(this, other))
                return true;
            if (other == null)
                return false;
            // Two descriptions are equal when every field in OrderedFields has equal values;
            // anything not listed there is ignored.
            return IpkPackageControlFileFieldInfo.OrderedFields.All(field => field.GetValue(this).Equals(field.GetValue(other)));
        }

        public override int GetHashCode()
        {
            // Only Package and the Version text feed the hash, so equal objects hash equal as long
            // as equality implies the same Package and Version.
            return Package.GetHashCode() ^ Version.ToString().GetHashCode();
        }

        /// <summary>
        /// The left operand is the concrete type, so comparing two references typed as the
        /// interface does not use this operator.
        /// </summary>
        public static bool operator ==(PackageControlFileDescription left, IIpkPackageControlFileDescription right)
        {
            if (ReferenceEquals(left, right))
                return true;
            if (ReferenceEquals(left, null))
                return false;
            return left.Equals(right);
        }

        public static bool operator !=(PackageControlFileDescription left, IIpkPackageControlFileDescription right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
                return false;
            // Any implementation of the interface can compare equal, not only
            // PackageControlFileDescription.
            return obj is IIpkPackageControlFileDescription && Equals((IIpkPackageControlFileDescription) obj);
        }
    }
}
