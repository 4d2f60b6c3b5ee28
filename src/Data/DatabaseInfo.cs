/*
 * Holds one database's descriptive fields and renders them as a one-line summary. State, blocked
 * and customization parts are appended only when they differ from the defaults.
 */
using System;
using System.Text;

namespace ApiSamples.Data
{
    public class DatabaseInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public int SolutionMask { get; set; }
        public DatabaseState State { get; set; }
        public bool Blocked { get; set; }
        public bool Customized { get; set; }
        public int CustomizationRevision { get; set; }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Name);
            // The parenthesis follows Name with no space: Name "Main", Version "2.1", mask 3,
            // Normal state, not blocked and not customized gives "Main(2.1, Sln:3)".
            builder.AppendFormat("({0}, Sln:{1})", Version, SolutionMask);
            if (State != DatabaseState.Normal)
                builder.AppendFormat(", {0}", State);
            if (Blocked)
                builder.Append(", Blocked");
            if (Customized)
                builder.AppendFormat(", Customized({0})", CustomizationRevision);

            return builder.ToString();
        }
    }
}
