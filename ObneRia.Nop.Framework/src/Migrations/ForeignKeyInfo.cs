using System.Collections.Generic;

namespace ObneRia.Nop.Framework.Migrations
{
    public class ForeignKeyInfo
    {
        public string FromTable { get; set; }

        public string ForeignColumn { get; set; }

        public string ToTable { get; set; }

        public string PrimaryColumn { get; set; }

        /// <summary>
        /// Names the key had in earlier versions of the table.
        /// </summary>
        public List<string> OldForeignKeyNames { get; set; } = new List<string>();
    }
}
