/*
 * Reads typed column values from the current row of a SqlDataReader by column name, treating a
 * missing column, null and DBNull alike. The nullable getters then return null, and the others
 * fall back to a default. Every getter first calls ColumnExists, which scans the reader's schema
 * table, and only then indexes the row. getIntValueFromString applies the same fallback idea to
 * text.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Linq;

namespace TrackIS.SharedMethods
{
    public static class DbCommHelper
    {
        /// <summary>
        /// GetIntFromReader without a default returns this, so a stored -1 and a missing or null
        /// value both come back as -1.
        /// </summary>
        public const int NULL_INT = -1;
        /// <summary>
        /// Any non-null value is turned into text with ToString, so numbers and dates come back as
        /// strings.
        /// </summary>
        public static string GetStringFromReader(this SqlDataReader reader, string columnName)
        {
            if (ColumnExists(reader, columnName))
                return (reader[columnName] != null && reader[columnName] != System.DBNull.Value) ? reader[columnName].ToString() : null;
            else
                return null;
        }

        /// <summary>
        /// Convert.ToDecimal accepts any convertible type, so an int column holding 5 gives 5m; a
        /// value that cannot convert throws.
        /// </summary>
        public static decimal? GetDecimalNullableFromReader(this SqlDataReader reader, string columnName)
        {
            if (ColumnExists(reader, columnName))
                return (reader[columnName] != null && reader[columnName] != System.DBNull.Value) ? Convert.ToDecimal(reader[columnName]) : (decimal?)null;
            else
                return null;
        }

        public static decimal GetDecimalFromReader(this SqlDataReader reader, string columnName)
        {
            return DbCommHelper.GetDecimalNullableFromReader(reader, columnName) ?? default(decimal);
        }

        public static decimal GetDecimalFromReader(this SqlDataReader reader, string columnName, decimal defValue)
        {
            return DbCommHelper.GetDecimalNullableFromReader(reader, columnName) ?? defValue;
        }

        /// <summary>
        /// A missing column counts as null, so a misspelled name gives true.
        /// </summary>
        public static bool IsNull(this SqlDataReader reader, string columnName)
        {
            if (ColumnExists(reader, columnName))
                return !(reader[columnName] != null && reader[columnName] != System.DBNull.Value);
            else
                return true;
        }

        public static int GetIntFromReader(this SqlDataReader reader, string columnName)
        {
            return DbCommHelper.GetIntNullableFromReader(reader, columnName) ?? NULL_INT;
        }

        public static int GetIntFromReader(this SqlDataReader reader, string columnName, int defValue)
        {
            return DbCommHelper.GetIntNullableFromReader(reader, columnName) ?? defValue;
        }

        /// <summary>
        /// Convert.ToInt32 rounds fractional values to even, so a decimal 2.5 gives 2; values
        /// outside the int range throw OverflowException.
        /// </summary>
        public static int? GetIntNullableFromReader(this SqlDataReader reader, string columnName)
        {
            if (ColumnExists(reader, columnName))
                return (reader[columnName] != null && reader[columnName] != System.DBNull.Value) ? Convert.ToInt32(reader[columnName]) : (int?)null;
            else
                return null;
        }


        public static DateTime? GetDateTimeNullableFromReader(this SqlDataReader reader, string columnName)
        {
            if (ColumnExists(reader, columnName))
                return (reader[columnName] != null && reader[columnName] != System.DBNull.Value) ? Convert.ToDateTime(reader[columnName]) : (DateTime?)null;
            else
                return null;
        }

        /// <summary>
        /// A missing or null value gives DateTime.MinValue instead of null.
        /// </summary>
        public static DateTime GetDateTimeFromReader(this SqlDataReader reader, string columnName)
        {
            var dateTime = GetDateTimeNullableFromReader(reader, columnName);

            return (DateTime)(dateTime.HasValue ? dateTime : DateTime.MinValue);

        }

        /// <summary>
        /// Throws a plain Exception for a null reader. Both names are uppercased before comparing,
        /// so "id" matches a column named "ID".
        /// </summary>
        public static bool ColumnExists(this SqlDataReader reader, string columnName)
        {
            if (reader == null)
                throw new Exception("Reader is null");

            var schemaTable = reader.GetSchemaTable();
            return schemaTable.Rows.OfType<System.Data.DataRow>().Any(row => row["ColumnName"].ToString().ToUpper() == columnName.ToUpper());
        }

        public static bool GetBooleanFromReader(this SqlDataReader reader, string columnName)
        {
            // The overload with a default of false never returns null here, so a missing or null
            // column gives false.
            bool? value = DbCommHelper.GetBooleanFromReader(reader, columnName, false);
            return value.HasValue && value.Value;
        }

        /// <summary>
        /// Convert.ToBoolean maps a numeric value to true when it is non-zero.
        /// </summary>
        public static bool? GetBooleanFromReader(this SqlDataReader reader, string columnName, bool? defValue)
        {
            if (ColumnExists(reader, columnName))
                return (reader[columnName] != null && reader[columnName] != System.DBNull.Value) ? Convert.ToBoolean(reader[columnName]) : defValue;
            else
                return defValue;
        }

        /// <summary>
        /// Gives defaultValue for null, empty, non-numeric or out-of-range text. int.TryParse
        /// allows surrounding spaces, so " 42 " gives 42, while "4.2" gives the default.
        /// </summary>
        public static int getIntValueFromString(string value, int defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            int x = -1;
            if (int.TryParse(value, out x))
            {
                return x;
            }

            return defaultValue;
        }

    }
}
