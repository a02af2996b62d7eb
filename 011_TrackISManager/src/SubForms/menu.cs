/*
 * Defines an untyped DataSet with worker, menu_action and menu_action_type tables, and one adapter
 * per table that builds its SQL from a table name and a column list. Each adapter call opens its
 * own connection from the settings and builds a fresh SqlDataAdapter. New rows get temporary
 * negative ids. The insert command reads back the row the database created, so the id is replaced
 * after saving. The relation carries that new worker id into the worker's menu actions.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TrackIS.Manager
{
    /// <summary>
    /// The mobile menu data: workers, the action types and the actions given to each worker
    /// (tables of the same names, joined by the worker relation the screen binds to).
    /// </summary>
    public class menu : DataSet
    {
        public menu()
        {
            worker = Table("worker", ("id", typeof(int)), ("pin", typeof(string)), ("full_name", typeof(string)));
            menu_action = Table("menu_action", ("id", typeof(int)), ("action_title", typeof(string)), ("id_menu_action_type", typeof(int)), ("id_worker", typeof(int)));
            menu_action_type = Table("menu_action_type", ("id", typeof(int)), ("action_description", typeof(string)));
            // The relation also adds a foreign key constraint that cascades updates. When a new
            // worker's temporary id is replaced on insert, its menu_action rows get the real id,
            // so workers are saved before their actions.
            Relations.Add("FK__menu_acti__id_wo__3552E9B6", worker.Columns["id"], menu_action.Columns["id_worker"]);
        }

        public DataTable worker { get; }
        public DataTable menu_action { get; }
        public DataTable menu_action_type { get; }

        private DataTable Table(string name, params (string name, System.Type type)[] columns)
        {
            var table = Tables.Add(name);
            foreach (var column in columns) table.Columns.Add(column.name, column.type);
            var id = table.Columns["id"];
            // New rows count down from -1 (-1, -2, ...), so they stay distinct among themselves
            // until the database assigns the real ids.
            id.AutoIncrement = true;
            id.AutoIncrementSeed = -1;
            id.AutoIncrementStep = -1;
            // A primary key on id lets Fill merge returned rows by id, which lets the inserted
            // row's id be replaced.
            table.PrimaryKey = new[] { id };
            return table;
        }
    }
}

namespace TrackIS.Manager.menuTableAdapters
{
    /// <summary>
    /// Reads and writes one table of <see cref="menu"/> at the connection string in the settings,
    /// with the plain SELECT, INSERT, UPDATE and DELETE statements of its columns.
    /// </summary>
    public abstract class TableAdapter
    {
        private readonly string table;
        private readonly string[] columns;
        protected TableAdapter(string table, params string[] columns) { this.table = table; this.columns = columns; }
        /// <summary>
        /// When true, Fill empties the table first, so a refill does not keep rows deleted in the
        /// database.
        /// </summary>
        public bool ClearBeforeFill { get; set; } = true;

        protected SqlConnection Connection() => new SqlConnection(Properties.Settings.Default.TrackIS_ConnectionString);

        private SqlDataAdapter Adapter(SqlConnection connection)
        {
            string list = string.Join(", ", columns);
            string select = $"SELECT id, {list} FROM [{table}]";
            var adapter = new SqlDataAdapter(select, connection);
            // For worker this is "INSERT INTO [worker] (pin, full_name) VALUES (@pin, @full_name);
            // SELECT id, pin, full_name FROM [worker] WHERE id = SCOPE_IDENTITY()".
            adapter.InsertCommand = Command($"INSERT INTO [{table}] ({list}) VALUES (@{string.Join(", @", columns)}); {select} WHERE id = SCOPE_IDENTITY()", connection, columns);
            // The row the final SELECT returns is copied back into the DataRow, which replaces the
            // temporary negative id.
            adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.FirstReturnedRecord;
            // For worker this is "UPDATE [worker] SET pin = @pin, full_name = @full_name WHERE id
            // = @id". Every column is written, not just the changed ones.
            adapter.UpdateCommand = Command($"UPDATE [{table}] SET {string.Join(", ", columns.Select(c => c + " = @" + c))} WHERE id = @id", connection, columns.Concat(new[] { "id" }));
            adapter.DeleteCommand = Command($"DELETE FROM [{table}] WHERE id = @id", connection, new[] { "id" });
            return adapter;
        }

        private static SqlCommand Command(string text, SqlConnection connection, IEnumerable<string> parameters)
        {
            var command = new SqlCommand(text, connection);
            // SourceColumn makes the adapter fill each parameter from the same-named column of the
            // row it is saving.
            foreach (string name in parameters) command.Parameters.Add(new SqlParameter { ParameterName = "@" + name, SourceColumn = name });
            return command;
        }

        public int Fill(DataTable dataTable)
        {
            if (ClearBeforeFill) dataTable.Clear();
            // Fill opens and closes the connection by itself and returns the number of rows added
            // to the table.
            using (var connection = Connection()) return Adapter(connection).Fill(dataTable);
        }

        public int Update(menu dataSet)
        {
            // Saves only the rows of this adapter's table in the DataSet and returns the number of
            // rows affected.
            using (var connection = Connection()) return Adapter(connection).Update(dataSet, table);
        }
    }

    public class workerTableAdapter : TableAdapter
    {
        public workerTableAdapter() : base("worker", "pin", "full_name") { }

        /// <summary>Deletes the worker and the menu actions given to it.</summary>
        public int DeleteQuery(int? id)
        {
            using (var connection = Connection())
            using (var command = new SqlCommand("DELETE FROM [menu_action] WHERE id_worker = @id; DELETE FROM [worker] WHERE id = @id", connection))
            {
                // A null id is sent as NULL, and "= NULL" matches no row, so nothing is deleted
                // and 0 is returned.
                command.Parameters.AddWithValue("@id", (object)id ?? System.DBNull.Value);
                connection.Open();
                // The result counts rows from both statements. For example, a worker with three
                // actions gives 4.
                return command.ExecuteNonQuery();
            }
        }
    }

    public class menu_actionTableAdapter : TableAdapter { public menu_actionTableAdapter() : base("menu_action", "action_title", "id_menu_action_type", "id_worker") { } }

    public class menu_action_typeTableAdapter : TableAdapter { public menu_action_typeTableAdapter() : base("menu_action_type", "action_description") { } }

    public class TableAdapterManager
    {
        public enum UpdateOrderOption { InsertUpdateDelete, UpdateInsertDelete }
        public UpdateOrderOption UpdateOrder { get; set; }
        public bool BackupDataSetBeforeUpdate { get; set; }
        public workerTableAdapter workerTableAdapter { get; set; }
        public menu_actionTableAdapter menu_actionTableAdapter { get; set; }
        public menu_action_typeTableAdapter menu_action_typeTableAdapter { get; set; }
    }
}
