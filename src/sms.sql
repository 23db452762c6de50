-- sms.db schema for the BrineRex SMS gateway client, matching src/DataAccess/LocalDataAccess.cs.
-- Plain SQLite SQL; src/sms.db is made from it once on an empty file:  sqlite3 sms.db < sms.sql
--
-- Type choices are dictated by how System.Data.SQLite hands values back to the C#:
--  * Every Id / members / contactid / groupid is read with an unboxing cast "(int)dr[...]".
--    System.Data.SQLite maps a column declared INT to Int32 but one declared INTEGER to Int64,
--    so these must be declared INT.  "INTEGER PRIMARY KEY" (the rowid alias) would make every
--    (int) cast throw InvalidCastException.  No table therefore has an INTEGER PRIMARY KEY:
--    the code never uses last_insert_rowid(); it assigns Id itself as (highest Id)+1, and the
--    Ids are plain "INT NOT NULL PRIMARY KEY" columns (NOT NULL because SQLite otherwise lets
--    a non-rowid PRIMARY KEY hold NULL).
--  * Text read with "(string)dr[...]" must be declared TEXT.  INTEGER/NUMERIC affinity would turn
--    '5038', '0551234' or '3' into numbers (leading zeros lost) and the (string) cast would throw.
--  * receivetime / sendtime are read with "(DateTime)dr[...]", so they are declared DATETIME
--    (System.Data.SQLite maps that name to DbType.DateTime).  They are always written from a
--    bound .NET DateTime, which the driver stores as ISO-8601 text 'yyyy-MM-dd HH:mm:ss[.fffffff]';
--    the range searches bind DateTime parameters the same way, so ">= @starttime and
--    <= @endtime" is a text comparison of same-format strings and works.  Rows added by hand must
--    use that exact text format (space, not 'T'; 24-hour clock; local time, no zone suffix).
--  * NOT NULL on the text columns: every reader casts straight to string, so one NULL would make
--    the whole list throw; the callers already pass "" for empty optional fields.
--  * No column strictly needs a DEFAULT (every INSERT in the class lists every column); the few
--    defaults below only mirror what the code itself writes.
--  * No FOREIGN KEY clauses: DeleteAllContactInfo deletes Contacts before Grouping, which an
--    enforced foreign key would reject.

BEGIN;

-- One row only: GetPassword reads the first row, UpdatePassword has no WHERE clause,
-- CheckUserInfo matches UserName and PassWord exactly (the reader asks for "Password";
-- column names are case-insensitive).
CREATE TABLE Users (
    UserName TEXT NOT NULL PRIMARY KEY,
    PassWord TEXT NOT NULL
);

CREATE TABLE Devices (
    Id            INT  NOT NULL PRIMARY KEY,          -- max(Id)+1, read as (int)
    DeviceName    TEXT NOT NULL,
    DeviceIP      TEXT NOT NULL,
    DevicePort    TEXT NOT NULL,                      -- string in C#; TEXT keeps it a string
    AMIUsername   TEXT NOT NULL,
    AMIPassword   TEXT NOT NULL,
    ConnectStatus TEXT NOT NULL DEFAULT 'Disconnected' -- Disconnected/Connecting/Verifying/Connected/Timeout/Verify Failed
);

CREATE TABLE Contacts (
    Id          INT  NOT NULL PRIMARY KEY,            -- max(Id)+1 (bulk import: max(Id)+2 ...)
    name        TEXT NOT NULL,
    code        TEXT NOT NULL DEFAULT '',
    company     TEXT NOT NULL DEFAULT '',
    position    TEXT NOT NULL DEFAULT '',
    email       TEXT NOT NULL DEFAULT '',
    address     TEXT NOT NULL DEFAULT '',
    remark      TEXT NOT NULL DEFAULT '',
    phonenumber TEXT NOT NULL                         -- TEXT: keeps leading zeros and '+'
);

CREATE TABLE Contactsgroup (
    Id      INT  NOT NULL PRIMARY KEY,
    name    TEXT NOT NULL,
    members INT  NOT NULL DEFAULT 0                   -- stored member count, read as (int)
);

-- Membership rows (contact <-> group); Id is max(Id)+1 like the others.
CREATE TABLE Grouping (
    Id        INT NOT NULL PRIMARY KEY,
    contactid INT NOT NULL,                           -- read as (int)
    groupid   INT NOT NULL                            -- read as (int)
);
CREATE INDEX Grouping_groupid   ON Grouping(groupid);
CREATE INDEX Grouping_contactid ON Grouping(contactid);

CREATE TABLE InBox (
    Id          INT      NOT NULL PRIMARY KEY,
    state       TEXT     NOT NULL DEFAULT 'false',    -- the text 'false' / 'true' (read flag)
    port        TEXT     NOT NULL,                    -- "<deviceId>-<span>"
    sender      TEXT     NOT NULL,
    content     TEXT     NOT NULL,
    receivetime DATETIME NOT NULL                     -- bound DateTime, read as (DateTime)
);
CREATE INDEX InBox_receivetime ON InBox(receivetime);

CREATE TABLE OutBox (
    Id       INT      NOT NULL PRIMARY KEY,
    state    TEXT     NOT NULL,                       -- 'Successful' / 'Failed'
    port     TEXT     NOT NULL,
    receiver TEXT     NOT NULL,
    content  TEXT     NOT NULL,
    sendtime DATETIME NOT NULL                        -- DateTime.Now (local), read as (DateTime)
);
CREATE INDEX OutBox_sendtime ON OutBox(sendtime);

CREATE TABLE RepetitiveSMS (
    Id      INT  NOT NULL PRIMARY KEY,
    name    TEXT NOT NULL,
    content TEXT NOT NULL
);

CREATE TABLE ScheduledSMS (
    Id       INT      NOT NULL PRIMARY KEY,
    port     TEXT     NOT NULL,
    receiver TEXT     NOT NULL,
    content  TEXT     NOT NULL,
    deviceid TEXT     NOT NULL,                       -- written as deviceId.ToString(), read as (string)
    sendrate TEXT     NOT NULL,                       -- written as sendRate.ToString(), read as (string)
    sendtime DATETIME NOT NULL                        -- bound DateTime, read as (DateTime)
);

-- The single login, admin/admin; change it under Settings > Change password.
INSERT INTO Users (UserName, PassWord) VALUES ('admin', 'admin');

COMMIT;
