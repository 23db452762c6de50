/*
 * Stores and reads the SMS application's devices, login user, contacts, contact groups, group
 * memberships, inbound and outbound messages, message templates and scheduled messages in a local
 * SQLite file through one shared connection. Most public methods first call DBConnection, which
 * opens the connection held in conn if it is closed and reports whether it is usable. The method
 * then runs its SQL and returns rows, a model, an affected-row count or a negative code. Writes
 * that complete raise one of the static update events so subscribers can reload the matching list.
 * New row Ids are built by the code from the highest Id read just before the insert, and paged
 * readers load a whole table, sort it by Id in memory and cut out a nine-item page.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using BrineRex.DataAccess.DataEntity;
using System.Collections.ObjectModel;
using BrineRex.Model;
using System.Threading.Tasks;

namespace BrineRex.DataAccess
{
    /// <summary>
    /// Shared data-access object obtained through GetInstance; every method works on the one conn
    /// field, so all calls go through the same SQLite connection. Return codes follow a common
    /// pattern: many int-returning methods give -2 (or null, or an empty collection) when
    /// DBConnection reports the connection unusable, -1 when an exception is caught, and -9 when a
    /// capped table is full. Methods without a catch-to-code path rethrow the exception to the
    /// caller instead.
    /// </summary>
    public class LocalDataAccess
    {
        /// <summary>
        /// Created on the first GetInstance call and kept for the rest of the process; nothing in
        /// the class resets it.
        /// </summary>
        private static LocalDataAccess instance;
        /// <summary>
        /// Created and opened by DBConnection on first use and then left open between calls,
        /// because Dispose has an empty body; every command in the class is built on this one
        /// connection.
        /// </summary>
        private SQLiteConnection conn = null;
        /// <summary>
        /// Command field used by CheckUserInfo and GetPassword; the other methods build local
        /// commands, and UpdatePassword declares a local of the same name that hides this field.
        /// </summary>
        private SQLiteCommand comm1 = null;

        /// <summary>
        /// One parameterless delegate type per event below; a handler learns only that a table
        /// changed, not which rows, so it has to re-query to see the new state.
        /// </summary>
        public delegate void SQLiteContactGroupUpdateDelegate();
        public delegate void SQLiteContactUpdateDelegate();
        public delegate void SQLiteInSMSUpdateDelegate();
        public delegate void SQLiteOutSMSUpdateDelegate();
        public delegate void SQLiteRepetitiveSMSUpdateDelegate();
        public delegate void SQLiteScheduledSMSUpdateDelegate();
        public delegate void SQLiteUpdateDelegate();

        /// <summary>
        /// Static events, so a handler added once hears writes made through any instance.
        /// SqliteUpdateHandler covers the Devices table and the others follow the table in their
        /// names. Each is raised synchronously on the thread that made the write, inside that
        /// method's try block, so a handler that throws is handled by the writing method's catch.
        /// </summary>
        public static event SQLiteUpdateDelegate SqliteUpdateHandler;
        public static event SQLiteContactUpdateDelegate SqliteContactUpdateHandler;
        public static event SQLiteContactGroupUpdateDelegate SqliteContactGroupUpdateHandler;
        public static event SQLiteInSMSUpdateDelegate SqliteInSMSUpdateHandler;
        public static event SQLiteOutSMSUpdateDelegate SqliteOutSMSUpdateHandler;
        public static event SQLiteRepetitiveSMSUpdateDelegate SqliteRepetitiveSMSUpdateHandler;
        public static event SQLiteScheduledSMSUpdateDelegate SqliteScheduledSMSUpdateHandler;

        /// <summary>
        /// Returns the one shared instance, creating it on the first call; every later call returns
        /// the same object and therefore the same conn.
        /// </summary>
        public static LocalDataAccess GetInstance()
        {
            if (instance == null)
            {
                instance = new LocalDataAccess();
            }
            return instance;
        }



        /// <summary>
        /// Empty body: the finally blocks that call it leave conn open, and the next call finds the
        /// connection Open in DBConnection and reuses it.
        /// </summary>
        public void Dispose()
        {
            
        }

        /// <summary>
        /// Gates the strings that the bulk-delete methods append after "Id in" or "groupid in": it
        /// accepts only digits, commas, parentheses and spaces. For example "(3, 5,7)" passes,
        /// while "(3;5)" fails at the semicolon. It checks characters, not layout, so "1,2" without
        /// parentheses also passes; that SQL then fails to parse, ExecuteNonQuery throws, and the
        /// caller's catch returns -1.
        /// </summary>
        private static bool IsIdList(string idList)
        {
            // Null and empty input both fail, so callers return -1 instead of sending "Id in "
            // with nothing after it.
            if (string.IsNullOrEmpty(idList))
            {
                return false;
            }
            foreach (char ch in idList)
            {
                // Only ASCII 0 to 9 count here, unlike char.IsDigit, which also accepts other
                // Unicode decimal digits.
                bool isDigit = ch >= '0' && ch <= '9';
                if (!isDigit && ch != ',' && ch != '(' && ch != ')' && ch != ' ')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Creates the shared connection once and opens it when it is closed. Returns true when it
        /// was just opened or was already Open, and false for any other state such as Connecting or
        /// Broken, in which case callers skip their SQL and return their not-connected value. A
        /// failure to open is rethrown to the caller.
        /// </summary>
        public bool DBConnection()
        {
            // sms.db is a relative path, so SQLite resolves it against the process's current
            // working directory, which is not necessarily the executable's folder.
            string Conn = "Data Source =sms.db; Version = 3; New = false";
            if (conn == null)
            {
                conn = new SQLiteConnection(Conn);
            }

            try
            {
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                    // Opening here is the only change of connection state in this class; later
                    // calls find it Open and take the next branch.
                    return true;
                }
                else if (conn.State == System.Data.ConnectionState.Open)
                {
                    return true;
                }
                else
                {
                    // Connecting, Broken and the other non-Open states land here, and the calling
                    // method then returns its not-connected value without touching the database.
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Looks up a Users row matching both name and password through bound parameters. Returns
        /// (user, 1) with UserName and Password filled from the first match, (an empty UserEntity,
        /// -1) when no row matches, and (null, -2) when the connection is unusable; database errors
        /// propagate to the caller.
        /// </summary>
        public (UserEntity, int) CheckUserInfo(string username, string password)
        {
            try
            {
                if (DBConnection())
                {
                    // The match is an SQL equality test on the stored text, so the password must
                    // be stored in exactly the form in which it is passed in.
                    string str = "select * from Users where UserName=@username and PassWord=@password";
                    comm1 = new SQLiteCommand(str, conn);
                    comm1.Parameters.AddWithValue("@username", username);
                    comm1.Parameters.AddWithValue("@password", password);
                    SQLiteDataReader dr = comm1.ExecuteReader();
                    UserEntity user = new UserEntity();
                    // Only the first matching row is read; any further rows with the same name and
                    // password are ignored.
                    if (dr.Read())
                    {
                        user.UserName = (string)dr["UserName"];
                        user.Password = (string)dr["Password"];
                        return (user, 1);
                    }
                    // A miss returns a fresh UserEntity rather than null, so callers must test the
                    // code, not the entity, to learn whether the login matched.
                    return (user, -1);
                }
                return (null, -2);
            }
            catch
            {
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Returns the Password column of the first row the unfiltered Users query yields, or an
        /// empty string when the table has no rows or the connection is unusable. No order by
        /// clause fixes which row comes first, so the result is meaningful when Users holds a
        /// single row.
        /// </summary>
        public string GetPassword()
        {
            try
            {
                string password = string.Empty;
                if (DBConnection())
                {
                    string Str = "select * from Users";
                    comm1 = new SQLiteCommand(Str, conn);
                    SQLiteDataReader dr = comm1.ExecuteReader();
                    if (dr.Read())
                    {
                        password = (string)dr["Password"];
                    }
                    return password;
                }
                return password;
            }
            catch
            {
                throw;
            }
            finally
            {
                this.Dispose();
            }

        }

        /// <summary>
        /// Sets PassWord on every Users row, since the statement has no where clause, and returns
        /// the number of rows changed (0 on an empty table), or -2 when the connection is unusable;
        /// exceptions are rethrown.
        /// </summary>
        public int UpdatePassword(string newPassword)
        {
            try
            {
                if (DBConnection())
                {
                    // The local comm1 declared just below hides the field of the same name, so
                    // this command is not stored on the instance.
                    string str = "update Users set PassWord=@newPassword";
                    SQLiteCommand comm1 = new SQLiteCommand(str, conn);
                    comm1.Parameters.AddWithValue("@newPassword", newPassword);
                    int result = comm1.ExecuteNonQuery();
                    return result;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                this.Dispose();
            }

            return -2;
        }

        /// <summary>
        /// Adds a device under the next Id with status "Disconnected", then raises
        /// SqliteUpdateHandler. Returns (rows inserted, new Id). Both parts are -1 when the
        /// connection is unusable or any step throws, including a handler that throws after the row
        /// has already been written.
        /// </summary>
        public (int, int) SaveDeviceInfo(string deviceName, string deviceIP, string devicePort, string amiUsername, string amiPassword)
        {
            try
            {
                if (DBConnection())
                {
                    int deviceID = 0;
                    // Reading the first row of the descending list gives the highest Id: with Ids
                    // 1, 2 and 5 that is 5, so the new device gets 6, and an empty table leaves 0,
                    // which becomes 1. Gaps left by deletions are not reused.
                    string str0 = "select Id from Devices order by Id desc";
                    SQLiteCommand comm = new SQLiteCommand(str0, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    if (dr.Read())
                    {
                        deviceID = (int)dr["Id"];
                    }
                    deviceID++;
                    // Every new device starts as Disconnected; UpdateDeviceConnectStatus and
                    // UpdateAllDeviceConnectStatus change the value later.
                    string connectStatus = "Disconnected";
                    string str = "insert into Devices(Id, DeviceName, DeviceIP, DevicePort, AMIUsername, AMIPassword, ConnectStatus) " +
                        "values(@maxDeviceID, @deviceName, @deviceIP, @devicePort, @amiUsername, @amiPassword, @connectStatus)";
                    comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("@maxDeviceID", deviceID);
                        comm.Parameters.AddWithValue("@deviceName", deviceName);
                        comm.Parameters.AddWithValue("@deviceIP", deviceIP);
                        comm.Parameters.AddWithValue("@devicePort", devicePort);
                        comm.Parameters.AddWithValue("@deviceIP", deviceIP);
                        comm.Parameters.AddWithValue("@amiUsername", amiUsername);
                        comm.Parameters.AddWithValue("@amiPassword", amiPassword);
                        comm.Parameters.AddWithValue("@connectStatus", connectStatus);
                    }
                    int result = comm.ExecuteNonQuery();
                    // ExecuteNonQuery returns the affected-row count, which for an insert that
                    // completes is at least 0, so this check passes whenever the statement ran
                    // without throwing.
                    if (result >= 0)
                    {
                        //更新设备信息表
                        SqliteUpdateHandler?.Invoke();
                    }

                    // The tuple carries the new Id so the caller can refer to the device without
                    // re-reading the table.
                    return (result, deviceID);
                }
            }
            catch(Exception)
            {
                return (-1, -1);
            }
            finally
            {
                this.Dispose();
            }

            return (-1, -1);
        }

        /// <summary>
        /// Empties Devices and returns the number of rows removed; -1 on error, -2 when the
        /// connection is unusable. The event fires even when the table was already empty, because 0
        /// passes the check.
        /// </summary>
        public int DeleteAllDeviceInfo()
        {
            try
            {
                if (DBConnection())
                {
                    string str = "delete from Devices";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    int result = comm.ExecuteNonQuery();
                    // A count of 0 still passes, so subscribers reload after every completed
                    // delete, whether or not anything was removed.
                    if (result >= 0)
                    {
                        //更新设备信息表
                        SqliteUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }

            return -2;
        }

        /// <summary>
        /// Removes the device with the given Id and returns the count removed, which is 0 when no
        /// row has that Id; the event is raised in both cases, and errors give -1.
        /// </summary>
        public int DeleteSelectedDeviceInfo(int deviceID)
        {
            try
            {
                if (DBConnection())
                {
                    // The int Id is formatted into the SQL text; for example 12 gives "delete
                    // from Devices where Id=12".
                    string str = string.Format("delete  from Devices where Id={0}", deviceID);
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新设备信息表
                        SqliteUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }


            return -2;
        }

        /// <summary>
        /// Returns the device with the given Id, a DeviceModel with default fields when none
        /// matches, or null when the connection is unusable; errors are rethrown.
        /// </summary>
        public DeviceModel GetDeviceInfoById(int deviceID)
        {
            try
            {
                if (DBConnection())
                {
                    string str = string.Format("select * from Devices where Id={0}", deviceID);
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    DeviceModel device = new DeviceModel();
                    // Each row read replaces the previous model, so if several rows shared the Id,
                    // the last one read would be returned.
                    while (dr.Read())
                    {
                        device = new DeviceModel
                        {
                            IsSelected = false,
                            DeviceName = (string)dr["DeviceName"],
                            DeviceIP = (string)dr["DeviceIP"],
                            DevicePort = (string)dr["DevicePort"],
                            AMIUsername = (string)dr["AMIUsername"],
                            AMIPassword = (string)dr["AMIPassword"],
                            ConnectStatus = (string)dr["ConnectStatus"],
                            DeviceID = (int)dr["Id"],
                        };
                    }
                    return device;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return null;

        }

        /// <summary>
        /// Returns the stored ConnectStatus text, or null both when no device has that Id and when
        /// the connection is unusable, so a null result does not tell those two cases apart.
        /// </summary>
        public string GetDeviceConnectStatusById(int deviceID)
        {
            try
            {
                if (DBConnection())
                {
                    string str = string.Format("select ConnectStatus from Devices where Id={0}", deviceID);
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    string connectStatus = null;
                    while (dr.Read())
                    {
                        connectStatus = (string)dr["ConnectStatus"];
                    }
                    return connectStatus;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return null;

        }

        /// <summary>
        /// Builds a fresh collection of every device, highest Id first, with IsSelected cleared; an
        /// unusable connection gives an empty collection. Unlike the contact and message readers it
        /// does not re-sort in memory, so the SQL order stands.
        /// </summary>
        public ObservableCollection<DeviceModel> SyncDeviceInfoToView()
        {
            ObservableCollection<DeviceModel> deviceCollection = new ObservableCollection<DeviceModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Devices order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {
                        deviceCollection.Add(new DeviceModel
                        {
                            IsSelected = false,
                            DeviceName = (string)dr["DeviceName"],
                            DeviceIP = (string)dr["DeviceIP"],
                            DevicePort = (string)dr["DevicePort"],
                            AMIUsername = (string)dr["AMIUsername"],
                            AMIPassword = (string)dr["AMIPassword"],
                            ConnectStatus = (string)dr["ConnectStatus"],
                            DeviceID = (int)dr["Id"],
                        });
                    }
                    return deviceCollection;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }
            return deviceCollection;


        }

        /// <summary>
        /// Rewrites the name, address, port and AMI credentials of one device but leaves
        /// ConnectStatus untouched. Returns rows changed (0 for an unknown Id), or -2 when the
        /// connection is unusable, and rethrows errors.
        /// </summary>
        public int UpdateDeviceInfo(int deviceID, string deviceName, string deviceIP, string devicePort, string amiUsername, string amiPassword)
        {
            try
            {
                if (DBConnection())
                {
                    string str = "update Devices set DeviceName=@deviceName,DeviceIP=@deviceIP,DevicePort=@devicePort," +
                        "AMIUsername=@amiUsername,AMIPassword=@amiPassword where Id=@deviceID";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("@deviceID", deviceID);
                        comm.Parameters.AddWithValue("@deviceName", deviceName);
                        comm.Parameters.AddWithValue("@deviceIP", deviceIP);
                        comm.Parameters.AddWithValue("@devicePort", devicePort);
                        comm.Parameters.AddWithValue("@deviceIP", deviceIP);
                        comm.Parameters.AddWithValue("@amiUsername", amiUsername);
                        comm.Parameters.AddWithValue("@amiPassword", amiPassword);
                    }
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新设备信息表
                        SqliteUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return -2;
        }

        /// <summary>
        /// Sets the status text of one device and raises SqliteUpdateHandler even when the Id
        /// matched nothing; returns rows changed or -2, and rethrows errors.
        /// </summary>
        public int UpdateDeviceConnectStatus(int deviceID, string connectStatus)
        {
            try
            {
                if (DBConnection())
                {
                    string str = "update Devices set ConnectStatus=@connectStatus where Id=@deviceID";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("@connectStatus", connectStatus);
                        comm.Parameters.AddWithValue("@deviceID", deviceID);
                    }
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新设备信息表
                        SqliteUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return -2;
        }

        /// <summary>
        /// Sets every device's status inside Task.Run, so the update and the SqliteUpdateHandler
        /// call happen on a thread-pool thread rather than the caller's thread; a handler that
        /// touches UI objects has to marshal back itself. An exception inside the work is rethrown
        /// there and surfaces from the await.
        /// </summary>
        public async Task UpdateAllDeviceConnectStatus(string connectStatus)
        {
            // The work uses the same shared conn as any call made meanwhile from other threads,
            // because the instance holds only that one connection.
            await Task.Run(() =>
            {
                try
                {
                    if (DBConnection())
                    {
                        string str = "update Devices set ConnectStatus=@connectStatus";
                        SQLiteCommand comm = new SQLiteCommand(str, conn);
                        {
                            comm.Parameters.AddWithValue("@connectStatus", connectStatus);
                        }
                        int result = comm.ExecuteNonQuery();
                        if (result >= 0)
                        {
                            //更新设备信息表
                            SqliteUpdateHandler?.Invoke();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;

                }
                finally
                {
                    this.Dispose();
                }
            });

        }

        /// <summary>
        /// Loads every contact into a new collection in ascending Id order: the query returns them
        /// highest Id first, and the in-memory sort then reverses that. An unusable connection
        /// yields an empty collection; errors are rethrown.
        /// </summary>
        public ObservableCollection<ContactModel> GetAllContactInfo()
        {
            List<ContactModel> modelList = new List<ContactModel>();
            ObservableCollection<ContactModel> modelCollection = new ObservableCollection<ContactModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Contacts order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {


                        modelList.Add(new ContactModel
                        {
                            IsSelected = false,
                            Id = (int)dr["Id"],
                            Name = (string)dr["name"],
                            Code = (string)dr["code"],
                            Email = (string)dr["email"],
                            Address = (string)dr["address"],
                            Company = (string)dr["company"],
                            Position = (string)dr["position"],
                            Remark = (string)dr["remark"],
                            Phonenumber = (string)dr["phonenumber"],
                        });


                    }
                    // This sort overrides the descending SQL order, so callers see the lowest Id
                    // first.
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.Id, c2.Id));
                    modelCollection = new ObservableCollection<ContactModel>(modelList);
                    return modelCollection;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }
            return modelCollection;


        }

        /// <summary>
        /// Returns one nine-contact page in ascending Id order and reports the total number of
        /// contacts and pages through the out parameters, which stay 0 when the connection is
        /// unusable. The whole table is read on each call, so the cost grows with the table rather
        /// than with the page.
        /// </summary>
        public ObservableCollection<ContactModel> SyncContactInfoToView(int pageNo, out int totalPage, out int totalNo)
        {
            totalPage = 0;
            totalNo = 0;
            List<ContactModel> modelList = new List<ContactModel>();
            ObservableCollection<ContactModel> modelCollection = new ObservableCollection<ContactModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Contacts order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {


                        modelList.Add(new ContactModel
                        {
                            IsSelected = false,
                            Id = (int)dr["Id"],
                            Name = (string)dr["name"],
                            Code = (string)dr["code"],
                            Email = (string)dr["email"],
                            Address = (string)dr["address"],
                            Company = (string)dr["company"],
                            Position = (string)dr["position"],
                            Remark = (string)dr["remark"],
                            Phonenumber = (string)dr["phonenumber"],
                        });


                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.Id, c2.Id));

                    // The page count is the ceiling of totalNo / 9: 20 contacts give 20 % 9 = 2,
                    // so 20 / 9 + 1 = 3 pages; 18 contacts give exactly 2; 0 contacts give 0.
                    totalNo = modelList.Count;
                    var pageSize = 9;
                    totalPage = 0;
                    if (totalNo % pageSize == 0)
                    {
                        totalPage = totalNo / pageSize;
                    }
                    else
                    {
                        totalPage = totalNo / pageSize + 1;
                    }

                    // Take keeps the first pageSize * pageNo items and Skip drops all of them but
                    // the last page. For pageNo 3 with 20 contacts, Take(27) keeps all 20 and
                    // Skip(18) leaves the 19th and 20th. A pageNo past the last page, or below 1,
                    // yields an empty page.
                    modelList = modelList.Take(pageSize * pageNo).Skip(pageSize * (pageNo - 1)).ToList();
                    modelCollection = new ObservableCollection<ContactModel>(modelList);
                    return modelCollection;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }
            return modelCollection;


        }
        /// <summary>
        /// Same read, sort and nine-item slicing as SyncContactInfoToView, but the totals are
        /// locals that are thrown away, so callers get only the page.
        /// </summary>
        public ObservableCollection<ContactModel> SyncContactInfoPageToView(int pageNo)
        {
            int totalPage = 0;
            int totalNo = 0;
            List<ContactModel> modelList = new List<ContactModel>();
            ObservableCollection<ContactModel> modelCollection = new ObservableCollection<ContactModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Contacts order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {


                        modelList.Add(new ContactModel
                        {
                            IsSelected = false,
                            Id = (int)dr["Id"],
                            Name = (string)dr["name"],
                            Code = (string)dr["code"],
                            Email = (string)dr["email"],
                            Address = (string)dr["address"],
                            Company = (string)dr["company"],
                            Position = (string)dr["position"],
                            Remark = (string)dr["remark"],
                            Phonenumber = (string)dr["phonenumber"],
                        });


                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.Id, c2.Id));

                    totalNo = modelList.Count;
                    var pageSize = 9;
                    totalPage = 0;
                    if (totalNo % pageSize == 0)
                    {
                        totalPage = totalNo / pageSize;
                    }
                    else
                    {
                        totalPage = totalNo / pageSize + 1;
                    }

                    modelList = modelList.Take(pageSize * pageNo).Skip(pageSize * (pageNo - 1)).ToList();
                    modelCollection = new ObservableCollection<ContactModel>(modelList);
                    return modelCollection;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }
            return modelCollection;


        }


        /// <summary>
        /// Inserts one contact under the next Id and raises SqliteContactUpdateHandler. Returns
        /// (rows inserted, new Id), or -1 paired with the value id held when the failure happened:
        /// 0 if the failure came before the Id was read, otherwise the Id the contact would have
        /// taken.
        /// </summary>
        public (int, int) SaveContactInfo( string name, string code, string company, string position, string email,
            string address, string remark, string phoneNumber)
        {
            int id = 0;
            try
            {
                if (DBConnection())
                {
                    // Same highest-plus-one scheme as SaveDeviceInfo; an empty Contacts table
                    // gives Id 1.
                    string str0 = "select Id from Contacts order by Id desc";
                    SQLiteCommand comm = new SQLiteCommand(str0, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    if (dr.Read())
                    {
                        id = (int)dr["Id"];
                    }
                    id++;
                    string str = "insert into Contacts(Id, name, code, company, position, email, address, remark, phonenumber) " +
                        "values(@id, @name, @code, @company, @position, @email, @address, @remark, @phonenumber)";
                    comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("@id", id);
                        comm.Parameters.AddWithValue("@name", name);
                        comm.Parameters.AddWithValue("@code", code);
                        comm.Parameters.AddWithValue("@company", company);
                        comm.Parameters.AddWithValue("@position", position);
                        comm.Parameters.AddWithValue("@email", email);
                        comm.Parameters.AddWithValue("@address", address);
                        comm.Parameters.AddWithValue("@remark", remark);
                        comm.Parameters.AddWithValue("@phonenumber", phoneNumber);
                    }
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新联系人列表
                        SqliteContactUpdateHandler?.Invoke();
                    }

                    return (result, id);
                }
            }
            catch (Exception)
            {
                return (-1, id);
            }
            finally
            {
                this.Dispose();
            }

            return (-1, id);
        }

        /// <summary>
        /// Imports a list of contacts while keeping Contacts at no more than 1000 rows. Returns -9
        /// without inserting when the table already holds 1000 or more, -1 on error or an unusable
        /// connection, and otherwise the number of rows inserted.
        /// </summary>
        public int SaveManyContactInfo(ObservableCollection<ContactModel> contactlist)
        {
            try
            {
                int dbCount = 0;
                if (DBConnection())
                {
                    // Existing rows are counted by reading every Id rather than with count(*);
                    // dbCount then serves as the running total that stops the import at 1000.
                    string str0 = "select Id from Contacts";
                    SQLiteCommand comm0 = new SQLiteCommand(str0, conn);
                    SQLiteDataReader dr0 = comm0.ExecuteReader();
                    
                    while (dr0.Read())
                    {
                        dbCount++;
                    }
                    // Checked before any insert: when the table already holds 1000 rows, the list
                    // is ignored and -9 is returned.
                    if (dbCount >= 1000)
                        return -9;
                    int id = 0;
                    string str = "select Id from Contacts order by Id desc";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    
                    if (dr.Read())
                    {
                        id = (int)dr["Id"];
                    }
                    id++;
                    comm = new SQLiteCommand(conn);
                    // Wrapping the inserts in one transaction makes them a single write to the
                    // file. If an insert throws, disposing the transaction rolls it back and the
                    // catch returns -1.
                    using DbTransaction transaction = conn.BeginTransaction();
                    // result sums the per-insert counts, so each successful insert adds 1 and the
                    // return value is the number of contacts imported.
                    int result = 0;
                    foreach (var model in contactlist)
                    {
                        // Stops the import once the table reaches 1000 rows: with 995 existing
                        // rows and 10 supplied, five are inserted and the method returns 5.
                        if (dbCount >= 1000)
                        {
                            break;
                        }
                        id++;
                        dbCount++;
                        var sql = "insert into Contacts(Id, name, code, company, position, email, address, remark, phonenumber) " +
                        "values(@id, @name, @code, @company, @position, @email, @address, @remark, @phonenumber)";
                        comm.CommandText = sql;
                        comm.Parameters.AddWithValue("@id", id);
                        comm.Parameters.AddWithValue("@name", model.Name);
                        comm.Parameters.AddWithValue("@code", model.Code);
                        comm.Parameters.AddWithValue("@company", model.Company);
                        comm.Parameters.AddWithValue("@position", model.Position);
                        comm.Parameters.AddWithValue("@email", model.Email);
                        comm.Parameters.AddWithValue("@address", model.Address);
                        comm.Parameters.AddWithValue("@remark", model.Remark);
                        comm.Parameters.AddWithValue("@phonenumber", model.Phonenumber);
                        result += comm.ExecuteNonQuery();
                    }
                    // The commit comes only after the loop; an insert that throws jumps to the
                    // catch before this line runs.
                    transaction.Commit();
                    if (result >= 0)
                    {
                        //更新联系人列表
                        SqliteContactUpdateHandler?.Invoke();
                    }

                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }

            return -1;
        }

        /// <summary>
        /// Removes every contact and every group membership, then sets each group's members count
        /// to 0 so the counts agree with the now-empty Grouping table. Returns (contacts removed,
        /// memberships removed); (-1, -1) on error and (-2, -2) when the connection is unusable.
        /// </summary>
        public (int, int) DeleteAllContactInfo()
        {
            try
            {
                if (DBConnection())
                {
                    string str = "delete from Contacts";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    int result1 = comm.ExecuteNonQuery();

                    // Grouping is cleared together with Contacts; otherwise the membership rows
                    // would keep pointing at contact Ids that no longer exist.
                    string str1 = "delete from Grouping";
                    SQLiteCommand comm1 = new SQLiteCommand(str1, conn);
                    int result2 = comm1.ExecuteNonQuery();
                    if (result1 >= 0)
                    {
                        //更新联系人列表
                        SqliteContactUpdateHandler?.Invoke();
                    }
                    // The count reset and the group event depend only on the Grouping delete
                    // having run; the result of the reset itself is not checked.
                    if (result2 >= 0)
                    {
                        string str2 = "update Contactsgroup set members = 0";
                        SQLiteCommand comm2 = new SQLiteCommand(str2, conn);
                        int result3 = comm2.ExecuteNonQuery();
                        //更新联系人组列表
                        SqliteContactGroupUpdateHandler?.Invoke();
                    }

                    return (result1, result2);

                }
            }
            catch
            {
                return (-1, -1);
            }
            finally
            {
                this.Dispose();
            }

            return (-2, -2);
        }

        /// <summary>
        /// Removes one contact row and returns the count removed, or -1 on error. Grouping rows and
        /// members counts stay as they are; DeleteGroupingInfoForContact is the method in this
        /// class that clears a contact's memberships and lowers those counts.
        /// </summary>
        public int DeleteSelectedContactInfo(int contactID)
        {
            try
            {
                if (DBConnection())
                {
                    string str = "delete  from Contacts where Id=@Id";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    comm.Parameters.AddWithValue("Id", contactID);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新联系人列表
                        SqliteContactUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }


            return -2;
        }

        /// <summary>
        /// Deletes the contacts listed in idList, which must be a parenthesised list such as
        /// "(2,5,9)" because it is appended directly after "Id in". A list that IsIdList rejects
        /// returns -1 before any SQL runs; otherwise the result is the count removed. Group
        /// memberships are not touched.
        /// </summary>
        public int DeleteSomeSelectedContactInfo(string idList)
        {
            try
            {
                if (DBConnection())
                {
                    if (!IsIdList(idList))
                    {
                        return -1;
                    }
                    string str = "delete  from Contacts where Id in " + idList;
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新联系人列表
                        SqliteContactUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }
            return -2;
        }

        /// <summary>
        /// Overwrites every editable field of the contact with the given Id; the Id itself is
        /// unchanged. Returns rows changed (0 for an unknown Id), or -2 when the connection is
        /// unusable, and rethrows errors.
        /// </summary>
        public int UpdateContactInfo(int id, string name, string code, string company, string position, string email,
            string address, string remark, string phoneNumber)
        {
            try
            {
                if (DBConnection())
                {
                    string str = "update Contacts set name=@name,code=@code,company=@company,position=@position,email=@email,address=@address," +
                        "remark=@remark,phonenumber=@phonenumber where Id=@id";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("@id", id);
                        comm.Parameters.AddWithValue("@name", name);
                        comm.Parameters.AddWithValue("@code", code);
                        comm.Parameters.AddWithValue("@company", company);
                        comm.Parameters.AddWithValue("@position", position);
                        comm.Parameters.AddWithValue("@email", email);
                        comm.Parameters.AddWithValue("@address", address);
                        comm.Parameters.AddWithValue("@remark", remark);
                        comm.Parameters.AddWithValue("@phonenumber", phoneNumber);
                    }
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新联系人列表
                        SqliteContactUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return -2;
        }

        /// <summary>
        /// Returns the contact with the given Id, a ContactModel with default fields when none
        /// matches, or null when the connection is unusable; errors are rethrown.
        /// </summary>
        public ContactModel GetContactInfoById(int contactID)
        {
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Contacts where Id=@contactId";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);    
                    comm.Parameters.AddWithValue("contactId", contactID);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    ContactModel contact = new ContactModel();
                    while (dr.Read())
                    {
                        contact = new ContactModel
                        {
                            IsSelected = false,
                            Id = (int)dr["Id"],
                            Name = (string)dr["name"],
                            Code = (string)dr["code"],
                            Email = (string)dr["email"],
                            Address = (string)dr["address"],
                            Company = (string)dr["company"],
                            Position = (string)dr["position"],
                            Remark = (string)dr["remark"],
                            Phonenumber = (string)dr["phonenumber"],
                        };
                    }
                    return contact;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return null;

        }

        /// <summary>
        /// Finds contacts whose phone number or name contains searchText, then sorts and pages the
        /// matches nine at a time exactly as SyncContactInfoToView does, with the totals counting
        /// only the matches.
        /// </summary>
        public ObservableCollection<ContactModel> SearchContactInfoToView(int pageNo, string searchText, out int totalPage, out int totalNo)
        {
            totalPage = 0;
            totalNo = 0;
            // Wrapping in % turns the LIKE into a substring match: "55" becomes "%55%" and matches
            // any phone number containing 55. Null or empty text gives "%%", which matches every
            // non-null value. A % or _ in the text acts as a wildcard, since nothing escapes them,
            // and SQLite's LIKE ignores case only for ASCII letters.
            searchText = "%" + searchText + "%";
            List<ContactModel> modelList = new List<ContactModel>();
            ObservableCollection<ContactModel> modelCollection = new ObservableCollection<ContactModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Contacts where phonenumber like @searchText or name like @searchText";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    // One parameter serves both LIKE placeholders, because both use the same name.
                    comm.Parameters.AddWithValue("searchText", searchText);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {


                        modelList.Add(new ContactModel
                        {
                            IsSelected = false,
                            Id = (int)dr["Id"],
                            Name = (string)dr["name"],
                            Code = (string)dr["code"],
                            Email = (string)dr["email"],
                            Address = (string)dr["address"],
                            Company = (string)dr["company"],
                            Position = (string)dr["position"],
                            Remark = (string)dr["remark"],
                            Phonenumber = (string)dr["phonenumber"],
                        });


                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.Id, c2.Id));
                    totalNo = modelList.Count;
                    var pageSize = 9;
                    totalPage = 0;
                    if (totalNo % pageSize == 0)
                    {
                        totalPage = totalNo / pageSize;
                    }
                    else
                    {
                        totalPage = totalNo / pageSize + 1;
                    }

                    modelList = modelList.Take(pageSize * pageNo).Skip(pageSize * (pageNo - 1)).ToList();
                    modelCollection = new ObservableCollection<ContactModel>(modelList);
                    return modelCollection;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }
            return modelCollection;

        }

        /// <summary>
        /// Renames one group; returns rows changed, or -1 on error or an unusable connection. The
        /// members count and the memberships are left as they are.
        /// </summary>
        public int UpdateContactGroupInfo( string name, int groupId)
        {
            try
            {
                if (DBConnection())
                {
                    string str = "update Contactsgroup set name = @name where Id=@groupId";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("name", name);
                        comm.Parameters.AddWithValue("groupId", groupId);
                    }
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新联系人组列表
                        SqliteContactGroupUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }


            return -1;
        }

        /// <summary>
        /// Creates a group under the next Id with a members count of 0; memberships are added
        /// afterwards by SaveGroupingInfo or the per-contact methods. Returns (rows inserted, new
        /// Id), or -1 paired with the current id.
        /// </summary>
        public (int, int) SaveContactGroupInfo(string name)
        {
            int id = 0;
            try
            {
                if (DBConnection())
                {
                    string str0 = "select Id from Contactsgroup order by Id desc";
                    SQLiteCommand comm = new SQLiteCommand(str0, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    if (dr.Read())
                    {
                        id = (int)dr["Id"];
                    }
                    id++;
                    string str = "insert into Contactsgroup(Id, name, members) " +
                        "values(@id, @name, @members)";
                    comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("@id", id);
                        comm.Parameters.AddWithValue("@name", name);
                        // A new group starts with no members; SaveGroupingInfo later overwrites
                        // this count and the per-contact methods add to it.
                        comm.Parameters.AddWithValue("@members", 0);
                    }
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新联系人组列表
                        SqliteContactGroupUpdateHandler?.Invoke();
                    }

                    return (result, id);
                }
            }
            catch (Exception)
            {
                return (-1, id);
            }
            finally
            {
                this.Dispose();
            }

            return (-1, id);
        }

        /// <summary>
        /// Replaces a group's membership with the contacts in contactIdList. It reads the highest
        /// Grouping Id, deletes the group's existing rows, inserts one row per contact under
        /// consecutive Ids, and then sets the group's members count to the number inserted. Returns
        /// that number, or -1 on error or an unusable connection.
        /// </summary>
        public int SaveGroupingInfo(int groupId, ObservableCollection<SelectContactModel> contactIdList)
        {
            int id = 0;
            try
            {
                if (DBConnection())
                {
                    // The highest Id is read before the delete, so Ids freed by removing this
                    // group's rows are not reused: with a maximum of 40 and three contacts, the
                    // new rows get 41, 42 and 43 and members becomes 3.
                    string str0 = "select Id from Grouping order by Id desc";
                    SQLiteCommand comm = new SQLiteCommand(str0, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    if (dr.Read())
                    {
                        id = (int)dr["Id"];
                    }
                    // Deleting first makes each call a full replacement; an empty list leaves the
                    // group with no rows and a members count of 0.
                    string str = "delete from Grouping where groupid = @groupid";
                    comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("@groupid", groupId);
                    }
                    int result = comm.ExecuteNonQuery();
                    //批量插入
                    comm = new SQLiteCommand(conn);
                    using DbTransaction transaction = conn.BeginTransaction();
                    int successCount = 0;
                    foreach (var groupAndContact in contactIdList)
                    {
                        id++;
                        var sql = "insert into Grouping(Id, contactid, groupid) values(@id, @contactid, @groupid)";
                        comm.CommandText = sql;
                        comm.Parameters.AddWithValue("@id", id);
                        comm.Parameters.AddWithValue("@contactid", groupAndContact.Id);
                        comm.Parameters.AddWithValue("@groupid", groupId);
                        // successCount grows by 1 per inserted row and becomes the group's members
                        // count below.
                        successCount += comm.ExecuteNonQuery();
                    }
                    transaction.Commit();
                    if (successCount >= 0)
                    {
                        // The count is overwritten rather than adjusted, so it equals the number
                        // of rows just inserted whatever its previous value was.
                        string str1 = "update Contactsgroup set members = @members where Id = @groupid";
                        comm = new SQLiteCommand(str1, conn);
                        {
                            comm.Parameters.AddWithValue("@groupid", groupId);
                            comm.Parameters.AddWithValue("@members", successCount);
                        }
                        int result1 = comm.ExecuteNonQuery();
                        //更新联系人组列表
                        SqliteContactGroupUpdateHandler?.Invoke();
                    }
                    return successCount;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }

            return -1;
        }

        /// <summary>
        /// Rebuilds one contact's group memberships from contactGroupList: the contact's Grouping
        /// rows are deleted, and for each group flagged IsSelected a Grouping row is inserted and
        /// that group's members count is raised by one. Returns the number of rows inserted, or -1
        /// on error or an unusable connection.
        /// </summary>
        public int SaveGroupingInfoForContact(int contactId, ObservableCollection<ContactsGroupModel> contactGroupList)
        {
            int id = 0;
            try
            {
                if (DBConnection())
                {
                    string str0 = "select Id from Grouping order by Id desc";
                    SQLiteCommand comm = new SQLiteCommand(str0, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    if (dr.Read())
                    {
                        id = (int)dr["Id"];
                    }
                    string str = "delete from Grouping where contactid = @contactid";
                    comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("@contactid", contactId);
                    }
                    int result = comm.ExecuteNonQuery();
                    //批量插入
                    comm = new SQLiteCommand(conn);
                    using DbTransaction transaction = conn.BeginTransaction();
                    int successCount = 0;
                    int resultCount = 0;
                    foreach (var contactGroup in contactGroupList)
                    {
                        // Groups not flagged IsSelected are skipped entirely; they get neither a
                        // row nor a change to their count.
                        if (contactGroup.IsSelected)
                        {
                            id++;
                            var sql = "insert into Grouping(Id, contactid, groupid) values(@id, @contactid, @groupid)";
                            comm.CommandText = sql;
                            comm.Parameters.AddWithValue("@id", id);
                            comm.Parameters.AddWithValue("@contactid", contactId);
                            comm.Parameters.AddWithValue("@groupid", contactGroup.ID);
                            successCount += comm.ExecuteNonQuery();

                            // The count moves relative to its stored value through members + 1 in
                            // SQL, rather than being recomputed from Grouping.
                            string str1 = "update Contactsgroup set members = members + 1 where Id = @groupid";
                            comm = new SQLiteCommand(str1, conn);
                            comm.Parameters.AddWithValue("@groupid", contactGroup.ID);
                            resultCount = comm.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                    // resultCount holds only the last update's row count, so the group event fires
                    // when the last selected group's count changed; with no group selected it
                    // stays 0 and no event is raised.
                    if (resultCount > 0)
                    {
                        //更新联系人组列表
                        SqliteContactGroupUpdateHandler?.Invoke();
                    }
                    return successCount;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }

            return -1;
        }


        /// <summary>
        /// Removes all of one contact's group memberships and lowers by one the members count of
        /// each group the contact belonged to. Returns the number of Grouping rows deleted, or -1
        /// on error or an unusable connection.
        /// </summary>
        public int DeleteGroupingInfoForContact(int contactId)
        {
            try
            {
                if (DBConnection())
                {
                    // This snapshot has to be taken before the delete below:
                    // SyncContactsAndContactGroupsInfoToView marks a group IsSelected only while
                    // the contact's Grouping rows still exist, so reading it afterwards would
                    // lower no counts. Its own finally calls the empty Dispose, so conn stays open
                    // for the rest of this method.
                    var contactGroupList = SyncContactsAndContactGroupsInfoToView(contactId);
                    string str = "delete from Grouping where contactid = @contactid";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    
                    {
                        comm.Parameters.AddWithValue("@contactid", contactId);
                    }
                    int result = comm.ExecuteNonQuery();
                    comm = new SQLiteCommand(conn);
                    using DbTransaction transaction = conn.BeginTransaction();
                    int resultCount = 0;
                    foreach (var contactGroup in contactGroupList)
                    {
                        if (contactGroup.IsSelected)
                        {
                           
                            var sql = "update Contactsgroup set members = members - 1 where Id = @groupid";
                            comm = new SQLiteCommand(sql, conn);
                            comm.Parameters.AddWithValue("@groupid", contactGroup.ID);
                            resultCount = comm.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                    // As in SaveGroupingInfoForContact, only the last decrement's row count
                    // decides whether the group event fires.
                    if (resultCount > 0)
                    {
                        //更新联系人组列表
                        SqliteContactGroupUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }

            return -1;
        }

        /// <summary>
        /// Lists every contact as an Id plus a display label, in ascending Id order after the
        /// in-memory sort; an unusable connection gives an empty collection.
        /// </summary>
        public ObservableCollection<SelectContactModel> GetAllSelectContactInfo()
        {
            List<SelectContactModel> modelList = new List<SelectContactModel>();
            ObservableCollection<SelectContactModel> modelCollection = new ObservableCollection<SelectContactModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Contacts order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {


                        // The label joins name and phone number as "name(phonenumber)": a name A
                        // with number 100 gives "A(100)".
                        modelList.Add(new SelectContactModel
                        {
                            Id = (int)dr["Id"],
                            Name = (string)dr["name"] + "(" + (string)dr["phonenumber"] + ")",
                        });


                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.Id, c2.Id));
                    modelCollection = new ObservableCollection<SelectContactModel>(modelList);
                    return modelCollection;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }
            return modelCollection;


        }

        /// <summary>
        /// Returns one nine-group page in ascending Id order with members counts as stored, and the
        /// total group and page counts through the out parameters; the page count and slicing
        /// follow the same arithmetic as the contact pages.
        /// </summary>
        public ObservableCollection<ContactsGroupModel> SyncContactGroupsInfoToView(int pageNo, out int totalPage, out int totalNo)
        {
            totalPage = 0;
            totalNo = 0;

            List<ContactsGroupModel> modelList = new List<ContactsGroupModel>();
            ObservableCollection<ContactsGroupModel> modelCollection = new ObservableCollection<ContactsGroupModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Contactsgroup order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {


                        modelList.Add(new ContactsGroupModel
                        {
                            IsSelected = false,
                            ID = (int)dr["Id"],
                            Name = (string)dr["name"],
                            Members = (int)dr["members"],
                        });


                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.ID, c2.ID));



                    totalNo = modelList.Count;
                    var pageSize = 9;
                    totalPage = 0;
                    if (totalNo % pageSize == 0)
                    {
                        totalPage = totalNo / pageSize;
                    }
                    else
                    {
                        totalPage = totalNo / pageSize + 1;
                    }

                    modelList = modelList.Take(pageSize * pageNo).Skip(pageSize * (pageNo - 1)).ToList();
                    modelCollection = new ObservableCollection<ContactsGroupModel>(modelList);
                    return modelCollection;
                }

            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                this.Dispose();
            }

            return modelCollection;
        }

        /// <summary>
        /// Deletes the groups listed in idList, using the same "(1,2)" format and IsIdList gate as
        /// the contact bulk delete. Their Grouping rows remain;
        /// DeleteSomeSelectedContactGroupInfoFromGrouping removes those when given the same list.
        /// </summary>
        public int DeleteSomeSelectedContactGroupInfo(string idList)
        {
            try
            {
                if (DBConnection())
                {
                    if (!IsIdList(idList))
                    {
                        return -1;
                    }
                    string str = "delete  from Contactsgroup where Id in " + idList;
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新联系人组列表
                        SqliteContactGroupUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }
            return -2;
        }

        /// <summary>
        /// Removes every membership row whose groupid appears in idList and raises the group event;
        /// the group rows themselves and their members counts are not changed here.
        /// </summary>
        public int DeleteSomeSelectedContactGroupInfoFromGrouping(string idList)
        {
            try
            {
                if (DBConnection())
                {
                    if (!IsIdList(idList))
                    {
                        return -1;
                    }
                    string str = "delete  from Grouping where groupid in " + idList;
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新联系人组列表
                        SqliteContactGroupUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }
            return -2;
        }

        /// <summary>
        /// Returns only the group's Id and name, as an AddContactsGroupModel; the members count is
        /// not read. A missing Id gives a model with default fields, and an unusable connection
        /// gives null.
        /// </summary>
        public AddContactsGroupModel GetContactGroupInfoById(int groupID)
        {
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Contactsgroup where Id=@groupID";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    comm.Parameters.AddWithValue("groupID", groupID);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    AddContactsGroupModel contactGroup = new AddContactsGroupModel();
                    while (dr.Read())
                    {
                        contactGroup = new AddContactsGroupModel
                        {
                            ID = (int)dr["Id"],
                            Name = (string)dr["name"],

                        };
                    }
                    return contactGroup;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return null;

        }

        /// <summary>
        /// Lists the contacts that belong to a group, labelled "name(phonenumber)" and sorted by
        /// ascending Id, in two steps: it collects the contact Ids from Grouping into an SQL list,
        /// then selects the contacts in that list.
        /// </summary>
        public ObservableCollection<SelectContactModel> GetSelectedContactInfoByGroupId(int groupID)
        {
            List<SelectContactModel> modelList = new List<SelectContactModel>();

            ObservableCollection<SelectContactModel> modelCollection = new ObservableCollection<SelectContactModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Grouping where groupid=@groupid order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    comm.Parameters.AddWithValue("groupid", groupID);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    // The list is built as text: contacts 4 and 7 give "(4,7," and the trailing
                    // comma is then trimmed to "(4,7)".
                    string id = "(";
                    while (dr.Read())
                    {
                        // contactid is read as an int and turned back into digits, so only numbers
                        // and the fixed punctuation reach the SQL text.
                        id += ((int)dr["contactid"]).ToString();
                        id += ",";
                    }
                    // With no memberships the string is still "(", so this test fails and the
                    // result is "()"; SQLite accepts an empty IN list, so no contacts are
                    // returned.
                    if (id[id.Length - 1] == ',')
                    {
                        id = id.Remove(id.Length - 1);
                    }
                    id += ")";
                    string searchcolumn = "select * from Contacts where Id in " + id;
                    comm = new SQLiteCommand(searchcolumn, conn);
                    var reader = comm.ExecuteReader();
                    while (reader.Read())
                    {
                        var model = new SelectContactModel()
                        {
                            Id = (int)reader["Id"],
                            Name = (string)reader["Name"] + "(" + (string)reader["phonenumber"] + ")",
                        };
                        modelList.Add(model);
                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.Id, c2.Id));
                    modelCollection = new ObservableCollection<SelectContactModel>(modelList);
                    return modelCollection;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }
            return modelCollection;

        }

        /// <summary>
        /// Complement of GetSelectedContactInfoByGroupId: it builds the same Id list from the
        /// group's Grouping rows but selects the contacts not in it, so the two results together
        /// cover every contact exactly once.
        /// </summary>
        public ObservableCollection<SelectContactModel> GetUnselectedContactInfoByGroupId(int groupID)
        {
            List<SelectContactModel> modelList = new List<SelectContactModel>();

            ObservableCollection<SelectContactModel> modelCollection = new ObservableCollection<SelectContactModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Grouping where groupid =@groupid order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    comm.Parameters.AddWithValue("groupid", groupID);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    string id = "(";
                    while (dr.Read())
                    {
                        id += ((int)dr["contactid"]).ToString();
                        id += ",";
                    }
                    if (id[id.Length - 1] == ',')
                    {
                        id = id.Remove(id.Length - 1);
                    }
                    id += ")";
                    // For a group with no members the clause becomes "not in ()", which SQLite
                    // treats as true for every row, so all contacts are returned.
                    string searchcolumn = "select * from Contacts where Id not in " + id;
                    comm = new SQLiteCommand(searchcolumn, conn);
                    var reader = comm.ExecuteReader();
                    while (reader.Read())
                    {
                        var model = new SelectContactModel()
                        {
                            Id = (int)reader["Id"],
                            Name = (string)reader["Name"] + "(" + (string)reader["phonenumber"] + ")",
                        };
                        modelList.Add(model);
                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.Id, c2.Id));
                    modelCollection = new ObservableCollection<SelectContactModel>(modelList);
                    return modelCollection;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }
            return modelCollection;

        }

        /// <summary>
        /// Loads every group with its stored members count, unpaged, in ascending Id order after
        /// the in-memory sort; an unusable connection gives an empty collection.
        /// </summary>
        public ObservableCollection<ContactsGroupModel> GetAllContactGroupsInfo()
        {
            List<ContactsGroupModel> modelList = new List<ContactsGroupModel>();
            ObservableCollection<ContactsGroupModel> modelCollection = new ObservableCollection<ContactsGroupModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Contactsgroup order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {


                        modelList.Add(new ContactsGroupModel
                        {
                            IsSelected = false,
                            ID = (int)dr["Id"],
                            Name = (string)dr["name"],
                            Members = (int)dr["members"],
                        });


                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.ID, c2.ID));
                    modelCollection = new ObservableCollection<ContactsGroupModel>(modelList);
                    return modelCollection;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }
            return modelCollection;


        }

        /// <summary>
        /// Returns every group in ascending Id order, with IsSelected set to true on each group the
        /// given contact belongs to according to Grouping. DeleteGroupingInfoForContact uses it to
        /// learn which counts to lower.
        /// </summary>
        public ObservableCollection<ContactsGroupModel> SyncContactsAndContactGroupsInfoToView(int contactId)
        {
            List<ContactsGroupModel> modelList = new List<ContactsGroupModel>();
            ObservableCollection<ContactsGroupModel> modelCollection = new ObservableCollection<ContactsGroupModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from Contactsgroup order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {

                        modelList.Add(new ContactsGroupModel
                        {
                            IsSelected = false,
                            ID = (int)dr["Id"],
                            Name = (string)dr["name"],
                            Members = (int)dr["members"],
                        });
                    }
                    string str0 = "select * from Grouping where contactid=@id";
                    comm = new SQLiteCommand(str0, conn);
                    comm.Parameters.AddWithValue("id", contactId);
                    SQLiteDataReader dr0 = comm.ExecuteReader();
                    
                    // Each Grouping row is compared against every loaded group, so the work grows
                    // as rows times groups; a duplicate Grouping row only sets the same flag
                    // twice.
                    while (dr0.Read())
                    {
                        foreach (var modelIndex in modelList)
                        {
                            if (modelIndex.ID == (int)dr0["groupid"])
                            {
                                modelIndex.IsSelected = true;
                            }
                        }
                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.ID, c2.ID));
                    modelCollection = new ObservableCollection<ContactsGroupModel>(modelList);
                    return modelCollection;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }
            return modelCollection;


        }

        /// <summary>
        /// Moves a contact from the groups in oldGroupList to the selected groups in groupList. It
        /// deletes the contact's Grouping rows, lowers members by one for every entry of
        /// oldGroupList, then inserts a row and raises members by one for each selected entry of
        /// groupList. Returns the number of Grouping rows deleted, or -1 on error or an unusable
        /// connection.
        /// </summary>
        public int UpdateContactsAndContactGroupInfo(int contactId, ObservableCollection<ContactsGroupModel> groupList, ObservableCollection<ContactsGroupModel> oldGroupList)
        {
            int id = 0;
            try
            {
                if (DBConnection())
                {
                    string str = "delete from Grouping where contactid=@id";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    comm.Parameters.AddWithValue("id", contactId);
                    int result = comm.ExecuteNonQuery();
                    // Unlike in SaveGroupingInfo, the highest Id is read after the delete, so Ids
                    // just freed at the top of the table can be given out again.
                    string str0 = "select Id from Grouping order by Id desc";
                    comm = new SQLiteCommand(str0, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    if (dr.Read())
                    {
                        id = (int)dr["Id"];
                    }

                    comm = new SQLiteCommand(conn);
                    using DbTransaction transaction = conn.BeginTransaction();
                    // Every entry of oldGroupList is decremented regardless of its IsSelected
                    // flag, so the caller must pass only the groups the contact belonged to, such
                    // as the selected ones from SyncContactsAndContactGroupsInfoToView.
                    foreach (var oldGroupIndex in oldGroupList)
                    {
                        string oldstr = "update Contactsgroup set members = members - 1 where Id = @groupid";
                        comm = new SQLiteCommand(oldstr, conn);
                        comm.Parameters.AddWithValue("@groupid", oldGroupIndex.ID);
                        int oldresult = comm.ExecuteNonQuery();
                    }

                    int successCount = 0;
                    foreach (var groupIndex in groupList)
                    {
                        // Only entries flagged IsSelected are joined and counted; the others get
                        // no row and no count change.
                        if (groupIndex.IsSelected)
                        {
                            id++;
                            var sql = "insert into Grouping(Id, contactid, groupid) values(@id, @contactid, @groupid)";
                            comm.CommandText = sql;
                            comm.Parameters.AddWithValue("@id", id);
                            comm.Parameters.AddWithValue("@contactid", contactId);
                            comm.Parameters.AddWithValue("@groupid", groupIndex.ID);
                            successCount += comm.ExecuteNonQuery();

                            var str1 = "update Contactsgroup set members = members +1 where Id = @groupid";
                            comm = new SQLiteCommand(str1, conn);
                            comm.Parameters.AddWithValue("@groupid", groupIndex.ID);
                            int result1 = comm.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                    if (successCount >= 0)
                    {
                       
                        //更新联系人组列表
                        SqliteContactGroupUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }

            return -1;
        }

        /// <summary>
        /// Stores one received message under the next InBox Id and raises SqliteInSMSUpdateHandler.
        /// Returns (rows inserted, new Id), (-9, -9) when the inbox is over its limit, and -1
        /// paired with the current id on error or an unusable connection.
        /// </summary>
        public (int, int) SaveInSMSInfo(string port, string sender, string content, string state, DateTime receivetime)
        {
            int id = 0;
            int dbCount = 0;
            try
            {
                if (DBConnection())
                {
                    string str1 = "select Id from InBox";
                    SQLiteCommand comm1 = new SQLiteCommand(str1, conn);
                    SQLiteDataReader dr1 = comm1.ExecuteReader();
                    while (dr1.Read())
                    {
                        dbCount++;
                    }
                    // The test is strictly greater than 5000, so with exactly 5000 stored rows the
                    // insert still runs and the table reaches 5001; from 5001 rows on, a message
                    // is refused.
                    if (dbCount > 5000)
                        return (-9, -9);
                    string str0 = "select Id from InBox order by Id desc";
                    SQLiteCommand comm = new SQLiteCommand(str0, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    if (dr.Read())
                    {
                        id = (int)dr["Id"];
                    }
                    id++;
                    string str = "insert into InBox(Id, state, port, sender, content, receivetime) " +
                        "values(@id, @state, @port, @sender, @content, @receivetime)";
                    comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("@id", id);
                        comm.Parameters.AddWithValue("@port", port);
                        comm.Parameters.AddWithValue("@sender", sender);
                        comm.Parameters.AddWithValue("@content", content);
                        comm.Parameters.AddWithValue("@state", state);
                        // receivetime comes from the caller, whereas SaveOutSMSInfo stamps the
                        // send time itself with DateTime.Now.
                        comm.Parameters.AddWithValue("@receivetime", receivetime);
                    }
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新短信列表
                        SqliteInSMSUpdateHandler?.Invoke();
                    }

                    return (result, id);
                }
            }
            catch (Exception)
            {
                return (-1, id);
            }
            finally
            {
                this.Dispose();
            }

            return (-1, id);
        }

        /// <summary>
        /// Replaces the content column of one inbox row with the given text and raises the inbox
        /// event; returns rows changed, or -1 on error or an unusable connection.
        /// </summary>
        public int AddInSMSInfo(int id, string content)
        {
            try
            {
                if (DBConnection())
                {
                    string str = "update InBox set content = @content where Id = @id";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    comm.Parameters.AddWithValue("content", content);
                    comm.Parameters.AddWithValue("id", id);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新短信列表
                        SqliteInSMSUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }

            return -1;
        }

        /// <summary>
        /// Returns every inbox message highest Id first, as the SQL orders them. The receive time
        /// becomes text through DateTime.ToString, which uses the current culture's format.
        /// </summary>
        public ObservableCollection<InboxSMSModel> SyncSMSInfoToView()
        {
            ObservableCollection<InboxSMSModel> modelCollection = new ObservableCollection<InboxSMSModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from InBox order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {
                        modelCollection.Add(new InboxSMSModel
                        {
                            IsSelected = false,
                            Id = (int)dr["Id"],
                            Port = (string)dr["port"],
                            Sender = (string)dr["sender"],
                            Content = (string)dr["content"],
                            State = (string)dr["state"],
                            ReceiveDate = ((DateTime)dr["receivetime"]).ToString(),
                        });
                    }

                    return modelCollection;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return modelCollection;

        }

        /// <summary>
        /// Paged inbox view: unlike the unpaged reader it re-sorts to ascending Id, so page 1 holds
        /// the lowest Ids; totals and slicing follow the nine-per-page arithmetic.
        /// </summary>
        public ObservableCollection<InboxSMSModel> SyncSMSInfoToViewByPage(int pageNo, out int totalPage, out int totalNo)
        {
            totalPage = 0;
            totalNo = 0;

            List<InboxSMSModel> modelList = new List<InboxSMSModel>();
            ObservableCollection<InboxSMSModel> modelCollection = new ObservableCollection<InboxSMSModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from InBox order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {
                        modelList.Add(new InboxSMSModel
                        {
                            IsSelected = false,
                            Id = (int)dr["Id"],
                            Port = (string)dr["port"],
                            Sender = (string)dr["sender"],
                            Content = (string)dr["content"],
                            State = (string)dr["state"],
                            ReceiveDate = ((DateTime)dr["receivetime"]).ToString(),
                        });
                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.Id, c2.Id));

                    totalNo = modelList.Count;
                    var pageSize = 9;
                    totalPage = 0;
                    if (totalNo % pageSize == 0)
                    {
                        totalPage = totalNo / pageSize;
                    }
                    else
                    {
                        totalPage = totalNo / pageSize + 1;
                    }

                    modelList = modelList.Take(pageSize * pageNo).Skip(pageSize * (pageNo - 1)).ToList();
                    modelCollection = new ObservableCollection<InboxSMSModel>(modelList);
                    return modelCollection;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return modelCollection;

        }

        /// <summary>
        /// Filters the inbox by an inclusive receive-time range plus optional text, port and state
        /// conditions, then sorts and pages the matches nine at a time. The SQL text is assembled
        /// only from fixed fragments chosen by which filters are non-empty; every filter value is
        /// bound as a parameter, and each placeholder gets its parameter under the same condition
        /// that added its fragment.
        /// </summary>
        public ObservableCollection<InboxSMSModel> SearchInSMSInfoToView(int pageNo, out int totalPage, out int totalNo, string searchtext, DateTime starttime, DateTime endtime, string port, string state)
        {
            totalPage = 0;
            totalNo = 0;

            List<InboxSMSModel> modelList = new List<InboxSMSModel>();
            ObservableCollection<InboxSMSModel> modelCollection = new ObservableCollection<InboxSMSModel>();
            string content = string.Empty;
            if (!string.IsNullOrEmpty(searchtext))
            {
                // The text filter goes before the time range and ends with "and", while the port
                // and state filters follow it and start with "and", so any combination forms valid
                // SQL. With text "abc" and state "false" only, the clause reads: (content like
                // @searchtext or sender like @searchtext) and receivetime >= @starttime and
                // receivetime <= @endtime and state=@state.
                content = " (content like @searchtext or sender like @searchtext) and ";
            }
            string str1 = string.Empty;
            if (!string.IsNullOrEmpty(port))
            {
                str1 = " and port=@port ";
            }
            string str2 = string.Empty;
            if (!string.IsNullOrEmpty(state))
            {
                // An empty state means no state filter; unlike SearchOutSMSInfoToView, the value
                // "All" is not special here and would be compared literally.
                str2 = " and state=@state ";
            }
            try
            {
                if (DBConnection())
                {
                    string str0 = "select * from InBox where " + content + " receivetime >= @starttime and receivetime <= @endtime " + str1 + " " + str2;
                    SQLiteCommand comm = new SQLiteCommand(str0, conn);
                 
                    // Both ends of the range are inclusive, so a message stamped exactly at
                    // endtime is included.
                    comm.Parameters.AddWithValue("starttime", starttime);
                    comm.Parameters.AddWithValue("endtime", endtime);
                    if (!string.IsNullOrEmpty(searchtext))
                    {
                        // The % wrapping is applied to the bound value, not to the SQL text, as in
                        // SearchContactInfoToView.
                        comm.Parameters.AddWithValue("searchtext", "%" + searchtext + "%");
                    }
                    if (!string.IsNullOrEmpty(port))
                    {
                        comm.Parameters.AddWithValue("port", port);
                    }
                    if (!string.IsNullOrEmpty(state))
                    {
                        comm.Parameters.AddWithValue("state", state);
                    }
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {
                        modelList.Add(new InboxSMSModel
                        {
                            IsSelected = false,
                            Id = (int)dr["Id"],
                            Port = (string)dr["port"],
                            Sender = (string)dr["sender"],
                            Content = (string)dr["content"],
                            State = (string)dr["state"],
                            ReceiveDate = ((DateTime)dr["receivetime"]).ToString(),
                        });
                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.Id, c2.Id));

                    totalNo = modelList.Count;
                    var pageSize = 9;
                    totalPage = 0;
                    if (totalNo % pageSize == 0)
                    {
                        totalPage = totalNo / pageSize;
                    }
                    else
                    {
                        totalPage = totalNo / pageSize + 1;
                    }

                    modelList = modelList.Take(pageSize * pageNo).Skip(pageSize * (pageNo - 1)).ToList();
                    modelCollection = new ObservableCollection<InboxSMSModel>(modelList);
                    return modelCollection;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return modelCollection;

        }

        /// <summary>
        /// Unlike the other readers, it does not call DBConnection, so conn must already have been
        /// opened by an earlier call; with conn still null or closed, the command throws and the
        /// exception is rethrown. A missing Id returns a model with default fields.
        /// </summary>
        public InboxSMSModel GetInSMSById(int smsId)
        {
            try
            {
                string str = string.Format("select * from InBox where Id = {0}", smsId);
                SQLiteCommand comm = new SQLiteCommand(str, conn);
                SQLiteDataReader dr = comm.ExecuteReader();
                var model = new InboxSMSModel();
                while (dr.Read())
                {
                    model.IsSelected = false;
                    model.Id = (int)dr["Id"];
                    model.Port = (string)dr["port"];
                    model.Sender = (string)dr["sender"];
                    model.Content = (string)dr["content"];
                    model.State = (string)dr["state"];
                    model.ReceiveDate = ((DateTime)dr["receivetime"]).ToString();
                }

                return model;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

        }

        /// <summary>
        /// Deletes the inbox rows listed in a parenthesised idList such as "(3,4)" after the
        /// IsIdList check; returns the count removed, or -1 for a rejected list or an error.
        /// </summary>
        public int DeleteSomeSelectedSMSInfo(string idList)
        {
            try
            {
                if (DBConnection())
                {
                    if (!IsIdList(idList))
                    {
                        return -1;
                    }
                    string str = "delete  from InBox where Id in " + idList;
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新短信列表
                        SqliteInSMSUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }
            return -2;
        }

        /// <summary>
        /// Empties InBox and returns the count removed; the event fires even when the table was
        /// already empty.
        /// </summary>
        public int DeleteAllInSMS()
        {
            try
            {
                if (DBConnection())
                {
                    string str = "delete  from InBox";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新短信列表
                        SqliteInSMSUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }
            return -2;
        }

        /// <summary>
        /// Stores the literal text 'true' in state for one inbox row, so readers that cast the
        /// column to string get "true"; returns rows changed, or -2, and rethrows errors.
        /// </summary>
        public int UpdateInSMSState(int id)
        {
            try
            {
                if (DBConnection())
                {
                    string str = "update InBox set state='true' where Id=@id";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    comm.Parameters.AddWithValue("@id", id);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新短信列表
                        SqliteInSMSUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return -2;
        }

        /// <summary>
        /// Records one outgoing message, stamped with the local time of the call, under the next
        /// OutBox Id; it uses the same 5000-row limit and return codes as SaveInSMSInfo.
        /// </summary>
        public (int, int) SaveOutSMSInfo(string port, string receiver, string content, string state)
        {
            int id = 0;
            int dbCount = 0;
            try
            {
                if (DBConnection())
                {
                    string str1 = "select id from OutBox";
                    SQLiteCommand comm1 = new SQLiteCommand(str1, conn);
                    SQLiteDataReader dr1 = comm1.ExecuteReader();
                    while (dr1.Read())
                    {
                        dbCount++;
                    }
                    if (dbCount > 5000)
                        return (-9, -9);
                    string str0 = "select Id from OutBox order by Id desc";
                    SQLiteCommand comm = new SQLiteCommand(str0, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    if (dr.Read())
                    {
                        id = (int)dr["Id"];
                    }
                    id++;
                    // DateTime.Now is local time, and the outbox search compares sendtime against
                    // caller-supplied bounds, so those bounds have to be local times as well.
                    DateTime sendTime = DateTime.Now;
                    string str = "insert into OutBox(Id, state, port, receiver, content, sendtime) " +
                        "values(@id, @state, @port, @receiver, @content, @sendtime)";
                    comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("@id", id);
                        comm.Parameters.AddWithValue("@port", port);
                        comm.Parameters.AddWithValue("@receiver", receiver);
                        comm.Parameters.AddWithValue("@content", content);
                        comm.Parameters.AddWithValue("@state", state);
                        comm.Parameters.AddWithValue("@sendtime", sendTime);
                    }
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新短信列表
                        SqliteOutSMSUpdateHandler?.Invoke();
                    }

                    return (result, id);
                }
            }
            catch (Exception)
            {
                return (-1, id);
            }
            finally
            {
                this.Dispose();
            }

            return (-1, id);
        }

        /// <summary>
        /// Reads outgoing messages into InboxSMSModel objects, so the receiver lands in Sender and
        /// the send time in ReceiveDate; the order is highest Id first, as the SQL returns it.
        /// </summary>
        public ObservableCollection<InboxSMSModel> SyncOutSMSToView()
        {
            ObservableCollection<InboxSMSModel> modelCollection = new ObservableCollection<InboxSMSModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from OutBox order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {
                        modelCollection.Add(new InboxSMSModel
                        {
                            IsSelected = false,
                            Id = (int)dr["Id"],
                            Port = (string)dr["port"],
                            Sender = (string)dr["receiver"],
                            Content = (string)dr["content"],
                            State = (string)dr["state"],
                            ReceiveDate = ((DateTime)dr["sendtime"]).ToString(),
                        });
                    }

                    return modelCollection;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return modelCollection;

        }

        /// <summary>
        /// Paged outbox view with the same field mapping as SyncOutSMSToView and the same ascending
        /// sort and nine-item slicing as the inbox pages.
        /// </summary>
        public ObservableCollection<InboxSMSModel> SyncOutSMSInfoToViewByPage(int pageNo, out int totalPage, out int totalNo)
        {
            totalPage = 0;
            totalNo = 0;

            List<InboxSMSModel> modelList = new List<InboxSMSModel>();
            ObservableCollection<InboxSMSModel> modelCollection = new ObservableCollection<InboxSMSModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from OutBox order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {
                        modelList.Add(new InboxSMSModel
                        {
                            IsSelected = false,
                            Id = (int)dr["Id"],
                            Port = (string)dr["port"],
                            Sender = (string)dr["receiver"],
                            Content = (string)dr["content"],
                            State = (string)dr["state"],
                            ReceiveDate = ((DateTime)dr["sendtime"]).ToString(),
                        });
                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.Id, c2.Id));

                    totalNo = modelList.Count;
                    var pageSize = 9;
                    totalPage = 0;
                    if (totalNo % pageSize == 0)
                    {
                        totalPage = totalNo / pageSize;
                    }
                    else
                    {
                        totalPage = totalNo / pageSize + 1;
                    }

                    modelList = modelList.Take(pageSize * pageNo).Skip(pageSize * (pageNo - 1)).ToList();
                    modelCollection = new ObservableCollection<InboxSMSModel>(modelList);
                    return modelCollection;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return modelCollection;

        }

        /// <summary>
        /// Outbox counterpart of SearchInSMSInfoToView: the text filter searches content and
        /// receiver, the time range applies to sendtime, and results map receiver to Sender.
        /// </summary>
        public ObservableCollection<InboxSMSModel> SearchOutSMSInfoToView(int pageNo, out int totalPage, out int totalNo, string searchtext, DateTime starttime, DateTime endtime, string port, string state)
        {
            totalPage = 0;
            totalNo = 0;

            List<InboxSMSModel> modelList = new List<InboxSMSModel>();
            ObservableCollection<InboxSMSModel> modelCollection = new ObservableCollection<InboxSMSModel>();
            string content = string.Empty;
            if (!string.IsNullOrEmpty(searchtext))
            {
                content = " (content like @searchtext or receiver like @searchtext) and ";
            }
            string str1 = string.Empty;
            if (!string.IsNullOrEmpty(port))
            {
                str1 = " and port=@port ";
            }
            string str2 = string.Empty;
            // Here the state "All" also turns off the filter; the same condition guards the
            // parameter below, so the placeholder and its value stay paired.
            if (!string.IsNullOrEmpty(state) && state!= "All")
            {
                str2 = " and state=@state ";
            }
            try
            {
                if (DBConnection())
                {
                    string str0 = "select * from OutBox where " + content + " sendtime >= @starttime and sendtime <= @endtime " + str1 + " " + str2;
                    SQLiteCommand comm = new SQLiteCommand(str0, conn);

                    comm.Parameters.AddWithValue("starttime", starttime);
                    comm.Parameters.AddWithValue("endtime", endtime);
                    if (!string.IsNullOrEmpty(searchtext))
                    {
                        comm.Parameters.AddWithValue("searchtext", "%" + searchtext + "%");
                    }
                    if (!string.IsNullOrEmpty(port))
                    {
                        comm.Parameters.AddWithValue("port", port);
                    }
                    if (!string.IsNullOrEmpty(state) && state != "All")
                    {
                        comm.Parameters.AddWithValue("state", state);
                    }
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {
                        modelList.Add(new InboxSMSModel
                        {
                            IsSelected = false,
                            Id = (int)dr["Id"],
                            Port = (string)dr["port"],
                            Sender = (string)dr["receiver"],
                            Content = (string)dr["content"],
                            State = (string)dr["state"],
                            ReceiveDate = ((DateTime)dr["sendtime"]).ToString(),
                        });
                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.Id, c2.Id));

                    totalNo = modelList.Count;
                    var pageSize = 9;
                    totalPage = 0;
                    if (totalNo % pageSize == 0)
                    {
                        totalPage = totalNo / pageSize;
                    }
                    else
                    {
                        totalPage = totalNo / pageSize + 1;
                    }

                    modelList = modelList.Take(pageSize * pageNo).Skip(pageSize * (pageNo - 1)).ToList();
                    modelCollection = new ObservableCollection<InboxSMSModel>(modelList);
                    return modelCollection;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return modelCollection;

        }

        /// <summary>
        /// Deletes the outbox rows listed in a parenthesised idList after the IsIdList check;
        /// returns the count removed, or -1 for a rejected list or an error.
        /// </summary>
        public int DeleteSomeSelectedOutSMSInfo(string idList)
        {
            try
            {
                if (DBConnection())
                {
                    if (!IsIdList(idList))
                    {
                        return -1;
                    }
                    string str = "delete  from OutBox where Id in " + idList;
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新短信列表
                        SqliteOutSMSUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }
            return -2;
        }

        /// <summary>
        /// Empties OutBox and returns the count removed; the outbox event fires even when nothing
        /// was there.
        /// </summary>
        public int DeleteAllOutSMS()
        {
            try
            {
                if (DBConnection())
                {
                    string str = "delete  from OutBox";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新短信列表
                        SqliteOutSMSUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }
            return -2;
        }

        /// <summary>
        /// Stores the text 'true' in state for one outbox row and raises the outbox event; returns
        /// rows changed, or -2, and rethrows errors.
        /// </summary>
        public int UpdateOutSMSState(int id)
        {
            try
            {
                if (DBConnection())
                {
                    string str = "update OutBox set state='true' where Id=@id";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    comm.Parameters.AddWithValue("@id", id);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新短信列表
                        SqliteOutSMSUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return -2;
        }

        /// <summary>
        /// Stores a named reusable message text under the next Id and raises
        /// SqliteRepetitiveSMSUpdateHandler; returns (rows inserted, new Id), or -1 paired with the
        /// current id. Unlike the message tables, this one has no row limit.
        /// </summary>
        public (int, int) SaveRepetitiveSMSInfo(string name, string content)
        {
            int id = 0;
            try
            {
                if (DBConnection())
                {
                    string str0 = "select Id from RepetitiveSMS order by Id desc";
                    SQLiteCommand comm = new SQLiteCommand(str0, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    if (dr.Read())
                    {
                        id = (int)dr["Id"];
                    }
                    id++;
                    string str = "insert into RepetitiveSMS(Id, name, content) " +
                        "values(@id, @name, @content)";
                    comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("@id", id);
                        comm.Parameters.AddWithValue("@name", name);
                        comm.Parameters.AddWithValue("@content", content);
                    }
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新短信模板列表
                        SqliteRepetitiveSMSUpdateHandler?.Invoke();
                    }

                    return (result, id);
                }
            }
            catch (Exception)
            {
                return (-1, id);
            }
            finally
            {
                this.Dispose();
            }

            return (-1, id);
        }

        /// <summary>
        /// Deletes the templates listed in a parenthesised idList after the IsIdList check; returns
        /// the count removed, or -1 for a rejected list or an error.
        /// </summary>
        public int DeleteSomeSelectedRepetitiveSMSInfo(string idList)
        {
            try
            {
                if (DBConnection())
                {
                    if (!IsIdList(idList))
                    {
                        return -1;
                    }
                    string str = "delete  from RepetitiveSMS where Id in " + idList;
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新短信模板列表
                        SqliteRepetitiveSMSUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }
            return -2;
        }

        /// <summary>
        /// Loads every template, unpaged, in ascending Id order after the in-memory sort; an
        /// unusable connection gives an empty collection.
        /// </summary>
        public ObservableCollection<RepetitiveSMSModel> GetAllRepetitiveSMSInfo()
        {
            List<RepetitiveSMSModel> modelList = new List<RepetitiveSMSModel>();
            ObservableCollection<RepetitiveSMSModel> modelCollection = new ObservableCollection<RepetitiveSMSModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from RepetitiveSMS order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {


                        modelList.Add(new RepetitiveSMSModel
                        {
                            IsSelected = false,
                            ID = (int)dr["Id"],
                            Name = (string)dr["name"],
                            Content = (string)dr["content"],
                        });


                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.ID, c2.ID));
                    modelCollection = new ObservableCollection<RepetitiveSMSModel>(modelList);
                    return modelCollection;
                }

            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                this.Dispose();
            }

            return modelCollection;
        }

        /// <summary>
        /// Pages templates nine at a time in ascending Id order and reports total templates and
        /// pages through the out parameters, using the same arithmetic as the contact pages.
        /// </summary>
        public ObservableCollection<RepetitiveSMSModel> SyncRepetitiveSMSInfoToViewByPage(int pageNo, out int totalPage, out int totalNo)
        {
            totalPage = 0;
            totalNo = 0;

            List<RepetitiveSMSModel> modelList = new List<RepetitiveSMSModel>();
            ObservableCollection<RepetitiveSMSModel> modelCollection = new ObservableCollection<RepetitiveSMSModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from RepetitiveSMS order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {


                        modelList.Add(new RepetitiveSMSModel
                        {
                            IsSelected = false,
                            ID = (int)dr["Id"],
                            Name = (string)dr["name"],
                            Content = (string)dr["content"],
                        });


                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.ID, c2.ID));



                    totalNo = modelList.Count;
                    var pageSize = 9;
                    totalPage = 0;
                    if (totalNo % pageSize == 0)
                    {
                        totalPage = totalNo / pageSize;
                    }
                    else
                    {
                        totalPage = totalNo / pageSize + 1;
                    }

                    modelList = modelList.Take(pageSize * pageNo).Skip(pageSize * (pageNo - 1)).ToList();
                    modelCollection = new ObservableCollection<RepetitiveSMSModel>(modelList);
                    return modelCollection;
                }

            }
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                this.Dispose();
            }

            return modelCollection;
        }

        /// <summary>
        /// Returns the template with the given Id, a model with default fields when none matches,
        /// or null when the connection is unusable.
        /// </summary>
        public RepetitiveSMSModel GetRepetitiveSMSInfoById(int ID)
        {
            try
            {
                if (DBConnection())
                {
                    string str = "select * from RepetitiveSMS where Id=@ID";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    comm.Parameters.AddWithValue("ID", ID);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    RepetitiveSMSModel model = new RepetitiveSMSModel();
                    while (dr.Read())
                    {
                        // Each row read replaces the model, so the last row read for the Id is the
                        // one returned.
                        model = new RepetitiveSMSModel
                        {
                            ID = (int)dr["Id"],
                            Name = (string)dr["name"],
                            Content = (string)dr["content"],
                        };
                    }
                    return model;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Overwrites the name and text of one template; returns rows changed, or -1 on error or an
        /// unusable connection.
        /// </summary>
        public int UpdateRepetitiveSMSInfo(string name, string content, int Id)
        {
            try
            {
                if (DBConnection())
                {
                    string str = "update RepetitiveSMS set name = @name,content = @content where Id=@Id";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("name", name);
                        comm.Parameters.AddWithValue("content", content);
                        comm.Parameters.AddWithValue("Id", Id);
                    }
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新短信模板列表
                        SqliteRepetitiveSMSUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }


            return -1;
        }

        /// <summary>
        /// Stores a message to be sent later, with the device Id and send rate kept as text and
        /// sendtime as the caller's DateTime. Returns (rows inserted, new Id), or -1 paired with
        /// the current id on error or an unusable connection.
        /// </summary>
        public (int,int) SaveScheduledSMSInfo(string port, string receiver, string content,string deviceid, string sendrate, DateTime sendtime)
        {
            int id = 0;
            try
            {
                if (DBConnection())
                {
                    string str0 = "select Id from ScheduledSMS order by Id desc";
                    SQLiteCommand comm = new SQLiteCommand(str0, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    if (dr.Read())
                    {
                        id = (int)dr["Id"];
                    }
                    id++;

                    string str = "insert into ScheduledSMS(Id, port, receiver, content, deviceid, sendrate, sendtime) " +
                        "values(@id, @port, @receiver, @content, @deviceid, @sendrate, @sendtime)";
                    comm = new SQLiteCommand(str, conn);
                    {
                        comm.Parameters.AddWithValue("@id", id);
                        comm.Parameters.AddWithValue("@port", port);
                        comm.Parameters.AddWithValue("@receiver", receiver);
                        comm.Parameters.AddWithValue("@content", content);
                        comm.Parameters.AddWithValue("@deviceid", deviceid);
                        comm.Parameters.AddWithValue("@sendrate", sendrate);
                        comm.Parameters.AddWithValue("@sendtime", sendtime);
                    }
                    int result = comm.ExecuteNonQuery();


                    if (result >= 0)
                    {
                        //更新定时短信列表
                        SqliteScheduledSMSUpdateHandler?.Invoke();
                    }

                    return (result, id);
                }
            }
            catch (Exception)
            {
                return (-1, id);
            }
            finally
            {
                this.Dispose();
            }

            return (-1, id);
        }

        /// <summary>
        /// Pages scheduled messages nine at a time in ascending Id order, with totals through the
        /// out parameters; Sendtime becomes text in the current culture's format.
        /// </summary>
        public ObservableCollection<ScheduledSMSModel> SyncScheduledSMSToViewByPage(int pageNo, out int totalPage, out int totalNo)
        {
            totalPage = 0;
            totalNo = 0;

            List<ScheduledSMSModel> modelList = new List<ScheduledSMSModel>();
            ObservableCollection<ScheduledSMSModel> modelCollection = new ObservableCollection<ScheduledSMSModel>();
            try
            {
                if (DBConnection())
                {
                    string str = "select * from ScheduledSMS order by Id DESC";
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    SQLiteDataReader dr = comm.ExecuteReader();
                    while (dr.Read())
                    {
                        modelList.Add(new ScheduledSMSModel
                        {
                            IsSelected = false,
                            Id = (int)dr["Id"],
                            Port = (string)dr["port"],
                            Receiver = (string)dr["receiver"],
                            Content = (string)dr["content"],
                            DeviceId = (string)dr["deviceid"],
                            Sendrate = (string)dr["sendrate"],
                            Sendtime = ((DateTime)dr["sendtime"]).ToString(),
               
                        });
                    }
                    modelList.Sort((c1, c2) => Comparer<int>.Default.Compare(c1.Id, c2.Id));

                    totalNo = modelList.Count;
                    var pageSize = 9;
                    totalPage = 0;
                    if (totalNo % pageSize == 0)
                    {
                        totalPage = totalNo / pageSize;
                    }
                    else
                    {
                        totalPage = totalNo / pageSize + 1;
                    }

                    modelList = modelList.Take(pageSize * pageNo).Skip(pageSize * (pageNo - 1)).ToList();
                    modelCollection = new ObservableCollection<ScheduledSMSModel>(modelList);
                    return modelCollection;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.Dispose();
            }

            return modelCollection;

        }

        /// <summary>
        /// Deletes the scheduled messages listed in a parenthesised idList after the IsIdList check
        /// and raises the scheduled-message event; returns the count removed, or -1 for a rejected
        /// list or an error.
        /// </summary>
        public int DeleteSomeSelectedScheduledSMSInfo(string idList)
        {
            try
            {
                if (DBConnection())
                {
                    if (!IsIdList(idList))
                    {
                        return -1;
                    }
                    string str = "delete  from ScheduledSMS where Id in " + idList;
                    SQLiteCommand comm = new SQLiteCommand(str, conn);
                    int result = comm.ExecuteNonQuery();
                    if (result >= 0)
                    {
                        //更新定时短信列表
                        SqliteScheduledSMSUpdateHandler?.Invoke();
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                this.Dispose();
            }
            return -2;
        }
    }
}
