namespace Alrinor.Scanning.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// Repairs a freshly loaded DataSetScanning (constraints still off) so that turning the
    /// constraints on does not fail.
    /// </summary>
    public static class DataRecovery
    {
        private static readonly TraceSource Tracer = new TraceSource("DataRecovery");

        /// <summary>
        /// Drops rows with a missing or repeated key (the first one wins) and clears references to
        /// rows that do not exist. The rows that refer to a dropped duplicate keep their reference,
        /// since the row that stays has the same key.
        /// </summary>
        public static void SimpelDataRecovery(DataSetScanning dataset)
        {
            var foreignKeys = dataset.Tables.Cast<DataTable>().SelectMany(t => t.Constraints.OfType<ForeignKeyConstraint>()).ToList();

            // Without this, deleting a duplicate parent would cascade to the children of the kept row.
            var deleteRules = foreignKeys.ToDictionary(fk => fk, fk => fk.DeleteRule);
            foreignKeys.ForEach(fk => fk.DeleteRule = Rule.None);
            try
            {
                foreach (DataTable table in dataset.Tables)
                {
                    foreach (var unique in table.Constraints.OfType<UniqueConstraint>())
                    {
                        var keys = new HashSet<string>();
                        foreach (var row in LiveRows(table))
                        {
                            if (unique.Columns.Any(c => row.IsNull(c)) || !keys.Add(Key(row, unique.Columns)))
                            {
                                Tracer.TraceEvent(TraceEventType.Warning, 0, "Removed a {0} row with a missing or repeated key.", table.TableName);
                                row.Delete();
                            }
                        }
                    }
                }

                foreach (var fk in foreignKeys)
                {
                    var parentKeys = new HashSet<string>(LiveRows(fk.RelatedTable).Select(r => Key(r, fk.RelatedColumns)));
                    foreach (var row in LiveRows(fk.Table))
                    {
                        if (!fk.Columns.Any(c => row.IsNull(c)) && !parentKeys.Contains(Key(row, fk.Columns)))
                        {
                            Tracer.TraceEvent(TraceEventType.Warning, 0, "Cleared a dangling reference {0}.", fk.ConstraintName);
                            foreach (var column in fk.Columns)
                            {
                                row[column] = DBNull.Value;
                            }
                        }
                    }
                }
            }
            finally
            {
                foreignKeys.ForEach(fk => fk.DeleteRule = deleteRules[fk]);
            }
        }

        // A copy: Delete() takes a just-loaded (Added) row out of the table.
        private static List<DataRow> LiveRows(DataTable table)
        {
            return table.Rows.Cast<DataRow>().ToList();
        }

        private static string Key(DataRow row, DataColumn[] columns)
        {
            return string.Join("|", columns.Select(c => Convert.ToString(row[c], System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}
