// Replacement for the maker's Alsanor.Semver (a renamed copy of the Semver library): hands on to the served
// Semver 3.0.0 package.
using System;

namespace Alsanor.Semver
{
    public class SemVersion : IComparable<SemVersion>
    {
        private readonly global::Semver.SemVersion version;

        private SemVersion(global::Semver.SemVersion version)
        {
            this.version = version;
        }

        public SemVersion(Version version)
            : this(new global::Semver.SemVersion(version.Major, Math.Max(version.Minor, 0), Math.Max(version.Build, 0)))
        {
        }

        public static SemVersion Parse(string version)
        {
            return new SemVersion(global::Semver.SemVersion.Parse(version, global::Semver.SemVersionStyles.Any));
        }

        public int CompareTo(SemVersion other)
        {
            return other == null ? 1 : version.ComparePrecedenceTo(other.version);
        }

        public override string ToString()
        {
            return version.ToString();
        }
    }
}
