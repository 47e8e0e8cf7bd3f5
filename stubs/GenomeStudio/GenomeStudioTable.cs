// Stand-in of GenomeStudio: the project's tables, the exported data table and a "Samples Table" with a row per sample
// of the project, by default a row per super column of the data table.
// A column "<sample>.<column>" is sub column <column> of super column <sample>; any other column is independent.
using System;
using System.Collections.Generic;
using Illumina.GenomeStudio.Reports;

namespace GenomeStudio
{
    internal class GenomeStudioTable : IGenomeStudioTable
    {
        private class Table
        {
            public string[] Header;
            public List<string[]> Rows;
            public List<string> Independent = new List<string>();
            public List<string> Super = new List<string>();
            public List<string> Sub = new List<string>();
        }

        private Dictionary<string, Table> tables = new Dictionary<string, Table>();

        public GenomeStudioTable(string tableName, string[] header, List<string[]> rows, string[] sampleNames)
        {
            Table table = Add(tableName, header, rows);
            List<string[]> samples = new List<string[]>();
            foreach (string sample in sampleNames ?? table.Super.ToArray())
                samples.Add(new string[] { sample });
            Add("Samples Table", new string[] { "Sample ID" }, samples);
        }

        private Table Add(string tableName, string[] header, List<string[]> rows)
        {
            Table table = new Table();
            table.Header = header;
            table.Rows = rows;
            foreach (string column in header)
            {
                int dot = column.LastIndexOf('.');
                if (dot == -1)
                    table.Independent.Add(column);
                else
                {
                    if (!table.Super.Contains(column.Substring(0, dot)))
                        table.Super.Add(column.Substring(0, dot));
                    if (!table.Sub.Contains(column.Substring(dot + 1)))
                        table.Sub.Add(column.Substring(dot + 1));
                }
            }
            this.tables[tableName] = table;
            return table;
        }

        private Table Find(string tableName)
        {
            Table table;
            this.tables.TryGetValue(tableName, out table);
            return table;
        }

        public string[] TableNames()
        {
            return new List<string>(this.tables.Keys).ToArray();
        }

        public int NumberOfRows(string tableName)
        {
            Table table = Find(tableName);
            return table == null ? -1 : table.Rows.Count;
        }

        public int NumberOfColumns(string tableName)
        {
            return AllColumnNames(tableName).Length;
        }

        public int NumberOfSubColumns(string tableName)
        {
            Table table = Find(tableName);
            return table == null ? -1 : table.Sub.Count;
        }

        public int NumberOfSuperColumns(string tableName)
        {
            Table table = Find(tableName);
            return table == null ? -1 : table.Super.Count;
        }

        // The independent columns, then the sub columns.
        public string[] AllColumnNames(string tableName)
        {
            Table table = Find(tableName);
            List<string> names = new List<string>();
            if (table != null)
            {
                names.AddRange(table.Independent);
                names.AddRange(table.Sub);
            }
            return names.ToArray();
        }

        public string[] SuperColumnNames(string tableName)
        {
            Table table = Find(tableName);
            return table == null ? new string[0] : table.Super.ToArray();
        }

        // The export holds text.
        public Type ColumnType(string tableName, string columnName)
        {
            return ColumnIndex(tableName, columnName) == -1 ? null : typeof(string);
        }

        public int ColumnIndex(string tableName, string columnName)
        {
            return Array.IndexOf(AllColumnNames(tableName), columnName);
        }

        public int SuperColumnIndex(string tableName, string superColumnName)
        {
            Table table = Find(tableName);
            return table == null ? -1 : table.Super.IndexOf(superColumnName);
        }

        public int IndependentColumnIndex(string tableName, string columnName)
        {
            Table table = Find(tableName);
            return table == null ? -1 : table.Independent.IndexOf(columnName);
        }

        public int SubColIndex(string tableName, string columnName)
        {
            Table table = Find(tableName);
            return table == null ? -1 : table.Sub.IndexOf(columnName);
        }

        public object IndependentColumnValue(string tableName, int row, int columnIndex)
        {
            Table table = Find(tableName);
            return table.Rows[row][Array.IndexOf(table.Header, table.Independent[columnIndex])];
        }

        public object SubColumnValue(string tableName, int row, int superColumnIndex, int subColumnIndex)
        {
            Table table = Find(tableName);
            return table.Rows[row][Array.IndexOf(table.Header, table.Super[superColumnIndex] + "." + table.Sub[subColumnIndex])];
        }
    }
}
