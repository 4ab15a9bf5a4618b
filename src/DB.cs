/*
 * Static helpers that hold all the program's SQLite access through the sqlite-net library, with
 * one generic method per table operation and CreateDatabase to build every model table. Each
 * method opens its own connection to App.DatabaseLocation, does one operation, closes it, and
 * turns any exception into a false result, an empty list or nothing at all. The methods share no
 * state apart from that path, so they can be called in any order. Insert and GetTable create a
 * missing table first, while CreateTable and InsertAll drop it, which clears its rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenroRix
{
    public class DB
    {
        /// <summary>
        /// Flag set meaning read-write access, create the file if it is missing, serialize each
        /// connection with a full mutex and use SQLite's shared cache.
        /// </summary>
        public const SQLite.SQLiteOpenFlags SQL_Flags =
              SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.FullMutex | SQLite.SQLiteOpenFlags.SharedCache;

        public DB()
        {
        }

        /// <summary>
        /// Rebuilds the table for T from its current model, which leaves it empty. Exceptions are
        /// swallowed here, so the caller gets no sign of failure.
        /// </summary>
        public static void CreateTable<T>()
            where T : new()
        {
            try
            {
                // The true argument is sqlite-net's storeDateTimeAsTicks, so DateTime columns are
                // stored as tick counts. Every connection in this class passes the same value, so
                // dates stay readable across all of the methods.
                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    // Dropping first means the new table matches T's columns exactly and has no
                    // old rows. CreateTable on its own would keep the existing rows.
                    conn.DropTable<T>();
                    conn.CreateTable<T>();
                    conn.Close();
                    conn.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        public static void DropTable<T>()
            where T : new()
        {
            try
            {
                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    conn.DropTable<T>();
                    conn.Close();
                    conn.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Inserts one object and returns true only when sqlite-net reports a nonzero inserted-row
        /// count. A null object skips the database call and returns false.
        /// </summary>
        public static bool Insert<T>(ref T _data)
        {
            bool result = false;

            try
            {
                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    if (_data != null)
                    {
                        // Makes sure the table exists, so the first insert into a new database
                        // file succeeds instead of throwing.
                        conn.CreateTable<T>();
                        if (conn.Insert(_data) != 0)
                        {
                            result = true;
                        };
                    };
                    conn.Close();
                    conn.Dispose();
                };
            }
            catch (Exception)
            {
                result = false;
            };
            return result;
        }

        /// <summary>
        /// Replaces the whole table for T with the given list rather than appending to it. For
        /// example, with an empty list the table is still dropped and recreated empty, but
        /// InsertAll returns 0, so the method reports false.
        /// </summary>
        public static bool InsertAll<T>(ref List<T> _data)
        {
            bool result = false;

            try
            {
                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    if (_data != null)
                    {
                        // Copied into a local because a lambda cannot capture a ref parameter.
                        List<T> rows = _data;
                        // Drop, create and insert run in one transaction, so a failure part way
                        // leaves the table as it was, and the exception is turned into a false result.
                        conn.RunInTransaction(() =>
                        {
                            conn.DropTable<T>();
                            conn.CreateTable<T>();
                            if (conn.InsertAll(rows) != 0)
                            {
                                result = true;
                            };
                        });
                    };
                    conn.Close();
                    conn.Dispose();
                };
            }
            catch (Exception)
            {
                result = false;
            };
            return result;
        }

        /// <summary>
        /// Deletes the row whose primary key matches the object. The result is false when no row
        /// matched, when the object is null, or when the call throws, such as when T has no primary
        /// key or no table.
        /// </summary>
        public static bool Delete<T>(ref T _data)
        {
            bool result = false;

            try
            {
                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    if (_data != null)
                    {
                        if (conn.Delete(_data) != 0)
                        {
                            result = true;
                        };
                    };
                    conn.Close();
                    conn.Dispose();
                };
            }
            catch (Exception)
            {
                result = false;
            };
            return result;
        }

        /// <summary>
        /// Deletes each object separately, with no shared transaction. The result is true if at
        /// least one delete removed a row. For example, with three objects where only the second
        /// exists in the table, the result is true. An exception part way through keeps the deletes
        /// already done but returns false.
        /// </summary>
        public static bool DeleteAll<T>(ref List<T> _data)
        {
            bool result = false;

            try
            {
                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    if (_data != null)
                    {
                        foreach (T row in _data)
                        {
                            if (conn.Delete(row) != 0)
                            {
                                result = true;
                            };
                        };
                    };
                    conn.Close();
                    conn.Dispose();
                };
            }
            catch (Exception)
            {
                result = false;
            };
            return result;
        }

        /// <summary>
        /// Updates the row with the same primary key as the object. This method does not create the
        /// table, so a missing table throws and gives false.
        /// </summary>
        public static bool Update<T>(ref T _data)
        {
            bool result = false;

            try
            {
                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    if (_data != null)
                    {
                        if (conn.Update(_data) != 0)
                        {
                            result = true;
                        };
                    };
                    conn.Close();
                    conn.Dispose();
                };
            }
            catch (Exception)
            {
                result = false;
            };
            return result;
        }

        /// <summary>
        /// sqlite-net adds up the rows changed across the list. The result is true when that total
        /// is above zero, so one match among many objects is enough.
        /// </summary>
        public static bool UpdateAll<T>(ref List<T> _data)
        {
            bool result = false;

            try
            {
                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    if (_data != null)
                    {
                        result = conn.UpdateAll(_data) > 0;
                    };
                    conn.Close();
                    conn.Dispose();
                };
            }
            catch (Exception)
            {
                result = false;
            };
            return result;
        }

        /// <summary>
        /// Returns every row of T's table, or an empty list when the read fails. The caller
        /// therefore cannot tell a failed read from an empty table.
        /// </summary>
        public static List<T> GetTable<T>()
            where T : new()
        {
            List<T> dataList = new List<T>();

            try
            {
                using (SQLite.SQLiteConnection conn = new SQLite.SQLiteConnection(App.DatabaseLocation, true))
                {
                    // Creating the table first means reading from a new database gives an empty
                    // list instead of an error.
                    conn.CreateTable<T>();
                    dataList = conn.Table<T>().ToList<T>();
                    conn.Close();
                    conn.Dispose();
                };
            }
            catch (Exception)
            {
            };
            return dataList;
        }

        /// <summary>
        /// Rebuilds every model table in the listed order, each on its own connection. Because
        /// CreateTable drops before creating, calling this erases all stored data.
        /// </summary>
        public static bool CreateDatabase()
        {
            bool result = false;

            try
            {
                // CreateTable catches its own exceptions, so a table that fails to build is
                // skipped and the later calls still run. This catch therefore rarely sees a table
                // error.
                CreateTable<Models.Usuario>();
                CreateTable<Models.UsuarioJornada>();

                CreateTable<Models.AppLog>();
                CreateTable<Models.AppMenu>();
                CreateTable<Models.MenuApp>();
                CreateTable<Models.Turno>();
                CreateTable<Models.Parametro>();
                CreateTable<Models.TabGen>();
                CreateTable<Models.Mensagem>();
                CreateTable<Models.UserLink>();

                CreateTable<Models.Empresa>();
                CreateTable<Models.Filial>();
                CreateTable<Models.EstrCom>();
                CreateTable<Models.Equipe>();
                CreateTable<Models.Rota>();
                CreateTable<Models.Segmento>();
                CreateTable<Models.RamoAtv>();
                CreateTable<Models.GrpCli>();
                CreateTable<Models.OperFat>();
                CreateTable<Models.OperFatF>();
                CreateTable<Models.OperFatC>();
                CreateTable<Models.OperFatTP>();
                CreateTable<Models.FormaPgto>();
                CreateTable<Models.FormaCvto>();
                CreateTable<Models.CondVcto>();
                CreateTable<Models.CondVctoF>();
                CreateTable<Models.Transp>();
                CreateTable<Models.Cliente>();
                CreateTable<Models.ClienteVis>();
                CreateTable<Models.ClienteJornada>();
                CreateTable<Models.ClienteAtividade>();
                CreateTable<Models.ClienteDesc>();

                CreateTable<Models.LinProd>();
                CreateTable<Models.Produto>();
                CreateTable<Models.TabPreco>();
                CreateTable<Models.TabPrecoP>();
                CreateTable<Models.TabPrecoFX>();
                CreateTable<Models.TabDescFX>();
                CreateTable<Models.TabFrete>();
                CreateTable<Models.TabFreteLoc>();
                CreateTable<Models.TabFreteEmb>();
                CreateTable<Models.TabCombo>();
                CreateTable<Models.TabComboP>();
                CreateTable<Models.TabComboS>();
                CreateTable<Models.TabPrazo>();

                CreateTable<Models.Frota>();
                CreateTable<Models.Pessoa>();

                CreateTable<Models.RedeRegra>();

                CreateTable<Models.Crec>();
                CreateTable<Models.MovVda>();
                CreateTable<Models.MetaVda>();
                CreateTable<Models.OrcVda>();

                CreateTable<Models.Pedido>();
                CreateTable<Models.PedCol>();
                CreateTable<Models.PedSug>();
                CreateTable<Models.CargaPedido>();

                CreateTable<Models.PedidoItem>();
                CreateTable<Models.PedColItem>();
                CreateTable<Models.PedSugItem>();

                CreateTable<Models.ClienteOco>();

                CreateTable<Models.GrpBem>();
                CreateTable<Models.Bem>();
                CreateTable<Models.Equipamento>();
                CreateTable<Models.MaoObra>();

                CreateTable<Models.OrdemServ>();
                CreateTable<Models.OrdemServB>();
                CreateTable<Models.OrdemServD>();
                CreateTable<Models.OrdemServE>();
                CreateTable<Models.OrdemServM>();
                CreateTable<Models.OrdemServP>();
                CreateTable<Models.OrdemServT>();

                CreateTable<Models.Comodato>();
                CreateTable<Models.ComodatoE>();

                CreateTable<Models.OrdemProd>();
                CreateTable<Models.OrdemProdA>();

                CreateTable<Models.Agenda>();
                CreateTable<Models.Acordo>();

                CreateTable<Models.GrpPesq>();
                CreateTable<Models.ClientePesq>();
                CreateTable<Models.Pesq>();

                CreateTable<Models.FileStorage>();

                // True here means only that every call returned, not that every table was built.
                result = true;
            }
            catch (Exception)
            {
                result = false;
            };
            return result;
        }
    }
}
