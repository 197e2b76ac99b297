/*
 * Gathers the control-file field labels as string constants, one for each named property of the
 * control-file description except Attributes, so code that reads or writes those fields can refer
 * to them by constant.
 */
namespace NationalInstruments.Restricted.LabVIEW.RealTime.IpkPackageBuilder
{
    static class IpkPackageControlFileFieldNames
    {
        /// <summary>
        /// The class has no access modifier, so it is internal and these constants are visible only
        /// inside this assembly.
        /// </summary>
        public const string Package = "Package";
        public const string Version = "Version";
        public const string Architecture = "Architecture";
        public const string Maintainer = "Maintainer";
        public const string Description = "Description";
        public const string Section = "Section";
        public const string Priority = "Priority";
        public const string Source = "Source";
        public const string Homepage = "Homepage";
        public const string Depends = "Depends";
        public const string Recommends = "Recommends";
        public const string Suggests = "Suggests";
        public const string Enhance = "Enhance";
        public const string Provides = "Provides";
        public const string Conflicts = "Conflicts";
        public const string Breaks = "Breaks";
        public const string Replaces = "Replaces";
        public const string Essential = "Essential";
    }
}
