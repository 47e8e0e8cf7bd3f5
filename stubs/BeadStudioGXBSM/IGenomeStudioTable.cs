// Stand-in of GenomeStudio's report SDK: read access to the project's tables.
using System;

namespace Illumina.GenomeStudio.Reports
{
    public interface IGenomeStudioTable
    {
        string[] TableNames();
        int NumberOfRows(string tableName);
        int NumberOfColumns(string tableName);
        int NumberOfSubColumns(string tableName);
        int NumberOfSuperColumns(string tableName);
        string[] AllColumnNames(string tableName);
        string[] SuperColumnNames(string tableName);
        Type ColumnType(string tableName, string columnName);
        int ColumnIndex(string tableName, string columnName);
        int SuperColumnIndex(string tableName, string superColumnName);
        int IndependentColumnIndex(string tableName, string columnName);
        int SubColIndex(string tableName, string columnName);
        object IndependentColumnValue(string tableName, int row, int columnIndex);
        object SubColumnValue(string tableName, int row, int superColumnIndex, int subColumnIndex);
    }
}
