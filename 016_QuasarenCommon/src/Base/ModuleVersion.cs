/*
 * Stores four version numbers, each defaulting to 0, and prints them dotted in
 * major.minor.build.revision order, for example 2.1.0.15.
 */
using System;

namespace Quasaren.Common.Base
{
    public class ModuleVersion
    {
        private int major = 0;
        private int minor = 0;
        private int build = 0;
        private int revision = 0;

        public ModuleVersion(int major, int minor, int build, int revision)
        {
            this.major = major;
            this.minor = minor;
            this.build = build;
            this.revision = revision;
        }

        public override string ToString()
        {
            return String.Format("{0}.{1}.{2}.{3}", major, minor, build, revision);
        }
    }
}
