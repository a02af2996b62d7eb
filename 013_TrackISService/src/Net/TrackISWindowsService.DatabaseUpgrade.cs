/*
 * Brings the service's SQL Server schema up to date by running numbered upgrade steps 2 through 23
 * over one connection, and records progress in a one-row database_version table. The stored step
 * number is read once at the start. A step runs when that number is at most its own number minus
 * one; it applies guarded DDL and seed rows, then writes its own number back. The number read at
 * the start is never refreshed, so once one step runs every later step runs too. No transaction
 * wraps the work, so a failure keeps earlier statements and the last finished step number.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Extensions.Hosting;
using TrackIS.DataModel;
using TrackIS.SharedMethods;
using Symbol.RFID3;
using TrackIS.Connector.Qualenix.Gate;
using TrackIS.Connector.BRISALIO.Pralnica.In.Prese.Net;
using S7.Net;
using Microsoft.Extensions.Logging;
using TrackIS.Connector.BRISALIO.PralnaLinija.Torronix;
using System.IO.Ports;
using Opc.Ua;
using Serilog;
using System.Net.Sockets;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Data.SqlClient;
using Microsoft.Extensions.Configuration;

namespace TrackIS.Service.Net
{
    /// <summary>
    /// This class represents a Windows Service for the TrackIS application.
    /// It inherits from BackgroundService to provide a background service that continuously runs
    /// and handles various tasks related to data processing and reader management.
    /// The class initializes database connections, manages readers, processes data changes, and triggers events based on the processed data.
    /// It utilizes dependency injection to obtain services such as ILogger and IConfiguration.
    /// </summary>
    public partial class TrackISWindowsService : BackgroundService
    {
        /// <summary>
        /// This method checks the database and upgrades it if necessary.
        /// It creates a new table called `database_version` to store the current version of the database and the machine name.
        /// If the table does not exist, it creates it and sets the initial version to 1.
        /// </summary>
        private void CheckDatabaseAndUpgrade()
        {
            // Opens one connection from the shared connection string and keeps it for every step,
            // so all statements run in order on the same session. Session settings such as
            // IDENTITY_INSERT therefore carry over from one statement to the next until switched
            // off. Leaving the using block closes and disposes the connection, including when a
            // statement throws partway through a step.
            using (SqlConnection connection = new SqlConnection(CommonVariables.Instance.ConnectionString))
            {
                // If the server cannot be reached or the login is refused, Open throws and no step
                // runs at all; the exception leaves this method unhandled and goes to whatever
                // called it.
                connection.Open();

                // Zero stands for "nothing read yet". It stays zero when the version table is new
                // or empty, and zero satisfies the condition of every step below, so an empty
                // database passes through steps 2 to 23 in one call.
                int databaseVersion = 0;
                // Each command is created with empty text, and the text is set just before
                // execution. Inside a step the same command object is reused by swapping
                // CommandText, which keeps one command per step rather than one per statement.
                using (SqlCommand command = new SqlCommand("", connection))
                {
                    // Creates the version table only when no table of that name exists. id is an
                    // identity key, id_database_version holds the finished step number, and
                    // read_point_count is nullable text that stays empty until step 2 fills it.
                    command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES 
                            WHERE TABLE_NAME = 'database_version')
                        BEGIN
	                        CREATE TABLE [dbo].[database_version]
                            (
                                [id] int NOT NULL PRIMARY KEY IDENTITY,
                                [id_database_version] int NOT NULL, 
	                            [read_point_count] NVARCHAR(500) NULL, 
                            )
                        END;";
                    // On a database that already has the table, the guard skips the CREATE and
                    // this call has no effect, so it can run on every start of the service.
                    command.ExecuteNonQuery();
                }

                // A second command decides between reading the stored step and seeding the first
                // row, so the rest of the method always works against a table that holds a row.
                using (SqlCommand command = new SqlCommand("", connection))
                {
                    // Counting rows first lets an empty table be seeded with step 1 instead of
                    // being read, so the UPDATE statements in later steps have a row to change.
                    command.CommandText = @"SELECT COUNT(*) FROM database_version";
                    // COUNT(*) comes back as a boxed int, which Convert.ToInt32 turns into a plain
                    // int; a freshly created table gives 0 here and takes the seeding branch.
                    Int32 specificVersion = Convert.ToInt32(command.ExecuteScalar());

                    // Any count above zero takes the read branch, including a table that somehow
                    // holds more than one row.
                    if (specificVersion > 0)
                    {
                        // ExecuteScalar returns the first column of the first row the server sends
                        // back. With the single row this method keeps, that is the last finished
                        // step number.
                        command.CommandText = @"SELECT id_database_version FROM database_version";
                        // Example: a stored 14 sets databaseVersion to 14. The blocks guarded by
                        // 13 or less are skipped, and the blocks guarded by 14 and above run, so
                        // steps 15 through 23 are applied in order.
                        databaseVersion = Convert.ToInt32(command.ExecuteScalar());
                    }
                    else
                    {
                        // Seeds the table with step 1. databaseVersion is deliberately left at 0,
                        // so every block from step 2 onward still runs in this call, and each
                        // block's closing UPDATE moves the stored number forward one step at a
                        // time.
                        command.CommandText = @"INSERT INTO database_version(id_database_version) VALUES(@id_database_version)";
                        // The command has carried no parameters yet; clearing leaves
                        // @id_database_version as the only value bound to the insert.
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 1);
                        // After this insert the table holds exactly one row. Every later UPDATE on
                        // database_version has no WHERE clause and changes that one row.
                        command.ExecuteNonQuery();
                    }
                }

                #region VERSION 2
                //UPGRADE TO 2 -> version 2 first upgrade
                if (databaseVersion <= 1)
                {
                    // Step 2 runs when the read version is 0 or 1. Both of its statements share
                    // this command, and the parameters are cleared between them so each text sees
                    // only its own value.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // Writes the same value into read_point_count of every row in the version
                        // table. The value stored is whatever SharedFunctions.EncryptNumber
                        // returns, not the plain input text.
                        command.CommandText = @"UPDATE database_version SET read_point_count = @read_point_count";
                        command.Parameters.Clear();
                        // The input is the machine name, a semicolon and the number 1, with the
                        // int turned into text by string concatenation. On a host named HOST01 the
                        // string handed to EncryptNumber is HOST01;1.
                        command.Parameters.AddWithValue("@read_point_count", SharedFunctions.EncryptNumber(Environment.MachineName + ";" + 1));
                        command.ExecuteNonQuery();

                        // Marks step 2 done only after the column write. If the write above
                        // throws, the stored number stays at 1 and the whole step is tried again
                        // on the next start.
                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 2);
                        // From here on each step ends with the same UPDATE pattern: clear, bind
                        // the new step number, execute.
                        command.ExecuteNonQuery();
                    }
                }
                #endregion

                //--------------------------------------------------------------------------
                #region VERSION 3

                //UPGRADE TO 3 -> version 3 second upgrade -> create new table worker for saving workers, with columns pin and full_name
                if (databaseVersion <= 2)
                {
                    // Step 3 runs when the read version is 2 or lower, which includes a freshly
                    // seeded database where the read version is 0.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // Creates worker with an identity key, a required four-character pin and a
                        // required name of up to 50 characters. The unique constraint on pin
                        // rejects a second worker with the same pin, so a second insert with pin
                        // 1234 fails.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES 
                            WHERE TABLE_NAME = 'worker')
                        BEGIN
	                       CREATE TABLE [dbo].[worker]
                            (
	                            [id] INT NOT NULL PRIMARY KEY IDENTITY, 
                                [pin] NVARCHAR(4) NOT NULL, 
                                [full_name] NVARCHAR(50) NOT NULL, 
                                CONSTRAINT [AK_worker_unique_combination_constraint] UNIQUE ([pin])
                            )
                        END;";
                        // The table is looked up by name, so running this again on a database that
                        // has worker leaves it unchanged.
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 3);
                        // The stored number becomes 3 only after worker exists, which step 8 and
                        // step 21 both depend on.
                        command.ExecuteNonQuery();
                    }
                }
                #endregion

                //--------------------------------------------------------------------------
                #region VERSION 4
                //UPGRADE TO 4 -> version 4 -> add new tables rfid_to_data, for saving read RFIDs from scale, and status
                if (databaseVersion <= 3.0)
                {
                    // The guard compares against 3.0. The int version is widened to double for the
                    // comparison, so the block runs exactly when the read version is 3 or lower,
                    // like the other steps.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // rfid_to_data holds one row per read tag with product and order codes of
                        // up to 128 characters, optional JSON text, and a status that is 0
                        // whenever an insert leaves it out.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES 
                            WHERE TABLE_NAME = 'rfid_to_data')
                        BEGIN
	                       CREATE TABLE [dbo].[rfid_to_data]
                            (
	                            [id] INT NOT NULL PRIMARY KEY IDENTITY, 
                                [tag_id] NVARCHAR(128) NOT NULL,
                                [product_code] NVARCHAR(128) NOT NULL,
                                [work_order] NVARCHAR(128) NOT NULL,
                                [json_data] NVARCHAR(max) NULL,
                                [status] INT NOT NULL DEFAULT 0,
                            )
                        END;";
                        // Guarded by table name, so a rerun after a failed step leaves an existing
                        // rfid_to_data untouched.
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 4);
                        command.ExecuteNonQuery();
                    }

                }
                #endregion

                //--------------------------------------------------------------------------
                #region VERSION 5
                //UPGRADE TO 5 -> version 5 -> rfid_to_data add insert_date timestamp for day limiting
                if (databaseVersion <= 4)
                {
                    // Step 5 adds a timestamp column to rfid_to_data; the
                    // INFORMATION_SCHEMA.COLUMNS check leaves an existing column as it is.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // The new column is NOT NULL with a default, so SQL Server fills every
                        // existing row with the time the ALTER runs. Rows inserted before step 5
                        // therefore all share one timestamp rather than their real insert times.
                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                    WHERE TABLE_NAME = 'rfid_to_data'
                                    AND COLUMN_NAME = 'insert_date')	
                        BEGIN
                            ALTER TABLE [rfid_to_data] ADD insert_date DATETIME NOT NULL DEFAULT (GETDATE());
                        END; ";
                        // Runs after step 4 in the same call, so rfid_to_data exists by now even
                        // on a new database.
                        command.ExecuteNonQuery();
                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 5);
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 6
                //UPGRADE TO 6 -> read_point new columns                            
                //exclude_static_tags BIT NOT NULL DEFAULT 0;
                //static_tag_treshold_in_ms INT NOT NULL DEFAULT 0;    
                if (databaseVersion <= 5)
                {
                    // Step 6 adds two settings to read_point. That table is not created by this
                    // method and must already exist; if it does not, the ALTER throws, the method
                    // stops, and the stored number stays at 5.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // exclude_static_tags is a NOT NULL bit with default 0, so every existing
                        // read point gets 0 while the column is added, with no separate UPDATE.
                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                    WHERE TABLE_NAME = 'read_point'
                                    AND COLUMN_NAME = 'exclude_static_tags')	
                        BEGIN
                            ALTER TABLE [read_point] ADD exclude_static_tags BIT NOT NULL DEFAULT 0;
                        END; ";
                        command.ExecuteNonQuery();
                        // The threshold column has its own check, so if an earlier run added only
                        // the first column before failing, this one is still added on the rerun.
                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                    WHERE TABLE_NAME = 'read_point'
                                    AND COLUMN_NAME = 'static_tag_treshold_in_ms')	
                        BEGIN
                            ALTER TABLE [read_point] ADD static_tag_treshold_in_ms INT NOT NULL DEFAULT 0;
                        END; ";
                        // Existing read points get a threshold of 0 from the NOT NULL default.
                        command.ExecuteNonQuery();
                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 6);
                        // Stored number 6 is written only once both columns exist.
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 7
                //UPGRADE TO 7 -> database update to 7 -> new tag_id constraint                                
                if (databaseVersion <= 6)
                {
                    // Step 7 adds a unique constraint on rfid.tag_id; the rfid table must already
                    // exist for this to succeed.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // There is no existence check here, so only the version gate keeps it from
                        // running twice; constraint names must be unique, so a second add under
                        // UQ_rfid_tag_id would be refused. WITH NOCHECK affects only foreign key
                        // and check constraints, so the unique index is still built over existing
                        // rows, and two rows sharing a tag_id make it fail and leave the stored
                        // number at 6.
                        command.CommandText = @"ALTER TABLE rfid WITH NOCHECK
                                                ADD CONSTRAINT UQ_rfid_tag_id UNIQUE (tag_id); ";
                        command.ExecuteNonQuery();
                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 7);
                        // Once this runs, any later insert into rfid with a tag_id that is already
                        // present is refused by the server.
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 8
                //UPGRADE TO 8 -> new tables for remote logging                                
                if (databaseVersion <= 7)
                {
                    // Step 8 creates the lookup and log tables for menu actions and seeds two
                    // action types by fixed id.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // menu_action_type takes ids from the caller, not an identity, so the
                        // seeded rows can keep fixed numbers such as 10001 across databases.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'menu_action_type')	
                        BEGIN
                            CREATE TABLE menu_action_type (
                                                    id INT PRIMARY KEY NOT NULL,
                                                    action_description NVARCHAR(250) NOT NULL,
                                                    ); 
                        END;";
                        command.ExecuteNonQuery();

                        // menu_action is created after menu_action_type because it holds a foreign
                        // key to it. It also references worker from step 3, which is one reason
                        // the steps must run in number order. id_worker may be NULL; the action
                        // type may not.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'menu_action')	
                        BEGIN
                            CREATE TABLE menu_action (
                                                    id INT IDENTITY(1,1) PRIMARY KEY,
                                                    action_title NVARCHAR(250) NOT NULL,
                                                    id_menu_action_type INT FOREIGN KEY REFERENCES menu_action_type(id) NOT NULL,
                                                    id_worker INT FOREIGN KEY REFERENCES worker(id) NULL
                                                    ); 
                        END;";
                        command.ExecuteNonQuery();

                        // MERGE works as an upsert keyed on id: a row with that id gets its
                        // description overwritten, and a missing id is inserted. Running it again
                        // with the same values changes nothing visible.
                        command.CommandText = @"
                        MERGE INTO menu_action_type AS target
                        USING (SELECT @id AS id, @action_description AS action_description) AS source
                        ON (target.id = source.id)
                        WHEN MATCHED THEN
                            UPDATE SET target.action_description = source.action_description
                        WHEN NOT MATCHED THEN
                            INSERT (id, action_description)
                            VALUES (source.id, source.action_description);
                        ";
                        // The same MERGE text runs twice with different values; clearing before
                        // each pair of AddWithValue calls means each execution binds only its own
                        // id and description.
                        command.Parameters.Clear();
                        // Example: with @id 10001, a table without that id gains a new row, while
                        // a table that already has 10001 gets its description replaced by the text
                        // below.
                        command.Parameters.AddWithValue("@id", 10001);
                        command.Parameters.AddWithValue("@action_description", "SELVIREN Delovni nalogi");
                        command.ExecuteNonQuery();

                        // Second upsert, id 10002, reusing the MERGE text already set on the
                        // command.
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 10002);
                        command.Parameters.AddWithValue("@action_description", "Uparjanje RFID");
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        // The stored number becomes 8 only after both seed rows are in place.
                        command.Parameters.AddWithValue("@id_database_version", 8);
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 9
                //UPGRADE TO 9 -> input events to intput_event_type -> [IO_PORT, DATABASE, SIEMENS]
                if (databaseVersion <= 8)
                {
                    // Step 9 adds event type tables and web request columns, removes the older PLC
                    // addressing columns, and creates the roof info, booking and triplet tables.
                    // Every statement shares one command and no transaction, so a failure keeps
                    // what already ran and the whole step repeats on the next start, relying on
                    // each statement's guard.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // input_event_type uses an identity that starts at 0 and steps by 1, so
                        // the four seeded rows take ids 0 to 3. The seed sits inside the same IF
                        // as the CREATE, so rows are added only when the table is created and
                        // never again on a rerun.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'input_event_type') 
	                        BEGIN 
		                        CREATE TABLE input_event_type ( 
			                        id int PRIMARY KEY IDENTITY(0,1) NOT NULL 
			                        ,name nvarchar(60) NOT NULL 
		                        ); 
		                        INSERT INTO input_event_type (name) 
		                        VALUES 
		                        ('IO_PORT'),  
		                        ('DATABASE'),  
		                        ('SIEMENS'),  
		                        ('WEB_API'); 
	                        END;
                        ";
                        // input_event_type must exist before the next statement, whose foreign key
                        // points at it.
                        command.ExecuteNonQuery();

                        // Adds the type column to event_input as NOT NULL with default 0, which
                        // writes 0 into every existing row. The foreign key added next needs a row
                        // with id 0 in input_event_type, and the seed above supplies it. Both
                        // ALTERs share one guard, so the key is added only together with the
                        // column.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_input'
                            AND COLUMN_NAME = 'id_input_event_type')
	                        BEGIN
                                ALTER TABLE event_input 
                                ADD id_input_event_type int NOT NULL DEFAULT 0;

                                ALTER TABLE event_input 
                                ADD CONSTRAINT FK_event_input_id_input_event_type 
                                FOREIGN KEY(id_input_event_type) REFERENCES input_event_type(id);
                            END; 
                        ";
                        command.ExecuteNonQuery();

                        // output_event_type mirrors the input table: its ids again start at 0, and
                        // it is seeded only when created.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'output_event_type') 
	                        BEGIN 
		                        CREATE TABLE output_event_type ( 
			                        id int PRIMARY KEY IDENTITY(0,1) NOT NULL 
			                        ,name nvarchar(60) NOT NULL 
		                        ); 
		                        INSERT INTO output_event_type (name) 
		                        VALUES 
		                        ('IO_PORT'),  
		                        ('DATABASE'),  
		                        ('SIEMENS'),  
		                        ('WEB_API'); 
	                        END;
                        ";
                        command.ExecuteNonQuery();

                        // Same pattern for event_output: default 0 points every existing output
                        // row at the first seeded output type, so the new foreign key holds at
                        // once.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'id_output_event_type')
	                        BEGIN
                                ALTER TABLE event_output
                                ADD id_output_event_type int NOT NULL DEFAULT 0;

                                ALTER TABLE event_output
                                ADD CONSTRAINT FK_event_output_id_output_event_type 
                                FOREIGN KEY(id_output_event_type) REFERENCES output_event_type(id);
                            END; 
                        ";
                        command.ExecuteNonQuery();

                        // http_request_type must exist before the foreign key from event_output
                        // added a few statements below. Its two seeded rows get ids 0 and 1 from
                        // the identity.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'http_request_type') 
                        BEGIN 
	                        CREATE TABLE http_request_type ( 
		                        id INT PRIMARY KEY IDENTITY(0,1) NOT NULL 
		                        , type NVARCHAR(60) NOT NULL 
	                        ); 

	                        INSERT INTO http_request_type (type) 
                            VALUES 
	                            ('GET'),  
	                            ('POST'); 
                        END;
                        ";
                        command.ExecuteNonQuery();


                        // The endpoint column is nullable with no default, so existing output rows
                        // get NULL and the web settings stay empty until filled.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'web_event_endpoint')
                         BEGIN
                                ALTER TABLE event_output
                                ADD web_event_endpoint NVARCHAR(1000);
                            END; 
                        ";
                        command.ExecuteNonQuery();

                        // id_web_event_request_type defaults to 0, the first seeded request type,
                        // so every existing output row satisfies the foreign key as it is added.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'id_web_event_request_type')
                         BEGIN
                                ALTER TABLE event_output
                                ADD id_web_event_request_type int NOT NULL DEFAULT 0;

                                ALTER TABLE event_output
                                ADD CONSTRAINT FK_event_output_id_web_event_request_type
                                FOREIGN KEY(id_web_event_request_type) REFERENCES http_request_type(id);

                            END; 
                        ";
                        command.ExecuteNonQuery();

                        // The web columns come in key and value pairs for the URL, query, JSON and
                        // header parts, all nullable NVARCHAR(MAX). Each column has its own
                        // guarded ALTER, so a rerun adds only the ones still missing.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'web_event_url_keys')
                         BEGIN
                                ALTER TABLE event_output
                                ADD web_event_url_keys NVARCHAR(MAX);
                            END; 
                        ";

                        command.ExecuteNonQuery();

                        // Value column paired with the URL keys column above.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'web_event_url_values')
                         BEGIN
                                ALTER TABLE event_output
                                ADD web_event_url_values NVARCHAR(MAX);
                            END; 
                        ";

                        command.ExecuteNonQuery();

                        // Query keys, added on the same terms as the URL pair.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'web_event_query_keys')
                         BEGIN
                                ALTER TABLE event_output
                                ADD web_event_query_keys NVARCHAR(MAX);
                            END; 
                        ";

                        command.ExecuteNonQuery();

                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'web_event_query_values')
                         BEGIN
                                ALTER TABLE event_output
                                ADD web_event_query_values NVARCHAR(MAX);
                            END; 
                        ";

                        command.ExecuteNonQuery();

                        // JSON body keys; the matching values column follows.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'web_event_JSON_keys')
                         BEGIN
                                ALTER TABLE event_output
                                ADD web_event_JSON_keys NVARCHAR(MAX);
                            END; 
                        ";

                        command.ExecuteNonQuery();

                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'web_event_JSON_values')
                         BEGIN
                                ALTER TABLE event_output
                                ADD web_event_JSON_values NVARCHAR(MAX);
                            END; 
                        ";

                        command.ExecuteNonQuery();


                        // Header keys and, next, header values complete the four pairs.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'web_event_headers_keys')
                         BEGIN
                                ALTER TABLE event_output
                                ADD web_event_headers_keys NVARCHAR(MAX);
                            END; 
                        ";

                        command.ExecuteNonQuery();


                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'web_event_headers_values')
                         BEGIN
                                ALTER TABLE event_output
                                ADD web_event_headers_values NVARCHAR(MAX);
                            END; 
                        ";

                        command.ExecuteNonQuery();

                        // Removal starts here. Three older addressing columns and one key column
                        // are dropped from both event tables, each guarded by IF EXISTS, so a
                        // rerun skips whatever is already gone. Any data held in those columns is
                        // lost.
                        command.CommandText = @"
                            IF EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_input'
                            AND COLUMN_NAME = 'siemens_block')
	                        BEGIN
                                ALTER TABLE event_input DROP COLUMN siemens_block;
                            END;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                            IF EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'siemens_block')
	                        BEGIN
                                ALTER TABLE event_output DROP COLUMN siemens_block;
                            END;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_input'
                            AND COLUMN_NAME = 'siemens_start_byte')
	                        BEGIN
                                ALTER TABLE event_input DROP COLUMN siemens_start_byte;
                            END;";
                        // Start byte column, dropped from event_input and then from event_output.
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'siemens_start_byte')
	                        BEGIN
                                ALTER TABLE event_output DROP COLUMN siemens_start_byte;
                            END;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_input'
                            AND COLUMN_NAME = 'siemens_start_bit')
	                        BEGIN
                                ALTER TABLE event_input DROP COLUMN siemens_start_bit;
                            END; ";

                        // Start bit column on event_input; the event_output copy follows.
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'siemens_start_bit')
	                        BEGIN
                                ALTER TABLE event_output DROP COLUMN siemens_start_bit;
                            END; ";

                        command.ExecuteNonQuery();

                        // Both foreign keys into the PLC data type table are dropped before its
                        // key columns and before the table itself, because SQL Server refuses to
                        // drop a column or a table that a foreign key still uses. Moving these two
                        // statements further down would make the drops after them fail.
                        command.CommandText = @"IF EXISTS (
                            SELECT 1
                            FROM sys.foreign_keys
                            WHERE name = 'FK_event_input_to_siemens_data_type'
                               AND parent_object_id = OBJECT_ID('event_input')
                            )
                            BEGIN
                                ALTER TABLE event_input
                                DROP CONSTRAINT FK_event_input_to_siemens_data_type;
                            END";
                        command.ExecuteNonQuery();

                        // The same drop for event_output, located by constraint name and owning
                        // table in sys.foreign_keys.
                        command.CommandText = @"IF EXISTS (
                            SELECT 1
                            FROM sys.foreign_keys
                            WHERE name = 'FK_event_output_to_siemens_data_type'
                               AND parent_object_id = OBJECT_ID('event_output')
                            )
                            BEGIN
                                ALTER TABLE event_output
                                DROP CONSTRAINT FK_event_output_to_siemens_data_type;
                            END";
                        command.ExecuteNonQuery();

                        // With both constraints gone, the key columns on the two event tables can
                        // now be dropped.
                        command.CommandText = @"IF EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_input'
                            AND COLUMN_NAME = 'id_siemens_data_type')
	                        BEGIN
                                ALTER TABLE event_input DROP COLUMN id_siemens_data_type;
                            END; ";

                        command.ExecuteNonQuery();

                        command.CommandText = @"IF EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_output'
                            AND COLUMN_NAME = 'id_siemens_data_type')
	                        BEGIN
                                ALTER TABLE event_output DROP COLUMN id_siemens_data_type;
                            END; ";

                        command.ExecuteNonQuery();

                        // The guard looks in INFORMATION_SCHEMA.COLUMNS by table name only; any
                        // existing table has at least one column, so the check holds whenever the
                        // table exists. It is dropped last, after both foreign keys into it were
                        // removed.
                        command.CommandText = @"IF EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'siemens_data_type')
	                        BEGIN
                                DROP TABLE siemens_data_type;
                            END;";
                        command.ExecuteNonQuery();

                        // After the drops, event_input gains one nullable text column of up to 100
                        // characters for a field definition; event_output gets no such column in
                        // this step.
                        command.CommandText = @"    
                        IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.COLUMNS
                            WHERE TABLE_NAME = 'event_input'
                            AND COLUMN_NAME = 'siemens_field_definition')
	                        BEGIN
                                ALTER TABLE event_input 
                                ADD siemens_field_definition NVARCHAR(100);
                            END;";
                        command.ExecuteNonQuery();

                        // The roof info tables come in _P and _Q variants with the same columns.
                        // ids start at 0, insert_datetime is filled by the server, and the result
                        // number is -1 whenever an insert leaves it out. Only roof is required;
                        // every other field may be NULL.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                        FROM INFORMATION_SCHEMA.TABLES  
                        WHERE TABLE_NAME = 'KTL_roof_info_P') 
                        BEGIN
                            CREATE TABLE KTL_roof_info_P ( 
	                        id int PRIMARY KEY IDENTITY(0,1) NOT NULL,
	                        id_read_point int NULL,
	                        roof NVARCHAR(10) NOT NULL,
	                        _E_RESULT_NUM INT DEFAULT (-1),
	                        _E_RESULT_STR NVARCHAR (1500),
                            _HUMNUMBERIN INT NULL,
                            _MATNR INT NULL,
                            _WEIGHTBR DECIMAL(8, 2) NULL,
                            _WEIGHTNT DECIMAL(8, 2) NULL,
	                        _K_019_128300_POVRSINA DECIMAL(8, 2) NULL,
	                        _K_064_128300_TEMPERATURA DECIMAL(8, 2) NULL,
	                        _K_001_128300_LAKIRANJE BIT NULL,
	                        _K_010_128300_DEBELINA INT NULL,
	                        _K_028_128300_ROBOT BIT NULL,
	                        _K_037_128300_JEDKANJE BIT NULL,
	                        _K_046_128300_RAZMASCEVANJE1 BIT NULL,
	                        _K_055_128300_RAZMASCEVANJE2 BIT NULL,
	                        _K_073_128300_ULTRAZVOK2 BIT NULL,
	                        _K_082_128300_ULTRAZVOK3 BIT NULL,
	                        _K_091_128300_ULTRAZVOK9 BIT NULL,
	                        _K_100_128300_IZPIHOVANJE BIT NULL,
	                        _K_109_128300_SOBE BIT NULL,
	                        _K_118_128300_SPUSCANJE BIT NULL,
	                        _K_127_128300_ODCEJANJE BIT NULL,
	                        _K_136_128300_UPOCASNITEV BIT NULL,
	                        _K_145_128300_OSCILACIJA BIT NULL,
	                        _K_154_128300_SUSENJE INT NULL,
                            insert_datetime DATETIME NOT NULL DEFAULT(getdate())
                            );
                        END;";
                        command.ExecuteNonQuery();

                        // The column list matches the _P table column for column, including the -1
                        // default and the server-filled insert_datetime.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                        FROM INFORMATION_SCHEMA.TABLES  
                        WHERE TABLE_NAME = 'KTL_roof_info_Q') 
                        BEGIN
                            CREATE TABLE KTL_roof_info_Q ( 
	                        id int PRIMARY KEY IDENTITY(0,1) NOT NULL,
	                        id_read_point int NULL,
	                        roof NVARCHAR(10) NOT NULL,
	                        _E_RESULT_NUM INT DEFAULT (-1),
	                        _E_RESULT_STR NVARCHAR (1500),
                            _HUMNUMBERIN INT NULL,
                            _MATNR INT NULL,
                            _WEIGHTBR DECIMAL(8, 2) NULL,
                            _WEIGHTNT DECIMAL(8, 2) NULL,	                        
                            _K_019_128300_POVRSINA DECIMAL(8, 2) NULL,
	                        _K_064_128300_TEMPERATURA DECIMAL(8, 2) NULL,
	                        _K_001_128300_LAKIRANJE BIT NULL,
	                        _K_010_128300_DEBELINA INT NULL,
	                        _K_028_128300_ROBOT BIT NULL,
	                        _K_037_128300_JEDKANJE BIT NULL,
	                        _K_046_128300_RAZMASCEVANJE1 BIT NULL,
	                        _K_055_128300_RAZMASCEVANJE2 BIT NULL,
	                        _K_073_128300_ULTRAZVOK2 BIT NULL,
	                        _K_082_128300_ULTRAZVOK3 BIT NULL,
	                        _K_091_128300_ULTRAZVOK9 BIT NULL,
	                        _K_100_128300_IZPIHOVANJE BIT NULL,
	                        _K_109_128300_SOBE BIT NULL,
	                        _K_118_128300_SPUSCANJE BIT NULL,
	                        _K_127_128300_ODCEJANJE BIT NULL,
	                        _K_136_128300_UPOCASNITEV BIT NULL,
	                        _K_145_128300_OSCILACIJA BIT NULL,
	                        _K_154_128300_SUSENJE INT NULL,
                            insert_datetime DATETIME NOT NULL DEFAULT(getdate())
                            );
                        END;";
                        command.ExecuteNonQuery();

                        // The booking request tables track retries: retryCount and success start
                        // at 0, insertDateTime is filled on insert, and lastRetryDateTime and
                        // lastErrorMessage stay NULL until set. Steps 16 and 18 later add more
                        // columns to both tables in pairs.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                        FROM INFORMATION_SCHEMA.TABLES  
                        WHERE TABLE_NAME = 'SAPBookingRequest_P') 
                        BEGIN
                            CREATE TABLE [dbo].[SAPBookingRequest_P](
	                        [id] [int] PRIMARY KEY IDENTITY(0,1) NOT NULL,
	                        [roof] [nvarchar](50) NULL,
	                        [process] [nvarchar](50) NULL,
                            [sub_process] [nvarchar](50) NULL,	                        
                            [microlocationTo] [nvarchar](50) NULL,
	                        [microlocationFrom] [nvarchar](50) NULL,
	                        [insertDateTime] [datetime] NOT NULL DEFAULT(getdate()),
	                        [retryCount] [int] NOT NULL DEFAULT (0),
	                        [lastRetryDateTime] [datetime] NULL,
	                        [lastErrorMessage] [nvarchar](max) NULL,
	                        [success] [bit] NOT NULL DEFAULT (0)
                            );
                        END";
                        command.ExecuteNonQuery();

                        // Same layout for the _Q table; the guard checks its own name, so one
                        // table can exist without the other.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                        FROM INFORMATION_SCHEMA.TABLES  
                        WHERE TABLE_NAME = 'SAPBookingRequest_Q') 
                        BEGIN
                            CREATE TABLE [dbo].[SAPBookingRequest_Q](
	                        [id] [int] PRIMARY KEY IDENTITY(0,1) NOT NULL,
	                        [roof] [nvarchar](50) NULL,
	                        [process] [nvarchar](50) NULL,
                            [sub_process] [nvarchar](50) NULL,
	                        [microlocationTo] [nvarchar](50) NULL,
	                        [microlocationFrom] [nvarchar](50) NULL,
	                        [insertDateTime] [datetime] NOT NULL DEFAULT(getdate()),
	                        [retryCount] [int] NOT NULL DEFAULT (0),
	                        [lastRetryDateTime] [datetime] NULL,
	                        [lastErrorMessage] [nvarchar](max) NULL,
	                        [success] [bit] NOT NULL DEFAULT (0)
                            );
                        END";
                        command.ExecuteNonQuery();

                        // The triplet tables hold three groups of columns prefixed A_, B_ and C_,
                        // each with the same seven fields, followed by process flags, a
                        // temperature with its unit, and three bits that default to 0.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                        FROM INFORMATION_SCHEMA.TABLES  
                        WHERE TABLE_NAME = 'KTLBreziceTriplets_P') 
                        BEGIN
                            CREATE TABLE [dbo].[KTLBreziceTriplets_P](
	                        [id] int PRIMARY KEY IDENTITY(0,1) NOT NULL,
	                        
                            [A_sap_id] int NULL,
                            [A_roof] int NULL,
	                        [A_matNr] int NULL,
                            [A_weight] DECIMAL(8, 2) NULL,
                            [A_weight_unit] nvarchar(6) NULL,
                            [A_surface_area] DECIMAL(8, 2) NULL,
                            [A_surface_area_unit] nvarchar(6) NULL,

                            [B_sap_id] int NULL,
                            [B_roof] int NULL,
	                        [B_matNr] int NULL,
                            [B_weight] DECIMAL(8, 2) NULL,
                            [B_weight_unit] nvarchar(6) NULL,
                            [B_surface_area] DECIMAL(8, 2) NULL,
                            [B_surface_area_unit] nvarchar(6) NULL,

                            [C_sap_id] int NULL,
                            [C_roof] int NULL,
	                        [C_matNr] int NULL,
                            [C_weight] DECIMAL(8, 2) NULL,
                            [C_weight_unit] nvarchar(6) NULL,
                            [C_surface_area] DECIMAL(8, 2) NULL,
                            [C_surface_area_unit] nvarchar(6) NULL,

                            _K_001_128300_LAKIRANJE BIT NULL,
                            _K_010_128300_DEBELINA INT NULL,
                            _K_028_128300_ROBOT BIT NULL,
                            _K_037_128300_JEDKANJE BIT NULL,
	                        _K_046_128300_RAZMASCEVANJE1 BIT NULL,
	                        _K_055_128300_RAZMASCEVANJE2 BIT NULL,
	                        _K_073_128300_ULTRAZVOK2 BIT NULL,
	                        _K_082_128300_ULTRAZVOK3 BIT NULL,
	                        _K_091_128300_ULTRAZVOK9 BIT NULL,
	                        _K_100_128300_IZPIHOVANJE BIT NULL,
	                        _K_109_128300_SOBE BIT NULL,
	                        _K_118_128300_SPUSCANJE BIT NULL,
	                        _K_127_128300_ODCEJANJE BIT NULL,
	                        _K_136_128300_UPOCASNITEV BIT NULL,
	                        _K_145_128300_OSCILACIJA BIT NULL,
	                        _K_154_128300_SUSENJE BIT NULL,
                            _K_064_128300_TEMPERATURA INT NULL,
                            [oven_temperature_unit] nvarchar(2) NULL,

                            identified_at_KTL_entry BIT NOT NULL Default(0),
                            identified_at_oven_entry BIT NOT NULL Default(0),

                            repeat_drying BIT NOT NULL Default(0)

                            );
                        END";
                        command.ExecuteNonQuery();

                        // Same layout for the _Q triplet table, created only when missing.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                        FROM INFORMATION_SCHEMA.TABLES  
                        WHERE TABLE_NAME = 'KTLBreziceTriplets_Q') 
                        BEGIN
                            CREATE TABLE [dbo].[KTLBreziceTriplets_Q](
	                        [id] int PRIMARY KEY IDENTITY(0,1) NOT NULL,
	                        
                            [A_sap_id] int NULL,
                            [A_roof] int NULL,
	                        [A_matNr] int NULL,
                            [A_weight] DECIMAL(8, 2) NULL,
                            [A_weight_unit] nvarchar(6) NULL,
                            [A_surface_area] DECIMAL(8, 2) NULL,
                            [A_surface_area_unit] nvarchar(6) NULL,

                            [B_sap_id] int NULL,
                            [B_roof] int NULL,
	                        [B_matNr] int NULL,
                            [B_weight] DECIMAL(8, 2) NULL,
                            [B_weight_unit] nvarchar(6) NULL,
                            [B_surface_area] DECIMAL(8, 2) NULL,
                            [B_surface_area_unit] nvarchar(6) NULL,

                            [C_sap_id] int NULL,
                            [C_roof] int NULL,
	                        [C_matNr] int NULL,
                            [C_weight] DECIMAL(8, 2) NULL,
                            [C_weight_unit] nvarchar(6) NULL,
                            [C_surface_area] DECIMAL(8, 2) NULL,
                            [C_surface_area_unit] nvarchar(6) NULL,

                            _K_001_128300_LAKIRANJE BIT NULL,
                            _K_010_128300_DEBELINA INT NULL,
                            _K_028_128300_ROBOT BIT NULL,
                            _K_037_128300_JEDKANJE BIT NULL,
                            _K_046_128300_RAZMASCEVANJE1 BIT NULL,
	                        _K_055_128300_RAZMASCEVANJE2 BIT NULL,
	                        _K_073_128300_ULTRAZVOK2 BIT NULL,
	                        _K_082_128300_ULTRAZVOK3 BIT NULL,
	                        _K_091_128300_ULTRAZVOK9 BIT NULL,
	                        _K_100_128300_IZPIHOVANJE BIT NULL,
	                        _K_109_128300_SOBE BIT NULL,
	                        _K_118_128300_SPUSCANJE BIT NULL,
	                        _K_127_128300_ODCEJANJE BIT NULL,
	                        _K_136_128300_UPOCASNITEV BIT NULL,
	                        _K_145_128300_OSCILACIJA BIT NULL,
	                        _K_154_128300_SUSENJE BIT NULL,
                            _K_064_128300_TEMPERATURA INT NULL,
                            [oven_temperature_unit] nvarchar(2) NULL,

                            identified_at_KTL_entry BIT NOT NULL Default(0),
                            identified_at_oven_entry BIT NOT NULL Default(0),

                            repeat_drying BIT NOT NULL Default(0)
                            );
                        END";
                        command.ExecuteNonQuery();


                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 9);
                        // Stored number 9 is written only after all the creates, alters and drops
                        // above have finished.
                        command.ExecuteNonQuery();
                    }

                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 10
                //UPGRADE TO 10 -> update database for dce_requests                                 
                if (databaseVersion <= 9)
                {
                    // Step 10 adds a message history table whose ids start at 0 and whose
                    // insert_date is filled by the server when left out.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'client_message_history') 
	                        BEGIN 
		                        CREATE TABLE client_message_history ( 
			                        id int PRIMARY KEY IDENTITY(0,1) NOT NULL,
			                        message nvarchar(MAX) NULL,
                                    insert_date DATETIME NOT NULL DEFAULT (GETDATE())
		                        ); 
	                        END;
                        ";
                        // Guarded by table name, so a rerun after a failed UPDATE leaves existing
                        // history untouched.
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 10);
                        command.ExecuteNonQuery();
                    }

                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 11
                //UPGRADE TO 11 -> update database and add triggers for rfid 

                //[dbo].[rfid_history] TABLE
                //id, tag_id OLD, tag_id NEW, name OLD, name NEW, change time
                if (databaseVersion <= 10)
                {
                    // Step 11 adds change tracking for rfid: a change_date column, a history
                    // table, and an update trigger that writes into that table.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // change_date is nullable with a default, and the ALTER has no WITH
                        // VALUES, so rows already in rfid get NULL here and only rows inserted
                        // later get the current time.
                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                    WHERE TABLE_NAME = 'rfid'
                                    AND COLUMN_NAME = 'change_date') 
	                        BEGIN 
		                        ALTER TABLE [dbo].[rfid] ADD [change_date] DATETIME DEFAULT GETDATE();
	                        END;
                        ";
                        command.ExecuteNonQuery();

                        // Adds insert_date to the _P triplet table on the same terms: nullable
                        // with a default, so existing rows are left NULL.
                        command.CommandText = @"
                            IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                    WHERE TABLE_NAME = 'KTLBreziceTriplets_P'
                                    AND COLUMN_NAME = 'insert_date') 
	                        BEGIN 
		                        ALTER TABLE [dbo].KTLBreziceTriplets_P ADD insert_date DATETIME DEFAULT GETDATE();
	                        END;
                        ";
                        command.ExecuteNonQuery();

                        // History rows keep the old and new tag and name together with the time of
                        // the change, filled by the default. The table must exist before the
                        // trigger, which inserts into it.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'rfid_history') 
	                        BEGIN 
		                        CREATE TABLE [dbo].[rfid_history](
                                [id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
                                [old_tag_id] NVARCHAR(128) NULL,
                                [new_tag_id] NVARCHAR(128) NULL,
                                [old_name] NVARCHAR(50) NULL,
                                [new_name] NVARCHAR(50) NULL,
                                [change_date] DATETIME DEFAULT GETDATE()
                            );
	                        END;
                        ";
                        command.ExecuteNonQuery();

                        // Create the trigger on rfid table
                        command.CommandText = @"
                        
                        IF NOT EXISTS (SELECT * FROM sys.triggers WHERE name = 'tr_rfid_update' AND parent_id = OBJECT_ID('dbo.rfid'))
                        BEGIN
                            -- Use dynamic SQL to create the trigger
                            DECLARE @sql NVARCHAR(MAX)

                            SET @sql = N'
                            CREATE TRIGGER tr_rfid_update ON [dbo].[rfid]
                            AFTER UPDATE
                            AS
                            BEGIN
                            SET NOCOUNT ON;                                                        
                            INSERT INTO [dbo].[rfid_history] (old_tag_id, new_tag_id, old_name, new_name)
                                SELECT 
                                    d.[tag_id], i.[tag_id], 
                                    d.[name], i.[name]
                                FROM 
                                    inserted i
                                INNER JOIN 
                                    deleted d ON i.[Id] = d.[Id]
                                WHERE 
                                    d.[tag_id] != i.[tag_id] OR d.[name] != i.[name];
                            END;'

                            EXEC sp_executesql @sql
                        END;
                        ";
                        // Runs the trigger batch. CREATE TRIGGER must be the first statement of
                        // its batch, so the text sits in a string run through sp_executesql inside
                        // the existence check. The trigger fires once per UPDATE statement, joins
                        // the inserted and deleted row sets on Id, and writes one history row for
                        // each updated rfid row whose tag_id or name changed.
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 11);
                        // Stored number 11 marks that the column, the history table and the
                        // trigger are all present.
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 12
                if (databaseVersion <= 11)
                {
                    // Step 12 only upserts menu action type 10003 with the same MERGE as step 8;
                    // menu_action_type must already exist from that step.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        command.CommandText = @"
                        MERGE INTO menu_action_type AS target
                        USING (SELECT @id AS id, @action_description AS action_description) AS source
                        ON (target.id = source.id)
                        WHEN MATCHED THEN
                            UPDATE SET target.action_description = source.action_description
                        WHEN NOT MATCHED THEN
                            INSERT (id, action_description)
                            VALUES (source.id, source.action_description);
                        ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 10003);
                        command.Parameters.AddWithValue("@action_description", "QUANEVEL Enterprise browser");
                        // A description already stored under 10003 is replaced by this text.
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 12);
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 13
                if (databaseVersion <= 12)
                {
                    // Step 13 builds the mobile settings tables: an option catalog with fixed ids,
                    // named settings, and value rows that tie one setting to one option.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // mobile_setting_option ids are plain keys, not identities, so the seeded
                        // rows can carry fixed numbers.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'mobile_setting_option') 
	                        BEGIN 
                                    CREATE TABLE mobile_setting_option (
                                        id INT PRIMARY KEY,
                                        setting_name NVARCHAR(100)
                                    );
                            END";
                        command.ExecuteNonQuery();

                        // Each of the six options is inserted only when its id is missing, so an
                        // option whose name was changed in the database keeps that name; unlike
                        // MERGE, nothing is overwritten. Ids run from 1001 to 1006.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT id FROM mobile_setting_option WHERE id = 1001)
                            BEGIN
	                            INSERT INTO mobile_setting_option (id, setting_name) 
                                VALUES (1001, 'Start page URL (HTTP://)');
                            END;

                            IF NOT EXISTS (SELECT id FROM mobile_setting_option WHERE id = 1002)
                            BEGIN
	                            INSERT INTO mobile_setting_option (id, setting_name) 
                                VALUES (1002, 'Web page scale (default 0.7)');
                            END;

                            IF NOT EXISTS (SELECT id FROM mobile_setting_option WHERE id = 1003)
                            BEGIN
	                            INSERT INTO mobile_setting_option (id, setting_name) 
                                VALUES (1003, 'Allow invalid HTTPS certificate (true/false)');
                            END;

                            IF NOT EXISTS (SELECT id FROM mobile_setting_option WHERE id = 1004)
                            BEGIN
	                            INSERT INTO mobile_setting_option (id, setting_name) 
                                VALUES (1004, 'Translate TAG (true/false)');
                            END;

                            IF NOT EXISTS (SELECT id FROM mobile_setting_option WHERE id = 1005)
                            BEGIN
	                            INSERT INTO mobile_setting_option (id, setting_name) 
                                VALUES (1005, 'Text ZOOM (percent -> default = 100)');
                            END;
                            
                            IF NOT EXISTS (SELECT id FROM mobile_setting_option WHERE id = 1006)
                            BEGIN
	                            INSERT INTO mobile_setting_option (id, setting_name) 
                                VALUES (1006, 'Store visited HTML  (true/false)');
                            END;
                            ";
                        // All six checks and inserts run as one batch in a single call.
                        command.ExecuteNonQuery();

                        // mobile_setting must exist before mobile_setting_value, which holds a
                        // foreign key to it.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'mobile_setting') 
	                        BEGIN 
                                    CREATE TABLE mobile_setting (
                                        id INT PRIMARY KEY IDENTITY,
                                        name NVARCHAR(100)
                                        );
                            END";
                        command.ExecuteNonQuery();

                        // Both link columns are nullable, so a value row may leave either link
                        // empty, but any id it does hold must exist in the referenced table.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'mobile_setting_value') 
	                        BEGIN 
                                CREATE TABLE mobile_setting_value (                                
                                    id INT PRIMARY KEY IDENTITY,                                    
                                    mobile_setting_id INT,
                                    mobile_setting_option_id INT,
                                    setting_value NVARCHAR(MAX),
                                    CONSTRAINT FK_MobileSettingValue_MobileSetting FOREIGN KEY (mobile_setting_id) REFERENCES mobile_setting(id),
                                    CONSTRAINT FK_MobileSettingValue_MobileSettingOption FOREIGN KEY (mobile_setting_option_id) REFERENCES mobile_setting_option(id)
                                );
                            END";
                        command.ExecuteNonQuery();

                        // Stores a URL with its HTML, both as NVARCHAR(MAX), under an identity id.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
	                        FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'mobile_query_store') 
	                        BEGIN 
                                    CREATE TABLE mobile_query_store (
                                        id INT PRIMARY KEY IDENTITY,
                                        url NVARCHAR(max),
                                        html NVARCHAR(max),
                                    );
                            END";
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 13);
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 14
                if (databaseVersion <= 13)
                {
                    // Step 14 adds the gate tables, read point trigger stacking settings,
                    // multi-port IO events, input event type 4, three reader types and a menu
                    // action.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // The gate table holds an identity id and a hu text value; the contents
                        // table created next points at it.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                        FROM INFORMATION_SCHEMA.TABLES  
                        WHERE TABLE_NAME = 'QUALENIX_gate_hu') 
                        BEGIN 
                                CREATE TABLE QUALENIX_gate_hu (
                                    id INT PRIMARY KEY IDENTITY,
			                        hu NVARCHAR(128)
                                );
                        END";
                        command.ExecuteNonQuery();

                        // id_hu references QUALENIX_gate_hu, so that table must already exist,
                        // which is why it is created first.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                        FROM INFORMATION_SCHEMA.TABLES  
                        WHERE TABLE_NAME = 'QUALENIX_gate_hu_contents') 
                        BEGIN 
                                CREATE TABLE QUALENIX_gate_hu_contents (
                                    id INT PRIMARY KEY IDENTITY,
			                        id_hu INT FOREIGN KEY REFERENCES QUALENIX_gate_hu(id),
			                        item NVARCHAR(128)
                                );
                        END";
                        command.ExecuteNonQuery();

                        // insert_datetime is NOT NULL with a default, so SQL Server fills existing
                        // gate rows with the current time while adding the column.
                        command.CommandText = @"
                        IF NOT EXISTS (
                            SELECT 1 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = 'QUALENIX_gate_hu' 
                            AND COLUMN_NAME = 'insert_datetime'
                        )
                        BEGIN 
                            ALTER TABLE QUALENIX_gate_hu 
                            ADD insert_datetime DATETIME NOT NULL DEFAULT GETDATE();      
                        END
                        ";
                        command.ExecuteNonQuery();

                        // Sets any NULL insert_datetime to the current time, and only runs the
                        // UPDATE when the column exists.
                        command.CommandText = @"
                        IF EXISTS (
                            SELECT 1 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = 'QUALENIX_gate_hu' 
                            AND COLUMN_NAME = 'insert_datetime'
                        )
                        BEGIN 
                            UPDATE QUALENIX_gate_hu
                            SET insert_datetime = GETDATE()
                            WHERE insert_datetime IS NULL
                        END
                        ";
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                        MERGE INTO menu_action_type AS target
                        USING (SELECT @id AS id, @action_description AS action_description) AS source
                        ON (target.id = source.id)
                        WHEN MATCHED THEN
                            UPDATE SET target.action_description = source.action_description
                        WHEN NOT MATCHED THEN
                            INSERT (id, action_description)
                            VALUES (source.id, source.action_description);
                        ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 10004);
                        command.Parameters.AddWithValue("@action_description", "Process diagnostics");
                        // Upserts menu action 10004 through the shared MERGE text.
                        command.ExecuteNonQuery();


                        // allow_trigger_stacking is added as NOT NULL with default 0, so existing
                        // read points start with stacking switched off.
                        command.CommandText = @"
                        IF NOT EXISTS (
                            SELECT 1 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = 'read_point' 
                            AND COLUMN_NAME = 'allow_trigger_stacking'
                        )
                        BEGIN 
	                        ALTER TABLE read_point
	                        ADD allow_trigger_stacking BIT NOT NULL DEFAULT 0;   
                        END
                        ";
                        command.ExecuteNonQuery();

                        // Turns any NULL stacking flag into 0, and runs only when the column
                        // exists.
                        command.CommandText = @"
                        IF EXISTS (
                            SELECT 1 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = 'read_point' 
                            AND COLUMN_NAME = 'allow_trigger_stacking'
                        )
                        BEGIN 
	                        UPDATE read_point
	                        SET allow_trigger_stacking = 0
	                        WHERE allow_trigger_stacking is NULL;
                        END
                        ";
                        command.ExecuteNonQuery();

                        // multi_gpio_event rows belong to an input or an output event through
                        // nullable ids, and carry a required sequence number and port plus
                        // optional value and condition texts.
                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                        FROM INFORMATION_SCHEMA.TABLES  
                        WHERE TABLE_NAME = 'multi_gpio_event') 
                        BEGIN 
                                CREATE TABLE multi_gpio_event (
                                    id INT PRIMARY KEY IDENTITY,
                                    event_input_id INT NULL,
                                    event_output_id INT NULL,
                                    sequence_number INT NOT NULL,
                                    port INT NOT NULL,
                                    value NVARCHAR(20),
                                    condition NVARCHAR(10)
                                );
                        END";
                        command.ExecuteNonQuery();

                        // Foreign keys are looked up by name in REFERENTIAL_CONSTRAINTS, so a
                        // constraint under the same name is not added twice. event_input must
                        // already exist.
                        command.CommandText = @"
                        IF NOT EXISTS (
                            SELECT * 
                            FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS 
                            WHERE CONSTRAINT_NAME = 'FK_event_input_multi_gpio_event'
                        )
                        BEGIN
                            -- Add foreign key constraint to the event_input table
                            ALTER TABLE multi_gpio_event
                            ADD CONSTRAINT FK_event_input_multi_gpio_event
                            FOREIGN KEY (event_input_id)
                            REFERENCES event_input(id);
                        END;";
                        command.ExecuteNonQuery();

                        // The same check and add for the link to event_output.
                        command.CommandText = @"
                        IF NOT EXISTS (
                            SELECT * 
                            FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS 
                            WHERE CONSTRAINT_NAME = 'FK_event_output_multi_gpio_event'
                        )
                        BEGIN
                            -- Add foreign key constraint to the event_output table
                            ALTER TABLE multi_gpio_event
                            ADD CONSTRAINT FK_event_output_multi_gpio_event
                            FOREIGN KEY (event_output_id)
                            REFERENCES event_output(id);
                        END;";
                        command.ExecuteNonQuery();

                        // event_input gains a nullable link column; no foreign key is added on it
                        // in this step.
                        command.CommandText = @"
                        IF NOT EXISTS (
                            SELECT 1 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = 'event_input' 
                            AND COLUMN_NAME = 'multi_gpio_event_event_id'
                        )
                        BEGIN 
                            ALTER TABLE event_input 
                            ADD multi_gpio_event_event_id INT NULL;      
                        END;
                        ";
                        command.ExecuteNonQuery();

                        // A nullable bit with default 0. The ALTER has no WITH VALUES, so existing
                        // rows get NULL and only new rows get 0.
                        command.CommandText = @"
                        IF NOT EXISTS (
                            SELECT 1 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = 'event_input' 
                            AND COLUMN_NAME = 'multi_gpio_event_event_sequence_matters'
                        )
                        BEGIN 
                            ALTER TABLE event_input 
                            ADD multi_gpio_event_event_sequence_matters BIT DEFAULT 0;      
                        END;
                        ";
                        command.ExecuteNonQuery();



                        // Inserts type 4 with an explicit id. IDENTITY_INSERT must be on to write
                        // an explicit value into an identity column, and only one table per
                        // session may have it on, so it is switched off right after, also when the
                        // row already exists. Id 4 follows the 0 to 3 seeded in step 9.
                        command.CommandText = @"
                            SET IDENTITY_INSERT input_event_type ON;                            
                            IF NOT EXISTS (SELECT id FROM input_event_type WHERE id = @id)
                            BEGIN
	                            INSERT INTO input_event_type (id, name) 
                                VALUES (@id, @multi_IO_port_name);
                            END;
                            SET IDENTITY_INSERT input_event_type OFF;
                            ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 4);
                        command.Parameters.AddWithValue("@multi_IO_port_name", "MULTI_IO_PORT");
                        // The id goes in as a parameter, so the same text serves other explicit
                        // ids in later steps.
                        command.ExecuteNonQuery();

                        // trigger_stacking_gap_time is nullable with default 0 and no WITH VALUES,
                        // so existing rows get NULL; the next statement sets them.
                        command.CommandText = @"
                        IF NOT EXISTS (
                            SELECT 1 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = 'read_point' 
                            AND COLUMN_NAME = 'trigger_stacking_gap_time'
                        )
                        BEGIN 
	                        ALTER TABLE read_point
	                        ADD trigger_stacking_gap_time INT DEFAULT 0;   
                        END
                        ";
                        command.ExecuteNonQuery();

                        // Rows with stacking off get a gap of 0; rows with stacking on and a gap
                        // of 0 or NULL get 100. Example: a read point with allow_trigger_stacking
                        // 1 and gap NULL ends at 100, one with 1 and gap 250 keeps 250, and one
                        // with 0 ends at 0 whatever its gap.
                        command.CommandText = @"
                        IF EXISTS (
                            SELECT 1 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = 'read_point' 
                            AND COLUMN_NAME = 'trigger_stacking_gap_time'
                        )
                        BEGIN 
	                        UPDATE read_point
	                        SET trigger_stacking_gap_time = 0
	                        WHERE allow_trigger_stacking = 0;
                            
                            UPDATE read_point
	                        SET trigger_stacking_gap_time = 100
	                        WHERE allow_trigger_stacking = 1 AND (trigger_stacking_gap_time = 0 OR trigger_stacking_gap_time IS NULL);
                        END
                        ";
                        command.ExecuteNonQuery();

                        // Reader types use explicit ids and are inserted only when the id is
                        // missing, so an existing row with id 8 keeps its name. reader_type must
                        // already exist.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT id FROM reader_type WHERE id = @id)
                            BEGIN
	                            INSERT INTO reader_type (id, name, number_of_antenna_ports, number_of_IO_ports) 
                                VALUES (@id, @name, @number_of_antenna_ports, @number_of_IO_ports);
                            END;
                            ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 8);
                        command.Parameters.AddWithValue("@name", "Zebra FXR90 General");
                        // The port counts are passed as the text 0; SQL Server converts the value
                        // on insert if the column is numeric.
                        command.Parameters.AddWithValue("@number_of_antenna_ports", "0");
                        command.Parameters.AddWithValue("@number_of_IO_ports", "0");
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                            IF NOT EXISTS (SELECT id FROM reader_type WHERE id = @id)
                            BEGIN
	                            INSERT INTO reader_type (id, name, number_of_antenna_ports, number_of_IO_ports) 
                                VALUES (@id, @name, @number_of_antenna_ports, @number_of_IO_ports);
                            END;
                            ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 20);
                        command.Parameters.AddWithValue("@name", "Zebra xS40 Camera");
                        command.Parameters.AddWithValue("@number_of_antenna_ports", "0");
                        command.Parameters.AddWithValue("@number_of_IO_ports", "0");
                        // Same insert for id 20.
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                            IF NOT EXISTS (SELECT id FROM reader_type WHERE id = @id)
                            BEGIN
	                            INSERT INTO reader_type (id, name, number_of_antenna_ports, number_of_IO_ports) 
                                VALUES (@id, @name, @number_of_antenna_ports, @number_of_IO_ports);
                            END;
                            ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 21);
                        command.Parameters.AddWithValue("@name", "Zebra xS70 Camera");
                        command.Parameters.AddWithValue("@number_of_antenna_ports", "0");
                        command.Parameters.AddWithValue("@number_of_IO_ports", "0");
                        // Same insert for id 21, the last of the three reader types in this step.
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                            MERGE INTO menu_action_type AS target
                            USING (SELECT @id AS id, @action_description AS action_description) AS source
                            ON (target.id = source.id)
                            WHEN MATCHED THEN
                                UPDATE SET target.action_description = source.action_description
                            WHEN NOT MATCHED THEN
                                INSERT (id, action_description)
                                VALUES (source.id, source.action_description);
                                ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 10005);
                        command.Parameters.AddWithValue("@action_description", "EPC Scan demo");
                        // Upserts menu action 10005.
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 14);
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 15
                if (databaseVersion <= 14)
                {
                    // Step 15 sets up OPC server records, an OPC output table and a node type
                    // lookup, and removes an older OPC call table.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // opc_server defaults are enabled 0, auto_accept 1 and no_security 1, so a
                        // row inserted with only a name and url starts disabled with the other two
                        // flags set.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'opc_server') 
                            BEGIN 
                                    CREATE TABLE opc_server (
                                        id INT PRIMARY KEY IDENTITY,
			                            name NVARCHAR(128),
                                        url NVARCHAR(128),
			                            enabled BIT DEFAULT 0,
			                            link_id INT,
                                        auto_accept BIT DEFAULT 1, 
                                        no_security BIT DEFAULT 1
                                    );
                            END   
                        ";
                        command.ExecuteNonQuery();

                        // Drops the older call table when present, along with any rows it holds.
                        command.CommandText = @"
                            IF EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'RENTATO_opc_call') 
                            BEGIN
                                DROP TABLE RENTATO_opc_call;
                            END 
                        ";
                        command.ExecuteNonQuery();

                        // The output table is created after opc_server because of its foreign key,
                        // and enabled defaults to 0. id_opc_node_type has no foreign key, so
                        // creating opc_node_type afterwards causes no error.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'RENTATO_pranje_opc_output') 
                            BEGIN
	                            CREATE TABLE RENTATO_pranje_opc_output (
		                            id INT PRIMARY KEY IDENTITY,
		                            id_opc_server INT,
		                            name VARCHAR(128),
		                            node_id NVARCHAR(128),
		                            id_opc_node_type INT,
		                            opc_node_value NVARCHAR(128),
                                    enabled BIT NOT NULL DEFAULT 0
		                            FOREIGN KEY (id_opc_server) REFERENCES opc_server(id)
	                            )
                            END

                        ";
                        command.ExecuteNonQuery();

                        // Node type ids are explicit, 1 to 29, and the 29 rows are seeded only
                        // when the table is created.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'opc_node_type') 
                            BEGIN
	                            CREATE TABLE opc_node_type (
		                            id INT PRIMARY KEY,
		                            node_type VARCHAR(128)
	                            )

	                            INSERT INTO opc_node_type (id, node_type) VALUES
	                            ( 1, 'Boolean'),
	                            ( 2, 'SByte'),
	                            ( 3, 'Byte'),
	                            ( 4, 'Int16'),
	                            ( 5, 'UInt16'),
	                            ( 6, 'Int32'),
	                            ( 7, 'UInt32'),
	                            ( 8, 'Int64'),
	                            ( 9, 'UInt64'),
	                            (10, 'Float'),
	                            (11, 'Double'),
	                            (12, 'String'),
	                            (13, 'DateTime'),
	                            (14, 'Guid'),
	                            (15, 'ByteString'),
	                            (16, 'XmlElement'),
	                            (17, 'NodeId'),
	                            (18, 'ExpandedNodeId'),
	                            (19, 'StatusCode'),
	                            (20, 'QualifiedName'),
	                            (21, 'LocalizedText'),
	                            (22, 'ExtensionObject'),
	                            (23, 'DataValue'),
	                            (24, 'Variant'),
	                            (25, 'DiagnosticInfo'),
	                            (26, 'Number'),
	                            (27, 'Integer'),
	                            (28, 'UInteger'),
	                            (29, 'Enumeration');

                            END

                        ";
                        command.ExecuteNonQuery();

                        // A settings table with one nullable connection string column of up to 128
                        // characters.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * 
                            FROM INFORMATION_SCHEMA.TABLES  
                            WHERE TABLE_NAME = 'RENTATO_pranje_settings') 
                            BEGIN
	                            CREATE TABLE RENTATO_pranje_settings(
	                                id INT PRIMARY KEY IDENTITY,
	                                wms_connection_string NVARCHAR(128),
                                )
                            END

                        ";
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 15);
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 16
                if (databaseVersion <= 15)
                {
                    // Step 16 adds a reader port, placeholder rows with id -1, booking request
                    // columns, work place tables, a polling service table, and a multi-PLC event
                    // type with its table.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // 16.1. Add 'port' column and CHECK constraint to [reader] table if it doesn't exist
                        command.CommandText = @"IF NOT EXISTS (
                                                    SELECT 1
                                                    FROM INFORMATION_SCHEMA.COLUMNS
                                                    WHERE TABLE_NAME = 'reader'
                                                    AND COLUMN_NAME = 'port'
                                                )
                                                BEGIN
                                                    ALTER TABLE [dbo].[reader]
                                                    ADD [port] INT NULL
                                                    CONSTRAINT CK_reader_port CHECK ([port] IS NULL OR [port] BETWEEN 1 AND 65534)
                                                END;
                                               ";
                        // The CHECK accepts NULL or 1 to 65534: port 8080 passes, while 0 and
                        // 65535 are refused. The constraint is created together with the column,
                        // so existing readers with NULL pass.
                        command.ExecuteNonQuery();

                        // 16.2. Insert reader_type 'No device' with id -1 if it doesn't exist
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT id FROM reader_type WHERE id = @id)
                            BEGIN
	                            INSERT INTO reader_type (id, name, number_of_antenna_ports, number_of_IO_ports) 
                                VALUES (@id, @name, @number_of_antenna_ports, @number_of_IO_ports);
                            END;
                            ";
                        // Inserts a reader type under id -1, and only when no row with that id
                        // exists.
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", -1);
                        command.Parameters.AddWithValue("@name", "No device");
                        command.Parameters.AddWithValue("@number_of_antenna_ports", "0");
                        command.Parameters.AddWithValue("@number_of_IO_ports", "0");
                        command.ExecuteNonQuery();

                        // 16.3. Insert input_event_type 'SELF TRIGGERING DEVICE' with id -1 if it doesn't exist
                        command.CommandText = @"
                            SET IDENTITY_INSERT input_event_type ON;                            
                            IF NOT EXISTS (SELECT id FROM input_event_type WHERE id = @id)
                            BEGIN
	                            INSERT INTO input_event_type (id, name) 
                                VALUES (@id, @name);
                            END;
                            SET IDENTITY_INSERT input_event_type OFF;
                            ";
                        // input_event_type is an identity table seeded from 0, so IDENTITY_INSERT
                        // is switched on to place -1 below the seed, then off again.
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", -1);
                        command.Parameters.AddWithValue("@name", "SELF TRIGGERING DEVICE");
                        command.ExecuteNonQuery();

                        // 16.4. Add 'negative_event' column to [read_point_events] table if it doesn't exist
                        command.CommandText = @"
                                IF NOT EXISTS (
                                    SELECT 1
                                    FROM INFORMATION_SCHEMA.COLUMNS
                                    WHERE TABLE_NAME = 'read_point_events'
                                      AND TABLE_SCHEMA = 'dbo'
                                      AND COLUMN_NAME = 'negative_event'
                                )
                                BEGIN
                                    ALTER TABLE [dbo].[read_point_events]
                                    ADD [negative_event] BIT NOT NULL DEFAULT 0 WITH VALUES;
                                END;";
                        // WITH VALUES writes 0 into existing rows; for a NOT NULL column with a
                        // default SQL Server does that in any case. The cleared parameters leave
                        // nothing bound, since this text has none.
                        command.Parameters.Clear();
                        command.ExecuteNonQuery();

                        // 16.5. Add 'triggered_event' column to [SAPBookingRequest_P] table if it doesn't exist
                        command.CommandText = @"
                                IF NOT EXISTS (
                                    SELECT 1
                                    FROM INFORMATION_SCHEMA.COLUMNS
                                    WHERE TABLE_NAME = 'SAPBookingRequest_P'
                                      AND TABLE_SCHEMA = 'dbo'
                                      AND COLUMN_NAME = 'triggered_event'
                                )
                                BEGIN
                                    ALTER TABLE [dbo].[SAPBookingRequest_P]
                                    ADD [triggered_event] BIT NOT NULL DEFAULT 0 WITH VALUES;
                                END;";
                        // The booking columns are added to the _P and _Q tables pairwise, each
                        // ALTER guarded on its own table.
                        command.Parameters.Clear();
                        command.ExecuteNonQuery();

                        // 16.6. Add 'triggered_event' column to [SAPBookingRequest_Q] table if it doesn't exist
                        command.CommandText = @"
                                IF NOT EXISTS (
                                    SELECT 1
                                    FROM INFORMATION_SCHEMA.COLUMNS
                                    WHERE TABLE_NAME = 'SAPBookingRequest_Q'
                                      AND TABLE_SCHEMA = 'dbo'
                                      AND COLUMN_NAME = 'triggered_event'
                                )
                                BEGIN
                                    ALTER TABLE [dbo].[SAPBookingRequest_Q]
                                    ADD [triggered_event] BIT NOT NULL DEFAULT 0 WITH VALUES;
                                END;";
                        command.Parameters.Clear();
                        command.ExecuteNonQuery();

                        // 16.7. Add 'id_read_point' column to [SAPBookingRequest_P] table if it doesn't exist
                        command.CommandText = @"
                                IF NOT EXISTS (
                                    SELECT 1
                                    FROM INFORMATION_SCHEMA.COLUMNS
                                    WHERE TABLE_NAME = 'SAPBookingRequest_P'
                                      AND TABLE_SCHEMA = 'dbo'
                                      AND COLUMN_NAME = 'id_read_point'
                                )
                                BEGIN
                                    ALTER TABLE [dbo].[SAPBookingRequest_P]
                                    ADD [id_read_point] INT NULL;
                                END;";
                        // id_read_point is a plain nullable int with no foreign key, so any number
                        // or NULL is accepted.
                        command.ExecuteNonQuery();

                        // 16.8. Add 'id_read_point' column to [SAPBookingRequest_Q] table if it doesn't exist
                        command.CommandText = @"
                                IF NOT EXISTS (
                                    SELECT 1
                                    FROM INFORMATION_SCHEMA.COLUMNS
                                    WHERE TABLE_NAME = 'SAPBookingRequest_Q'
                                      AND TABLE_SCHEMA = 'dbo'
                                      AND COLUMN_NAME = 'id_read_point'
                                )
                                BEGIN
                                    ALTER TABLE [dbo].[SAPBookingRequest_Q]
                                    ADD [id_read_point] INT NULL;
                                END;";
                        command.Parameters.Clear();
                        command.ExecuteNonQuery();

                        // 16.9. Add 'siemens_vartype' column to [event_input]
                        command.CommandText = @"
                                IF NOT EXISTS (
                                    SELECT 1
                                    FROM INFORMATION_SCHEMA.COLUMNS
                                    WHERE TABLE_NAME = 'event_input'
                                      AND TABLE_SCHEMA = 'dbo'
                                      AND COLUMN_NAME = 'siemens_vartype'
                                )
                                BEGIN
                                    ALTER TABLE [dbo].[event_input]
                                    ADD [siemens_vartype] NVARCHAR(50) NULL;
                                END;";
                        command.Parameters.Clear();
                        // event_input gains a nullable text column of up to 50 characters for a
                        // variable type.
                        command.ExecuteNonQuery();

                        //add colums for SAP booking
                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                                WHERE TABLE_NAME = 'SAPBookingRequest_P'
                                                AND COLUMN_NAME = 'amount')	
                                                BEGIN
                                                    ALTER TABLE [SAPBookingRequest_P] ADD amount DECIMAL(8,2) NULL;
                                                END; ";
                        // amount holds up to 8 digits with 2 after the point, so the largest value
                        // it can store is 999999.99.
                        command.Parameters.Clear();
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                                WHERE TABLE_NAME = 'SAPBookingRequest_Q'
                                                AND COLUMN_NAME = 'amount')	
                                                BEGIN
                                                    ALTER TABLE [SAPBookingRequest_Q] ADD amount DECIMAL(8,2) NULL;
                                                END; ";
                        command.Parameters.Clear();
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                                WHERE TABLE_NAME = 'SAPBookingRequest_P'
                                                AND COLUMN_NAME = 'ident')	
                                                BEGIN
                                                    ALTER TABLE [SAPBookingRequest_P] ADD ident NVARCHAR(30) NULL;
                                                END; ";
                        command.Parameters.Clear();
                        // ident and, below, workcenter are nullable text of up to 30 characters,
                        // added to both booking tables.
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                                WHERE TABLE_NAME = 'SAPBookingRequest_Q'
                                                AND COLUMN_NAME = 'ident')	
                                                BEGIN
                                                    ALTER TABLE [SAPBookingRequest_Q] ADD ident NVARCHAR(30) NULL;
                                                END; ";
                        command.Parameters.Clear();
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                                WHERE TABLE_NAME = 'SAPBookingRequest_P'
                                                AND COLUMN_NAME = 'workcenter')	
                                                BEGIN
                                                    ALTER TABLE [SAPBookingRequest_P] ADD workcenter NVARCHAR(30) NULL;
                                                END; ";
                        command.Parameters.Clear();
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                                WHERE TABLE_NAME = 'SAPBookingRequest_Q'
                                                AND COLUMN_NAME = 'workcenter')	
                                                BEGIN
                                                    ALTER TABLE [SAPBookingRequest_Q] ADD workcenter NVARCHAR(30) NULL;
                                                END; ";
                        command.Parameters.Clear();
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                            MERGE INTO menu_action_type AS target
                            USING (SELECT @id AS id, @action_description AS action_description) AS source
                            ON (target.id = source.id)
                            WHEN MATCHED THEN
                                UPDATE SET target.action_description = source.action_description
                            WHEN NOT MATCHED THEN
                                INSERT (id, action_description)
                                VALUES (source.id, source.action_description);
                                ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 10006);
                        command.Parameters.AddWithValue("@action_description", "Izhod stiskalnice");
                        // Upserts menu action 10006.
                        command.ExecuteNonQuery();

                        // work_place ids start at 1; barcode is required, while description and
                        // optional_data may be NULL.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * 
	                            FROM INFORMATION_SCHEMA.TABLES 
                                WHERE TABLE_NAME = 'work_place')
                            BEGIN
	                            
                                CREATE TABLE work_place (
                                    id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
                                    description NVARCHAR(300) NULL,
                                    barcode NVARCHAR(100) NOT NULL,
                                    optional_data NVARCHAR(300) NULL
                                );
                            END;";
                        command.ExecuteNonQuery();

                        // Device type ids are explicit and are seeded below as 0, 1 and 2, each
                        // only when missing.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * 
	                            FROM INFORMATION_SCHEMA.TABLES 
                                WHERE TABLE_NAME = 'work_place_device_types')
                            BEGIN
                                CREATE TABLE work_place_device_types (
                                    id INT NOT NULL PRIMARY KEY,
                                    type_name NVARCHAR(100) NOT NULL
                                );
                            END;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                            IF NOT EXISTS (SELECT id FROM work_place_device_types WHERE id = @id)
                            BEGIN
                                INSERT INTO work_place_device_types(id, type_name) VALUES(@id, @type_name);                            
                            END;
                            ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 0);
                        command.Parameters.AddWithValue("@type_name", "PLC");
                        // Id 0 is a valid key here because the column is not an identity.
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                            IF NOT EXISTS (SELECT id FROM work_place_device_types WHERE id = @id)
                            BEGIN
                                INSERT INTO work_place_device_types(id, type_name) VALUES(@id, @type_name);                            
                            END;";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 1);
                        command.Parameters.AddWithValue("@type_name", "MOXA E1212 I/O");
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                            IF NOT EXISTS (SELECT id FROM work_place_device_types WHERE id = @id)
                            BEGIN
                                INSERT INTO work_place_device_types(id, type_name) VALUES(@id, @type_name);                            
                            END;";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 2);
                        command.Parameters.AddWithValue("@type_name", "Zebra FS Camera");
                        command.ExecuteNonQuery();

                        // Devices need a work place and a device type. ON DELETE CASCADE removes a
                        // work place's devices when the work place is deleted; the device type key
                        // has no cascade, so deleting a type that devices still use is refused.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * 
	                            FROM INFORMATION_SCHEMA.TABLES 
                                WHERE TABLE_NAME = 'work_place_devices')
                            BEGIN
                                CREATE TABLE work_place_devices (
                                    id INT IDENTITY(1,1) PRIMARY KEY,
                                    id_work_place INT NOT NULL,
                                    device_ip NVARCHAR(30) NOT NULL,
                                    output_pins_csv NVARCHAR(100) NULL,
                                    id_device_type INT NOT NULL,
                                    
                                    CONSTRAINT FK_work_place_devices_work_place FOREIGN KEY (id_work_place)
                                        REFERENCES work_place(id)
                                        ON DELETE CASCADE,

                                    CONSTRAINT FK_work_place_devices_device_type FOREIGN KEY (id_device_type)
                                        REFERENCES work_place_device_types(id)
                                );
                           END;";
                        command.ExecuteNonQuery();

                        // polling_service rows start disabled, and name is required.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * 
	                            FROM INFORMATION_SCHEMA.TABLES 
                                WHERE TABLE_NAME = 'polling_service')
                            BEGIN
	                            CREATE TABLE [dbo].[polling_service]
                                (
                                    [id] int NOT NULL PRIMARY KEY IDENTITY,
                                    [enabled] BIT NOT NULL DEFAULT 0,
                                    [description] NVARCHAR(500) NULL,
                                    [name] NVARCHAR(50) NOT NULL,                                    
                                )
                            END;";
                        command.ExecuteNonQuery();

                        // Bins also cascade with their work place, so deleting one work place
                        // removes its devices and its bins in the same statement.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * 
	                            FROM INFORMATION_SCHEMA.TABLES 
                                WHERE TABLE_NAME = 'work_place_bin')
                            BEGIN
	                            CREATE TABLE [dbo].[work_place_bin] (
		                            [id] int NOT NULL PRIMARY KEY IDENTITY,
		                            [id_work_place] INT NOT NULL,
		                            [barcode] NVARCHAR(50) NOT NULL,
		                            [bin_number] INT NOT NULL,
		                            CONSTRAINT FK_work_place_bin_work_place FOREIGN KEY ([id_work_place])
			                            REFERENCES [dbo].[work_place]([id])
			                            ON DELETE CASCADE
	                            )
                            END;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                                WHERE TABLE_NAME = 'SAPBookingRequest_P'
                                                AND COLUMN_NAME = 'processType')	
                                                BEGIN
                                                    ALTER TABLE [SAPBookingRequest_P] ADD processType NVARCHAR(30) NULL;
                                                END; ";
                        // processType and, next, humnumberin are added to both booking tables as
                        // nullable text of up to 30 characters.
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                                WHERE TABLE_NAME = 'SAPBookingRequest_Q'
                                                AND COLUMN_NAME = 'processType')	
                                                BEGIN
                                                    ALTER TABLE [SAPBookingRequest_Q] ADD processType NVARCHAR(30) NULL;
                                                END; ";
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                                WHERE TABLE_NAME = 'SAPBookingRequest_P'
                                                AND COLUMN_NAME = 'humnumberin')	
                                                BEGIN
                                                    ALTER TABLE [SAPBookingRequest_P] ADD humnumberin NVARCHAR(30) NULL;
                                                END; ";
                        command.ExecuteNonQuery();

                        command.CommandText = @"IF NOT EXISTS( SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
                                                WHERE TABLE_NAME = 'SAPBookingRequest_Q'
                                                AND COLUMN_NAME = 'humnumberin')	
                                                BEGIN
                                                    ALTER TABLE [SAPBookingRequest_Q] ADD humnumberin NVARCHAR(30) NULL;
                                                END; ";
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                            SET IDENTITY_INSERT input_event_type ON;                            
                            IF NOT EXISTS (SELECT id FROM input_event_type WHERE id = @id)
                            BEGIN
	                            INSERT INTO input_event_type (id, name) 
                                VALUES (@id, @multi_siemens_name);
                            END;
                            SET IDENTITY_INSERT input_event_type OFF;
                            ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 5);
                        command.Parameters.AddWithValue("@multi_siemens_name", "MULTI_SIEMENS");
                        // Input event type 5 is placed with IDENTITY_INSERT, as type 4 was in step
                        // 14.
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                        IF NOT EXISTS (SELECT * 
                        FROM INFORMATION_SCHEMA.TABLES  
                        WHERE TABLE_NAME = 'multi_siemens_event') 
                        BEGIN 
                                CREATE TABLE multi_siemens_event (
                                    id INT PRIMARY KEY IDENTITY,
                                    event_input_id INT NULL,
                                    event_output_id INT NULL,
                                    sequence_number INT NOT NULL,
                                    siemens_IPv4 NVARCHAR(15) NOT NULL,
                                    siemens_data_trigger_value NVARCHAR(15) NOT NULL,
                                    siemens_field_definition NVARCHAR(100) NOT NULL,
                                    siemens_vartype NVARCHAR(50) NOT NULL,
                                    condition NVARCHAR(10)
                                );
                        END";
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                        IF NOT EXISTS (
                            SELECT * 
                            FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS 
                            WHERE CONSTRAINT_NAME = 'FK_event_input_multi_siemens_event'
                        )
                        BEGIN
                            -- Add foreign key constraint to the event_input table
                            ALTER TABLE multi_siemens_event
                            ADD CONSTRAINT FK_event_input_multi_siemens_event
                            FOREIGN KEY (event_input_id)
                            REFERENCES event_input(id);
                        END;";
                        // Foreign key to event_input, added only when no constraint of that name
                        // exists.
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                        IF NOT EXISTS (
                            SELECT * 
                            FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS 
                            WHERE CONSTRAINT_NAME = 'FK_event_output_multi_siemens_event'
                        )
                        BEGIN
                            -- Add foreign key constraint to the event_output table
                            ALTER TABLE multi_siemens_event
                            ADD CONSTRAINT FK_event_output_multi_siemens_event
                            FOREIGN KEY (event_output_id)
                            REFERENCES event_output(id);
                        END;";
                        // Foreign key to event_output, on the same terms.
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                        IF NOT EXISTS (
                            SELECT 1 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = 'event_input' 
                            AND COLUMN_NAME = 'multi_siemens_event_event_id'
                        )
                        BEGIN 
                            ALTER TABLE event_input 
                            ADD multi_siemens_event_event_id INT NULL;      
                        END;
                        ";
                        // A nullable link column on event_input, with no foreign key on it.
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                        IF NOT EXISTS (
                            SELECT 1 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = 'event_input' 
                            AND COLUMN_NAME = 'multi_siemens_event_event_sequence_matters'
                        )
                        BEGIN 
                            ALTER TABLE event_input 
                            ADD multi_siemens_event_event_sequence_matters BIT DEFAULT 0;
                        END;
                        ";
                        // A nullable bit with default 0 and no WITH VALUES, so existing
                        // event_input rows get NULL.
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 16);
                        // Stored number 16 is written only after every statement in this long step
                        // has finished.
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 17
                if (databaseVersion <= 16)
                {
                    // Step 17 only upserts menu actions 10007, 10008 and 10009, each through the
                    // shared MERGE text.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        command.CommandText = @"
                            MERGE INTO menu_action_type AS target
                            USING (SELECT @id AS id, @action_description AS action_description) AS source
                            ON (target.id = source.id)
                            WHEN MATCHED THEN
                                UPDATE SET target.action_description = source.action_description
                            WHEN NOT MATCHED THEN
                                INSERT (id, action_description)
                                VALUES (source.id, source.action_description);
                                ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 10007);
                        command.Parameters.AddWithValue("@action_description", "Vhod stiskalnice");
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                            MERGE INTO menu_action_type AS target
                            USING (SELECT @id AS id, @action_description AS action_description) AS source
                            ON (target.id = source.id)
                            WHEN MATCHED THEN
                                UPDATE SET target.action_description = source.action_description
                            WHEN NOT MATCHED THEN
                                INSERT (id, action_description)
                                VALUES (source.id, source.action_description);
                                ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 10008);
                        command.Parameters.AddWithValue("@action_description", "Napake SAP knjiženj");
                        // A description already stored under 10008 is overwritten by this one.
                        command.ExecuteNonQuery();

                        command.CommandText = @"
                            MERGE INTO menu_action_type AS target
                            USING (SELECT @id AS id, @action_description AS action_description) AS source
                            ON (target.id = source.id)
                            WHEN MATCHED THEN
                                UPDATE SET target.action_description = source.action_description
                            WHEN NOT MATCHED THEN
                                INSERT (id, action_description)
                                VALUES (source.id, source.action_description);
                                ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 10009);
                        command.Parameters.AddWithValue("@action_description", "Pralnica(BRISALIO Brezina)");
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 17);
                        // Nothing in step 17 changes the schema; only seed rows differ.
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                //new update sap booking functionality
                #region VERSION 18
                if (databaseVersion <= 17)
                {
                    // Step 18 adds a nullable dependentId to each booking table, _Q first and then
                    // _P; neither table references the other, so the order between them has no
                    // effect.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {

                        command.CommandText = @" IF NOT EXISTS (
                            SELECT 1 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = 'SAPBookingRequest_Q' 
                            AND COLUMN_NAME = 'dependentId'
                        )
                        BEGIN 
                            ALTER TABLE SAPBookingRequest_Q 
                            ADD dependentId INT NULL;
                        END;";
                        command.ExecuteNonQuery();

                        command.CommandText = @" IF NOT EXISTS (
                            SELECT 1 
                            FROM INFORMATION_SCHEMA.COLUMNS 
                            WHERE TABLE_NAME = 'SAPBookingRequest_P' 
                            AND COLUMN_NAME = 'dependentId'
                        )
                        BEGIN 
                            ALTER TABLE SAPBookingRequest_P
                            ADD dependentId INT NULL;
                        END;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 18);
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                //CONTINUOUS READ
                #region VERSION 19
                if (databaseVersion <= 18)
                {
                    // Step 19 adds input event type 6 with an explicit id, following 5 from step
                    // 16.
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        command.CommandText = @"
                            SET IDENTITY_INSERT input_event_type ON;
                            IF NOT EXISTS (SELECT id FROM input_event_type WHERE id = @id)
                            BEGIN
                                INSERT INTO input_event_type (id, name)
                                VALUES (@id, @name);
                            END;
                            SET IDENTITY_INSERT input_event_type OFF;
                            ";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id", 6);
                        command.Parameters.AddWithValue("@name", "CONTINUOUS READ");
                        // Skipped when id 6 already exists, so a rerun leaves the name in place.
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 19);
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 20
                if (databaseVersion <= 19)
                {
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // Creates the inventory table with VARCHAR rather than NVARCHAR text.
                        // due_date is kept as 10-character text next to a nullable DATETIME
                        // due_date_dt.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'galbevex_rfid_inventory')
                            BEGIN
                                CREATE TABLE galbevex_rfid_inventory (
                                    id            INT IDENTITY PRIMARY KEY,
                                    barcode       VARCHAR(20),
                                    lot           VARCHAR(20),
                                    due_date      VARCHAR(10),
                                    rfid          VARCHAR(50),
                                    product_code  VARCHAR(50)  DEFAULT NULL,
                                    product_name  VARCHAR(255) DEFAULT NULL,
                                    id_product    INT          DEFAULT NULL,
                                    due_date_dt   DATETIME     NULL,
                                    id_cabinet    INT          DEFAULT NULL
                                );
                            END;
                            ";
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        // The command is new and has no parameters yet, so adding without a Clear
                        // leaves only this one bound.
                        command.Parameters.AddWithValue("@id_database_version", 20);
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 21
                if (databaseVersion <= 20)
                {
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // Adds a nullable NFC text column of up to 20 characters to worker, from
                        // step 3.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'worker' AND COLUMN_NAME = 'NFC')
                            BEGIN
                                ALTER TABLE worker ADD NFC NVARCHAR(20) NULL;
                            END;
                            ";
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        // Same reasoning as step 20: a fresh command, so this is the only
                        // parameter.
                        command.Parameters.AddWithValue("@id_database_version", 21);
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 22
                if (databaseVersion <= 21)
                {
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // Adds output event type 4. The IDENTITY_INSERT switch sits inside the IF,
                        // so it is toggled only when the row is really inserted.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * FROM output_event_type WHERE id = 4)
                            BEGIN
                                SET IDENTITY_INSERT output_event_type ON;
                                INSERT INTO output_event_type (id, name) VALUES (4, 'WEB_DASHBOARD');
                                SET IDENTITY_INSERT output_event_type OFF;
                            END;
                            ";
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 22);
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
                #region VERSION 23
                if (databaseVersion <= 22)
                {
                    using (SqlCommand command = new SqlCommand("", connection))
                    {
                        // Checks sys.columns with OBJECT_ID instead of INFORMATION_SCHEMA. Each IF
                        // without BEGIN and END governs only the ALTER right after it. Both new
                        // reader bits are NOT NULL with default 0, so existing readers get 0.
                        command.CommandText = @"
                            IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID('reader') AND name = 'rfid_fast_rf_mode')
                                ALTER TABLE reader ADD rfid_fast_rf_mode BIT NOT NULL DEFAULT 0;
                            IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID('reader') AND name = 'rfid_state_aware_singulation')
                                ALTER TABLE reader ADD rfid_state_aware_singulation BIT NOT NULL DEFAULT 0;";
                        command.ExecuteNonQuery();

                        command.CommandText = @"UPDATE database_version SET id_database_version = @id_database_version";
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@id_database_version", 23);
                        // After this the stored number is 23, so the next start reads 23 and skips
                        // every block.
                        command.ExecuteNonQuery();
                    }
                }
                #endregion
                //--------------------------------------------------------------------------
            }
        }
    }
}
