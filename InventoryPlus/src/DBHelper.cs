/*
 * Provides one shared SQLite access point that builds the connection string from a database path
 * and password and hands out a reused open connection. Its private constructor, run once through
 * Instance, routes the native SQLite load to the sqlite3mc library and sets up Dapper's nullable
 * DateTime mapping and SimpleCRUD's SQLite dialect before any connection is made.
 * NullableDateTimeHandler converts DateTime? values to and from database values for Dapper.
 */
using Business.Entities;
using Common;
using Dapper;
using DevExpress.Xpf.Grid;
using System;
using System.Data;
using System.Data.SQLite;
using System.Runtime.InteropServices;

namespace InventoryPlus
{
    public class DBHelper
    {
        private DBHelper()
        {
            // System.Data.SQLite imports e_sqlite3; the encrypting build SQLite3MC serves it.
            NativeLibrary.SetDllImportResolver(typeof(SQLiteConnection).Assembly, (name, assembly, path) =>
                name == "e_sqlite3" ? NativeLibrary.Load("sqlite3mc", assembly, path) : IntPtr.Zero);

            SqlMapper.AddTypeHandler<DateTime?>(NullableDateTimeHandler.Default);
            SimpleCRUD.SetDialect(SimpleCRUD.Dialect.SQLite);
        }

        private string _sqliteDBPath;
        private static DBHelper instance;
        public SQLiteConnection conn;
        public string SqlitePassword = "<sqlite-password>";


        public string SqliteDBPath
        {
            get
            {
                return _sqliteDBPath;
            }
            set
            {
                _sqliteDBPath = value;
                // A value with a leading backslash gets two more prepended, so "\a\db" is stored
                // as "\\\a\db"; a null value throws here.
                if (value.StartsWith("\\"))
                {
                    _sqliteDBPath = @"\\" + value;
                }
            }
        }

        public string ConnectionString
        {
            get
            {
                // An empty password yields only "Data Source=path;", while any other password also
                // adds the Password, Pooling and Max Pool Size settings.
                return "Data Source=" + Instance.SqliteDBPath + ((Instance.SqlitePassword == "") ? ";" : ";Password=" + Instance.SqlitePassword + ";Pooling=True;Max Pool Size=100;");
            }
        }

        public static DBHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    // Created on first access only; later calls return the same object and its
                    // connection.
                    instance = new DBHelper();
                }
                return instance;
            }
        }

        public SQLiteConnection DbConnection
        {
            get
            {
                // An existing connection is reused unless it is null or Closed, in which case a
                // new one is opened.
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    conn = new SQLiteConnection(ConnectionString);
                    conn.OpenAndReturn();
                }


                return conn;

            }
        }



        public void Close()
        {
            if (this.conn != null && this.conn.State != ConnectionState.Closed)
            {
                try
                {
                    // The connection is not Closed here, so the getter returns the existing conn
                    // rather than opening a new one; close errors are swallowed.
                    Instance.DbConnection.Close();
                }
                catch (Exception)
                {

                }

            }
            // Clearing conn makes the next DbConnection access open a fresh connection.
            Instance.conn = null;

        }


        public bool VACUUMdb()
        {
            try
            {
                // VACUUM runs on its own connection, leaving the shared conn untouched; failures
                // propagate, so true means it finished.
                using (SQLiteConnection conn = new SQLiteConnection(Instance.ConnectionString))
                {
                    conn.Open();
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        command.CommandText = @"VACUUM";
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return true;
        }


    }




    public class NullableDateTimeHandler : SqlMapper.TypeHandler<DateTime?>
    {
        public static readonly NullableDateTimeHandler Default = new NullableDateTimeHandler();

        protected NullableDateTimeHandler() { }

        public override void SetValue(IDbDataParameter parameter, DateTime? value)
        {
            // A null value is written as DBNull.Value.
            if (value != null)
                parameter.Value = value.Value;
            else
                parameter.Value = DBNull.Value;
        }

        public override DateTime? Parse(object value)
        {
            if (value == null)
                return null;
            if (value is DateTime)
                return (DateTime)value;
            // Values that are neither null nor DateTime, such as text, go through
            // Convert.ToDateTime.
            return Convert.ToDateTime(value);
        }
    }
}
