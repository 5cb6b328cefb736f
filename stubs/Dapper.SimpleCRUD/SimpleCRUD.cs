// Stand-in written for this project (InventoryPlus): it replaces the Dapper.SimpleCRUD library,
// which is not served here, and was written from its callers. It has only what the project
// calls, and builds its SQL for SQLite. Values always travel as Dapper parameters; only table and
// column names, taken from the entity classes, are put into the SQL text.
//
// How an entity class maps onto its table:
// - Table: [Table("x")] on the class (inherited by subclasses), else the class name.
// - Columns: public instance properties, not indexers, with a public getter and a public setter,
//   whose type is simple (primitives, string, decimal, DateTime, byte[] and their nullables).
//   Collections and other classes are skipped, and so is a property with no setter (such as Items.selling_rate): it is never written nor read.
// - [Column("name")] maps the property to that column; selects say "[name] as [Property]" so
//   Dapper maps the value back (e.g. [Column("rowid")] on Id).
// - Editable(false), from Dapper or from System.ComponentModel.DataAnnotations (Items and
//   Heads_groups use the latter), marks a property that is not a table column (e.g.
//   UsersRole.DisplayName, General_Ledger.Head, Custom_field_master.fldval): it is left out of
//   inserts, updates AND selects, since a select must not ask for a column that does not exist.
//   Such properties are filled by hand-written queries instead.
// - Key: the property with [Dapper.Key], else the property named Id (any case). An integer key
//   is left out of inserts: SQLite assigns the rowid, Insert returns it and also stores it in the
//   key property.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Dapper
{
    public static class SimpleCRUD
    {
        /// <summary>SQL dialects this stand-in can build SQL for; the project only uses SQLite.</summary>
        public enum Dialect
        {
            SQLite
        }

        private static readonly ConcurrentDictionary<Type, EntityMap> Maps = new ConcurrentDictionary<Type, EntityMap>();

        /// <summary>Chooses the SQL dialect; SQLite is the only one.</summary>
        public static void SetDialect(Dialect dialect)
        {
        }

        /// <summary>Returns the row whose key equals id, or null (default) when there is none.</summary>
        public static T Get<T>(this IDbConnection connection, object id, IDbTransaction transaction = null)
        {
            EntityMap map = MapOf(typeof(T));
            string sql = SelectSql(map) + " where " + Quote(map.Key.Column) + " = @id";
            return connection.Query<T>(sql, new { id }, transaction, true).FirstOrDefault();
        }

        /// <summary>Returns every row of the table.</summary>
        public static IEnumerable<T> GetList<T>(this IDbConnection connection)
        {
            return connection.Query<T>(SelectSql(MapOf(typeof(T))));
        }

        /// <summary>
        /// Returns the rows matching an anonymous object: new { Group_Id = 5, type = "O" } gives
        /// "where [Group_Id] = @Group_Id and [type] = @type"; a null value gives "[col] is null".
        /// A name that matches a property of T (any case) uses that property's column name.
        /// </summary>
        public static IEnumerable<T> GetList<T>(this IDbConnection connection, object whereConditions)
        {
            EntityMap map = MapOf(typeof(T));
            DynamicParameters parameters = new DynamicParameters();
            string sql = SelectSql(map) + WhereSql(map, whereConditions, parameters);
            return connection.Query<T>(sql, parameters);
        }

        /// <summary>
        /// Returns the rows matching conditions, text appended after "select ... from [table]"
        /// (it starts with "where", may add "order by"/"limit", or is empty), with its @names
        /// taken from parameters.
        /// </summary>
        public static IEnumerable<T> GetList<T>(this IDbConnection connection, string conditions, object parameters = null, IDbTransaction transaction = null, int? commandTimeout = null)
        {
            string sql = SelectSql(MapOf(typeof(T))) + " " + conditions;
            return connection.Query<T>(sql, parameters, transaction, true, commandTimeout);
        }

        /// <summary>Counts the rows matching conditions (as in GetList; empty counts all rows).</summary>
        public static int RecordCount<T>(this IDbConnection connection, string conditions, object parameters = null)
        {
            string sql = "select count(1) from " + Quote(MapOf(typeof(T)).Table) + " " + conditions;
            return connection.ExecuteScalar<int>(sql, parameters);
        }

        /// <summary>
        /// Inserts the entity and returns the rowid SQLite gave the new row
        /// (select last_insert_rowid()). An integer key is left out of the insert and set to
        /// that id on the entity.
        /// </summary>
        public static long? Insert<TEntity>(this IDbConnection connection, TEntity entityToInsert, IDbTransaction transaction = null)
        {
            EntityMap map = MapOf(entityToInsert.GetType());
            bool autoKey = map.Key != null && IsInteger(map.Key.Property.PropertyType);
            List<ColumnMap> columns = map.Columns.Where(c => !(autoKey && c == map.Key)).ToList();

            string sql = "insert into " + Quote(map.Table)
                + " (" + string.Join(", ", columns.Select(c => Quote(c.Column)))
                + ") values (" + string.Join(", ", columns.Select(c => "@" + c.Property.Name))
                + "); select last_insert_rowid()";

            long id = connection.ExecuteScalar<long>(sql, ParametersOf(entityToInsert, columns), transaction);
            if (autoKey)
            {
                Type keyType = Nullable.GetUnderlyingType(map.Key.Property.PropertyType) ?? map.Key.Property.PropertyType;
                map.Key.Property.SetValue(entityToInsert, Convert.ChangeType(id, keyType));
            }
            return id;
        }

        /// <summary>Writes every column but the key to the row with the entity's key; returns rows affected.</summary>
        public static int Update<TEntity>(this IDbConnection connection, TEntity entityToUpdate)
        {
            EntityMap map = MapOf(entityToUpdate.GetType());
            ColumnMap key = map.Key;
            List<ColumnMap> columns = map.Columns.Where(c => c != key).ToList();

            string sql = "update " + Quote(map.Table) + " set "
                + string.Join(", ", columns.Select(c => Quote(c.Column) + " = @" + c.Property.Name))
                + " where " + Quote(key.Column) + " = @" + key.Property.Name;
            columns.Add(key);
            return connection.Execute(sql, ParametersOf(entityToUpdate, columns));
        }

        /// <summary>Deletes the row with the entity's key; returns rows affected.</summary>
        public static int Delete<T>(this IDbConnection connection, T entityToDelete)
        {
            return connection.Delete<T>(MapOf(typeof(T)).Key.Property.GetValue(entityToDelete));
        }

        /// <summary>Deletes the row of table T whose key equals id; returns rows affected.</summary>
        public static int Delete<T>(this IDbConnection connection, object id)
        {
            EntityMap map = MapOf(typeof(T));
            string sql = "delete from " + Quote(map.Table) + " where " + Quote(map.Key.Column) + " = @id";
            return connection.Execute(sql, new { id });
        }

        // ---- mapping ------------------------------------------------------------------------

        private sealed class ColumnMap
        {
            public PropertyInfo Property;
            public string Column;
        }

        private sealed class EntityMap
        {
            public string Table;
            public List<ColumnMap> Columns; // every mapped column, the key included
            public ColumnMap Key;
        }

        private static EntityMap MapOf(Type type)
        {
            return Maps.GetOrAdd(type, BuildMap);
        }

        private static EntityMap BuildMap(Type type)
        {
            TableAttribute table = type.GetCustomAttribute<TableAttribute>(true);
            EntityMap map = new EntityMap { Table = table != null ? table.Name : type.Name, Columns = new List<ColumnMap>() };

            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0) continue;
                if (p.GetGetMethod() == null || p.GetSetMethod() == null) continue;
                if (!IsSimple(p.PropertyType)) continue;
                if (IsNotEditable(p)) continue;
                ColumnAttribute column = p.GetCustomAttribute<ColumnAttribute>(true);
                map.Columns.Add(new ColumnMap { Property = p, Column = column != null ? column.Name : p.Name });
            }
            map.Key = map.Columns.FirstOrDefault(c => c.Property.IsDefined(typeof(KeyAttribute), true))
                   ?? map.Columns.FirstOrDefault(c => string.Equals(c.Property.Name, "Id", StringComparison.OrdinalIgnoreCase));
            return map;
        }

        private static bool IsNotEditable(PropertyInfo p)
        {
            EditableAttribute dapper = p.GetCustomAttribute<EditableAttribute>(true);
            if (dapper != null && !dapper.AllowEdit) return true;
            System.ComponentModel.DataAnnotations.EditableAttribute annotations =
                p.GetCustomAttribute<System.ComponentModel.DataAnnotations.EditableAttribute>(true);
            return annotations != null && !annotations.AllowEdit;
        }

        private static bool IsSimple(Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(byte[]);
        }

        private static bool IsInteger(Type type)
        {
            TypeCode code = Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type);
            return code >= TypeCode.SByte && code <= TypeCode.UInt64;
        }

        // ---- SQL pieces ---------------------------------------------------------------------

        private static string Quote(string name)
        {
            return "[" + name + "]";
        }

        private static string SelectSql(EntityMap map)
        {
            IEnumerable<string> columns = map.Columns.Select(c =>
                c.Column == c.Property.Name ? Quote(c.Column) : Quote(c.Column) + " as " + Quote(c.Property.Name));
            return "select " + string.Join(", ", columns) + " from " + Quote(map.Table);
        }

        private static string WhereSql(EntityMap map, object whereConditions, DynamicParameters parameters)
        {
            List<string> terms = new List<string>();
            foreach (PropertyInfo p in whereConditions.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                ColumnMap mapped = map.Columns.FirstOrDefault(c => string.Equals(c.Property.Name, p.Name, StringComparison.OrdinalIgnoreCase));
                string column = Quote(mapped != null ? mapped.Column : p.Name);
                object value = p.GetValue(whereConditions);
                if (value == null)
                {
                    terms.Add(column + " is null");
                }
                else
                {
                    terms.Add(column + " = @" + p.Name);
                    parameters.Add(p.Name, value);
                }
            }
            return terms.Count == 0 ? "" : " where " + string.Join(" and ", terms);
        }

        private static DynamicParameters ParametersOf(object entity, IEnumerable<ColumnMap> columns)
        {
            DynamicParameters parameters = new DynamicParameters();
            foreach (ColumnMap c in columns)
                parameters.Add(c.Property.Name, c.Property.GetValue(entity));
            return parameters;
        }
    }
}
