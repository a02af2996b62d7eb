-- TrackIS base schema: the tables that the EF model (TrackIS.DataModel) and the service use but
-- that no region of the service's upgrade (TrackISWindowsService.DatabaseUpgrade.cs, CheckDatabaseAndUpgrade)
-- creates. Run it once on an empty database; the service then creates database_version and
-- upgrades the schema from the start to version 23 when it starts. Columns that the upgrade adds
-- (reader.port, read_point.exclude_static_tags, event_output.web_event_*, rfid.change_date ...)
-- are left to the upgrade. Every table is guarded, so running the script again changes nothing.

IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'reader_type')
BEGIN
    CREATE TABLE [dbo].[reader_type]
    (
        [id] INT NOT NULL PRIMARY KEY,
        [name] NVARCHAR(100) NOT NULL,
        [number_of_antenna_ports] INT NOT NULL DEFAULT 0,
        [number_of_IO_ports] INT NOT NULL DEFAULT 0
    );
    -- Ids follow the ReaderType enum (SharedMethods/Constants.cs); the upgrade adds -1, 8, 20, 21.
    INSERT INTO reader_type (id, name, number_of_antenna_ports, number_of_IO_ports)
    VALUES
    (0, 'Zebra FX7500 2 PORT', 2, 2),
    (1, 'Zebra FX7500 4 PORT', 4, 2),
    (2, 'Zebra FX9500 2 PORT', 2, 4),
    (3, 'Zebra FX9500 4 PORT', 4, 4),
    (4, 'Zebra FX9500 8 PORT', 8, 4),
    (5, 'Zebra FX9600 2 PORT', 2, 4),
    (6, 'Zebra FX9600 4 PORT', 4, 4),
    (7, 'Zebra FX9600 8 PORT', 8, 4);
END;

IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'reader')
BEGIN
    CREATE TABLE [dbo].[reader]
    (
        [id] INT NOT NULL PRIMARY KEY IDENTITY,
        [name] NVARCHAR(100) NOT NULL,
        [enabled] BIT NOT NULL DEFAULT 0,
        [id_reader_type] INT NOT NULL FOREIGN KEY REFERENCES reader_type(id),
        [reader_IPv4] NVARCHAR(100) NULL,
        [antenna_dwell_time] INT NOT NULL DEFAULT 0,
        [tag_stop_delay] INT NULL
    );
END;

IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'io_port_type')
BEGIN
    CREATE TABLE [dbo].[io_port_type]
    (
        [id] INT NOT NULL PRIMARY KEY IDENTITY,
        [name] NVARCHAR(50) NOT NULL
    );
END;

IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'reader_io')
BEGIN
    CREATE TABLE [dbo].[reader_io]
    (
        [id] INT NOT NULL PRIMARY KEY IDENTITY,
        [id_reader] INT NOT NULL FOREIGN KEY REFERENCES reader(id),
        [port] INT NOT NULL,
        [id_io_port_type] INT NOT NULL FOREIGN KEY REFERENCES io_port_type(id)
    );
END;

IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'read_point')
BEGIN
    CREATE TABLE [dbo].[read_point]
    (
        [id] INT NOT NULL PRIMARY KEY IDENTITY,
        [id_reader] INT NULL FOREIGN KEY REFERENCES reader(id),
        [name] NVARCHAR(100) NOT NULL,
        [continuous] BIT NOT NULL DEFAULT 0,
        [trigger_autostop_in_ms] INT NOT NULL DEFAULT 0,
        [min_acceptable_RSSI] INT NULL,
        [analyse_interval_in_ms] INT NULL,
        [analyse_time_scope_in_ms] INT NULL,
        [output_on_every_analyse_interval] BIT NOT NULL DEFAULT 0,
        [output_on_trigger_stop] BIT NOT NULL DEFAULT 0,
        [output_only_best_tag] BIT NOT NULL DEFAULT 0,
        [validated_tags_only] BIT NOT NULL DEFAULT 0
    );
END;

IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'antenna')
BEGIN
    CREATE TABLE [dbo].[antenna]
    (
        [id] INT NOT NULL PRIMARY KEY IDENTITY,
        [id_read_point] INT NULL FOREIGN KEY REFERENCES read_point(id),
        [power_level] INT NOT NULL DEFAULT 0,
        [name] NVARCHAR(100) NULL,
        [physical_port_number] INT NULL,
        [discrimination] BIT NOT NULL DEFAULT 0
    );
