// Stand-in written for this project (InventoryPlus): it replaces the Dapper.SimpleCRUD library,
// which is not served here, and was written from its callers in the entity classes.
//
// Only the four attributes the entity files use are defined; their [Required(...)] is the
// DataAnnotations one.
using System;

namespace Dapper
{
    /// <summary>Marks the key property that Get, Update and Delete address rows by.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class KeyAttribute : Attribute
    {
    }

    /// <summary>
    /// Editable(false) marks a property that is not a column of the table (computed or UI-only):
    /// SimpleCRUD leaves it out of selects, inserts and updates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class EditableAttribute : Attribute
    {
        public EditableAttribute(bool allowEdit)
        {
            AllowEdit = allowEdit;
        }

        public bool AllowEdit { get; private set; }
    }

    /// <summary>Maps the property to a column with another name, e.g. [Column("rowid")].</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute(string columnName)
        {
            Name = columnName;
        }

        public string Name { get; private set; }
    }

    /// <summary>Maps the class to a table with another name; without it the class name is used.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName)
        {
            Name = tableName;
        }

        public string Name { get; private set; }
    }
}
