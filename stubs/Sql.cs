// Parameterised ODBC commands for the replacement classes.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;

namespace UAManagement
{
    /// <summary>
    /// Commands with one positional parameter (?) per value, in order; a null value goes in as DBNull.Value.
    /// </summary>
    internal static class Sql
    {
        internal static OdbcCommand Command(OdbcConnection con, string sSql, params object[] values)
        {
            return Command(con, null, sSql, values);
        }

        internal static OdbcCommand Command(OdbcConnection con, OdbcTransaction tx, string sSql, params object[] values)
        {
            OdbcCommand cmd = new OdbcCommand(sSql, con, tx);
            foreach (object value in values)
            {
                cmd.Parameters.AddWithValue("", value ?? DBNull.Value);
            }

            return cmd;
        }

        internal static int Execute(OdbcConnection con, string sSql, params object[] values)
        {
            using (OdbcCommand cmd = Command(con, sSql, values))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        internal static object Scalar(OdbcConnection con, string sSql, params object[] values)
        {
            using (OdbcCommand cmd = Command(con, sSql, values))
            {
                return cmd.ExecuteScalar();
            }
        }

        internal static int Count(OdbcConnection con, string sSql, params object[] values)
        {
            return Convert.ToInt32(Scalar(con, sSql, values));
        }

        internal static bool Exists(OdbcConnection con, string sSql, params object[] values)
        {
            return Scalar(con, sSql, values) != null;
        }

        internal static List<T> Read<T>(OdbcConnection con, string sSql, Func<IDataRecord, T> read, params object[] values)
        {
            List<T> list = new List<T>();
            using (OdbcCommand cmd = Command(con, sSql, values))
            using (OdbcDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    list.Add(read(reader));
                }
            }

            return list;
        }

        internal static string Str(IDataRecord r, int i)
        {
            return r.IsDBNull(i) ? null : r.GetString(i);
        }

        internal static OdbcConnection Open(string connStr)
        {
            OdbcConnection con = new OdbcConnection(connStr);
            con.Open();
            return con;
        }
    }
}