END;

IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'event_input')
BEGIN
    CREATE TABLE [dbo].[event_input]
    (
        [id] INT NOT NULL PRIMARY KEY IDENTITY,
        [trigger_rfid_reading] BIT NOT NULL DEFAULT 0,
        [name] NVARCHAR(100) NOT NULL,
        [db_connection_string] NVARCHAR(500) NULL,
        [db_trigger_query] NVARCHAR(MAX) NULL,
        [db_trigger_value] NVARCHAR(100) NULL,
        [siemens_IPv4] NVARCHAR(15) NULL,
        [siemens_data_trigger_value] NVARCHAR(100) NULL,
        [reader_io_port_number] INT NULL,
        [reader_io_trigger_value] INT NULL,
        [WCF_service_trigger_value] NVARCHAR(100) NULL
    );
END;

-- id_read_point_event, active, process_single_execution and plugin_id are read by the output
-- dispatch (GenerateOutputEvents); id_output_event_type 6 marks a plugin output.
IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'event_output')
BEGIN
    CREATE TABLE [dbo].[event_output]
    (
        [id] INT NOT NULL PRIMARY KEY IDENTITY,
        [name] NVARCHAR(100) NOT NULL,
        [db_connection_string] NVARCHAR(500) NULL,
        [db_query] NVARCHAR(MAX) NULL,
        [db_values] NVARCHAR(MAX) NULL,
        [siemens_IPv4] NVARCHAR(15) NULL,
        [siemens_data_value] NVARCHAR(100) NULL,
        [reader_io_state] BIT NULL,
        [web_service_address] NVARCHAR(1000) NULL,
        [web_service_JSON_Keys] NVARCHAR(MAX) NULL,
        [web_service_JSON_values] NVARCHAR(MAX) NULL,
        [id_read_point_event] INT NULL,
        [active] BIT NULL DEFAULT 1,
        [process_single_execution] BIT NULL DEFAULT 0,
        [plugin_id] INT NULL
    );
END;

IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'read_point_events')
BEGIN
    CREATE TABLE [dbo].[read_point_events]
    (
        [id] INT NOT NULL PRIMARY KEY IDENTITY,
        [id_read_point] INT NOT NULL FOREIGN KEY REFERENCES read_point(id),
        [id_event_input] INT NOT NULL FOREIGN KEY REFERENCES event_input(id),
        [id_event_output] INT NOT NULL FOREIGN KEY REFERENCES event_output(id),
        [output_event_execution_order] INT NOT NULL DEFAULT 0
    );
END;

-- The upgrade (version 7) adds the UNIQUE constraint on tag_id and (version 11) change_date.
IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'rfid')
BEGIN
    CREATE TABLE [dbo].[rfid]
    (
        [Id] INT NOT NULL PRIMARY KEY IDENTITY,
        [tag_id] NVARCHAR(128) NOT NULL,
        [name] NVARCHAR(50) NULL
    );
END;

IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'setting')
BEGIN
    CREATE TABLE [dbo].[setting]
    (
        [id] INT NOT NULL PRIMARY KEY IDENTITY,
        [name] NVARCHAR(100) NOT NULL,
        [int_value] INT NULL,
        [string_value] NVARCHAR(MAX) NULL
    );
END;

-- The Serilog MSSqlServer sink's standard columns without Properties and MessageTemplate, as the
-- manager configures it; the sink's AutoCreateSqlTable then finds the table present.
IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'system_log')
BEGIN
    CREATE TABLE [dbo].[system_log]
    (
        [Id] INT NOT NULL PRIMARY KEY IDENTITY,
        [Message] NVARCHAR(MAX) NULL,
        [Level] NVARCHAR(128) NULL,
        [TimeStamp] DATETIME NULL,
        [Exception] NVARCHAR(MAX) NULL
    );
END;

IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = '__RefactorLog')
BEGIN
    CREATE TABLE [dbo].[__RefactorLog]
    (
        [OperationKey] UNIQUEIDENTIFIER NOT NULL PRIMARY KEY
    );
END;
