/*
 * Declares the read-only contents of an ipk package control file: the package name, version,
 * target architectures, maintainer, descriptive text, section, priority, source, homepage,
 * essential flag, and the lists naming other packages it depends on, recommends, suggests,
 * enhances, provides, conflicts with, breaks or replaces, plus a free-form string dictionary.
 */
using System;
using System.Collections.Generic;

namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    public interface IIpkPackageControlFileDescription
    {
        string Package { get; }
        IpkPackageVersion Version { get; }

        IEnumerable<string> Architecture { get; }

        MaintainerIdentifier Maintainer { get; }

        string Description { get; }

        string Section { get; }

        IpkPackagePriority Priority { get; }

        string Source { get; }

        string Homepage { get; }

        IEnumerable<string> Depends { get; }

        IEnumerable<string> Recommends { get; }

        IEnumerable<string> Suggests { get; }

        IEnumerable<string> Enhances { get; }

        IEnumerable<string> Provides { get; }

        IEnumerable<string> Conflicts { get; }

        IEnumerable<string> Breaks { get; }

        IEnumerable<string> Replaces { get; }

        bool Essential { get; }
        IReadOnlyDictionary<string, string> Attributes { get; }
    }

    public enum IpkPackagePriority
    {
        Required,
        Important,
        Standard,
        Optional,
        Extra,
        /// <summary>
        /// Default is an alias of Optional and shares its value, so the two names compare equal and
        /// Enum.ToString on either may return either name.
        /// </summary>
        Default = Optional
    }
}
