using System;
using System.Data.SQLite;
using System.IO;
using InventoryPlus;

// Makes the blank company file 002_InventoryPlus/data/InventoryPlus.ini from the schema script
// beside it, encrypted with DBHelper's password. Run from the repository root:
//   dotnet run --project tools/MakeCompanyFile
string data = Path.Combine("002_InventoryPlus", "data");
string target = Path.Combine(data, "InventoryPlus.ini");
File.Delete(target);
DBHelper.Instance.SqliteDBPath = target;
using (var connection = new SQLiteConnection(DBHelper.Instance.ConnectionString))
{
    connection.Open();
    using (var command = connection.CreateCommand())
    {
        command.CommandText = File.ReadAllText(Path.Combine(data, "InventoryPlus.sql"));
        command.ExecuteNonQuery();
    }
}
SQLiteConnection.ClearAllPools();
Console.WriteLine("Written " + target);
