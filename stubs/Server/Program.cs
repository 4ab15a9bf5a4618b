using Microsoft.Data.Sqlite;
var c = new SqliteConnection("Data Source=:memory:"); c.Open();
var cmd = c.CreateCommand(); cmd.CommandText = "select sqlite_version()"; Console.WriteLine(cmd.ExecuteScalar());
cmd.CommandText = "select if(1=1,'a','b')"; try { Console.WriteLine(cmd.ExecuteScalar()); } catch (Exception e) { Console.WriteLine(e.Message); }
cmd.CommandText = "select iif(1=1,'a','b')"; try { Console.WriteLine(cmd.ExecuteScalar()); } catch (Exception e) { Console.WriteLine(e.Message); }
