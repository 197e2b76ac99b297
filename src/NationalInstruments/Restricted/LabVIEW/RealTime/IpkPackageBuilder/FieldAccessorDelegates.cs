using System.Linq;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    /// <summary>
    /// Defines a function that gets an attribute value from the given package control file.
    /// </summary>
    /// <param name="package">The PackageControlFileDescription to read the attribute from.</param>
    /// <returns>The value of the attribute.</returns>
    public delegate string FieldGetter(IIpkPackageControlFileDescription package);

    /// <summary>
    /// Defines a function that sets an attribute value on the given package control file.
    /// </summary>
    /// <param name="package">The PackageControlFileDescription to set the attribute on.</param>
    /// <param name="value">The value of the attribute.</param>
    public delegate void FieldSetter(PackageControlFileDescription package, string value);
}
