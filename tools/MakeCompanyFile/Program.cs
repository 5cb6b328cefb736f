using System;
using System.Data.SQLite;
using System.IO;
using Dapper;
using InventoryPlus;

// Makes the blank company file InventoryPlus/data/InventoryPlus.ini from the schema script
// beside it, encrypted with DBHelper's password. Run from the repository root:
//   dotnet run --project tools/MakeCompanyFile
string data = Path.Combine("InventoryPlus", "data");
string target = Path.Combine(data, "InventoryPlus.ini");
File.Delete(target);
DBHelper.Instance.SqliteDBPath = target;
DBHelper.Instance.DbConnection.Execute(File.ReadAllText(Path.Combine(data, "InventoryPlus.sql")));
DBHelper.Instance.Close();
SQLiteConnection.ClearAllPools();
Console.WriteLine("Written " + target);
