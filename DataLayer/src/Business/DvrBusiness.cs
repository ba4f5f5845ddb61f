/*
 * Reads and writes rows of the Dvr table in an OLE DB database through one shared OleDbDataAccess
 * connection, turning each row into a Dvr object. Each public method builds SQL text with
 * positional ? placeholders and fills a parameter list in the same order as those placeholders. It
 * then opens the connection, runs the command and closes the connection again. Errors are not
 * passed to the caller: each method catches the exception, shows a message box with its own
 * numbered error code and returns its default result, which is a partly filled collection or
 * false. The connection string comes from DatabaseConfig, so its database path must be set before
 * an instance is created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using DataLayer;
using DataLayer.Data;
using DataLayer.Entities;

namespace DataLayer.Business
{
    public class DvrBusiness
    {
        #region Private Properties

        /// <summary>
        /// Single connection wrapper reused by every method; each method opens it before running
        /// its command and closes it afterwards.
        /// </summary>
        private OleDbDataAccess _DbAccess;
        #endregion

        #region Public Methods
        /// <summary>
        /// initiate database connection when application is executed
        /// </summary>
        public DvrBusiness()
        {
            // The connection string is read only once, here, so a database path set in
            // DatabaseConfig after construction does not reach this instance.
            _DbAccess = new OleDbDataAccess(DatabaseConfig.GetConnectionString());
        }

        /// <summary>
        /// Loads every Dvr row together with the name of its group. Because the query uses an INNER
        /// JOIN, a Dvr whose GroupID has no matching row in Group is left out of the result.
        /// </summary>
        public ObservableCollection<Dvr> QueryObjects()
        {
            ObservableCollection<Dvr> result = new ObservableCollection<Dvr>();
            string sql = "SELECT Dvr.*, [Group].[Name] AS GroupName FROM Dvr INNER JOIN [Group] ON Dvr.GroupID = [Group].GroupID";
            try
            {
                _DbAccess.Open();
                IDataReader dr = _DbAccess.ExecuteReader(CommandType.Text, sql, null);
                while (dr.Read())
                {
                    Dvr dvr = new Dvr();
                    // Each column is copied only when it is not DBNull, so a null column leaves
                    // that property at the value a new Dvr starts with.
                    if (dr["UniqueID"] is DBNull == false) dvr.UniqueID = Convert.ToString(dr["UniqueID"]);
                    if (dr["VehicleID"] is DBNull == false) dvr.VehicleID = Convert.ToString(dr["VehicleID"]);
                    if (dr["CompanyName"] is DBNull == false) dvr.CompanyName = Convert.ToString(dr["CompanyName"]);
                    if (dr["IP"] is DBNull == false) dvr.IP = Convert.ToString(dr["IP"]);
                    // Numeric columns are converted with ToString and then Convert.ToInt32, so a
                    // stored value that does not parse as a 32-bit integer throws and stops the
                    // loop at that row.
                    if (dr["Port"] is DBNull == false) dvr.Port = Convert.ToInt32(dr["Port"].ToString());
                    if (dr["Username"] is DBNull == false) dvr.Username = Convert.ToString(dr["Username"]);
                    if (dr["Password"] is DBNull == false) dvr.Password = Convert.ToString(dr["Password"]);
                    if (dr["ColorIndex"] is DBNull == false) dvr.ColorIndex = Convert.ToInt32(dr["ColorIndex"].ToString());
                    if (dr["GroupID"] is DBNull == false) dvr.GroupID = Convert.ToInt32(dr["GroupID"].ToString());
                    if (dr["GroupName"] is DBNull == false)dvr.GroupName = Convert.ToString(dr["GroupName"]);
                    if (dr["Template"] is DBNull == false) dvr.Template = Convert.ToInt32(dr["Template"].ToString());
                    if (dr["ChannelBandwidth"] is DBNull == false) dvr.ChannelBandwidth = Convert.ToInt32(dr["ChannelBandwidth"].ToString());
                    result.Add(dvr);
                }
                dr.Close();
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                // On any failure the rows read so far stay in result and are returned, and the
                // caller gets no sign of the error beyond the message box.
                MessageBox.Show("Error Code: 1 " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns true when at least one Dvr row has exactly this IP. Only the first row is read,
        /// so the number of matches makes no difference.
        /// </summary>
        public bool IsExistIp(string ip)
        {
            bool result = false;
            string sql = "SELECT * FROM Dvr WHERE [IP]=?";
            try
            {
                List<OleDbParameter> parameters = new List<OleDbParameter>();
                // OLE DB fills ? placeholders by position, not by name, so the parameter name here
                // is only a label.
                OleDbParameter oledbParam = new OleDbParameter("@IP", OleDbType.VarChar);
                oledbParam.Value = ip;
                parameters.Add(oledbParam);


                _DbAccess.Open();
                
                IDataReader dr = _DbAccess.ExecuteReader(CommandType.Text, sql, parameters);
                result = dr.Read();
                dr.Close();
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Code: 2 " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Inserts dvr as a new row and returns true when a row is affected. This method does not
        /// check for an existing IP or UniqueID itself; callers can use IsExistIp and
        /// IsExistUniqueID for that.
        /// </summary>
        public bool PersistNew(Dvr dvr)
        {
            bool result = false;
            // The eleven parameters below must be added in the same order as these columns,
            // because the ? placeholders are filled by position.
            string sql = @"INSERT INTO Dvr([UniqueID],[VehicleID],[CompanyName],[IP],[Port],[Username],[Password],[ColorIndex],[GroupID],[Template],[ChannelBandwidth]) VALUES(?,?,?,?,?,?,?,?,?,?,?)";
            try
            {                
                List<OleDbParameter> parameters = new List<OleDbParameter>();
                OleDbParameter oledbParam = new OleDbParameter("@UniqueID", OleDbType.VarChar);
                oledbParam.Value = dvr.UniqueID;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@VehicleID", OleDbType.VarChar);
                oledbParam.Value = dvr.VehicleID;
                parameters.Add(oledbParam);

                // A null CompanyName is replaced with an empty string, and that change is written
                // back onto the caller's dvr object. The other string fields get no such
                // replacement.
                if (dvr.CompanyName == null) dvr.CompanyName = string.Empty;
                oledbParam = new OleDbParameter("@CompanyName", OleDbType.VarChar);
                oledbParam.Value = dvr.CompanyName;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@IP", OleDbType.VarChar);
                oledbParam.Value = dvr.IP;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@Port", OleDbType.Integer);
                oledbParam.Value = dvr.Port;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@Username", OleDbType.VarChar);
                oledbParam.Value = dvr.Username;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@Password", OleDbType.VarChar);
                oledbParam.Value = dvr.Password;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@ColorIndex", OleDbType.Integer);
                oledbParam.Value = dvr.ColorIndex;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@GroupID", OleDbType.Integer);
                oledbParam.Value = dvr.GroupID;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@Template", OleDbType.Integer);
                oledbParam.Value = dvr.Template;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@ChannelBandwidth", OleDbType.Integer);
                oledbParam.Value = dvr.ChannelBandwidth;
                parameters.Add(oledbParam);

                _DbAccess.Open();
                // ExecuteNonQuery returns the number of affected rows, so true means the insert
                // stored a row.
                result = _DbAccess.ExecuteNonQuery(CommandType.Text, sql, parameters) > 0;
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Code: 3 " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Counts the rows that share the UniqueID of dvr. Convert.ToInt32 turns the COUNT result
        /// into an int, and any count above zero means the ID is already in use.
        /// </summary>
        public bool IsExistUniqueID(Dvr dvr)
        {
            bool result = false;
            string sql = "SELECT COUNT(*) FROM [Dvr] WHERE [UniqueID] = ?";
            try
            {
                List<OleDbParameter> parameters = new List<OleDbParameter>();

                OleDbParameter oledbParam = new OleDbParameter("@UniqueID", OleDbType.VarChar);
                oledbParam.Value = dvr.UniqueID;
                parameters.Add(oledbParam);

                _DbAccess.Open();
                result = Convert.ToInt32(_DbAccess.ExecuteScalar(CommandType.Text, sql, parameters)) > 0;
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Code: 4 " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Rewrites every column of the rows whose IP equals previousIp. The new IP goes into SET
        /// and the old one into WHERE, which lets the IP itself change. If several rows share
        /// previousIp, all of them get the same values; false means no row matched.
        /// </summary>
        public bool PersistByPreviousIp(Dvr dvr, string previousIp)
        {
            bool result = false;
            string sql = @" UPDATE Dvr SET [UniqueID]=?, [VehicleID]=?,[CompanyName]=?,[IP]=?,[Port]=?,[Username]=?,[Password]=?,[ColorIndex]=?,[GroupID]=?,[Template]=?,[ChannelBandwidth]=? WHERE [IP]=? ";
            try
            {
                List<OleDbParameter> parameters = new List<OleDbParameter>();

                OleDbParameter oledbParam = new OleDbParameter("@UniqueID", OleDbType.VarChar);
                oledbParam.Value = dvr.UniqueID;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@VehicleID", OleDbType.VarChar);
                oledbParam.Value = dvr.VehicleID;
                parameters.Add(oledbParam);

                // This is the same null-to-empty replacement as in PersistNew, and it also changes
                // the caller's object.
                if (dvr.CompanyName == null) dvr.CompanyName = string.Empty;
                oledbParam = new OleDbParameter("@CompanyName", OleDbType.VarChar);
                oledbParam.Value = dvr.CompanyName;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@IP", OleDbType.VarChar);
                oledbParam.Value = dvr.IP;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@Port", OleDbType.Integer);
                oledbParam.Value = dvr.Port;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@Username", OleDbType.VarChar);
                oledbParam.Value = dvr.Username;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@Password", OleDbType.VarChar);
                oledbParam.Value = dvr.Password;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@ColorIndex", OleDbType.Integer);
                oledbParam.Value = dvr.ColorIndex;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@GroupID", OleDbType.Integer);
                oledbParam.Value = dvr.GroupID;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@Template", OleDbType.VarChar);
                oledbParam.Value = dvr.Template;
                parameters.Add(oledbParam);

                oledbParam = new OleDbParameter("@ChannelBandwidth", OleDbType.VarChar);
                oledbParam.Value = dvr.ChannelBandwidth;
                parameters.Add(oledbParam);

                // The twelfth parameter fills the WHERE placeholder, so it has to stay last in the
                // list.
                oledbParam = new OleDbParameter("@IP", OleDbType.VarChar);
                oledbParam.Value = previousIp;
                parameters.Add(oledbParam);

                _DbAccess.Open();
                result = _DbAccess.ExecuteNonQuery(CommandType.Text, sql, parameters) > 0;
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Code: 5 " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Deletes by UniqueID, unlike PersistByPreviousIp, which finds its row by IP. Returns true
        /// when at least one row was removed.
        /// </summary>
        public bool Delete(Dvr dvr)
        {
            bool result = false;
            string sql = " DELETE FROM Dvr WHERE [UniqueID]=?";
            try
            {
                List<OleDbParameter> parameters = new List<OleDbParameter>();
                OleDbParameter oledbParam = new OleDbParameter("@UniqueID", OleDbType.VarChar);
                oledbParam.Value = dvr.UniqueID;
                parameters.Add(oledbParam);

                _DbAccess.Open();
                result = _DbAccess.ExecuteNonQuery(CommandType.Text, sql, parameters) > 0;
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Code: 6 " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Returns true when any Dvr row refers to this group's GroupID. Only the first matching
        /// row is read.
        /// </summary>
        internal bool IsGroupContainsDvr(Group group)
        {
            
            bool result = false;
            string sql = "SELECT * FROM Dvr WHERE [GroupID]=?";
            try
            {
                List<OleDbParameter> parameters = new List<OleDbParameter>();
                OleDbParameter oledbParam = new OleDbParameter("@GroupID", OleDbType.Integer);
                oledbParam.Value = group.GroupID;
                parameters.Add(oledbParam);


                _DbAccess.Open();

                IDataReader dr = _DbAccess.ExecuteReader(CommandType.Text, sql, parameters);
                result = dr.Read();
                dr.Close();
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Code: 7 " + ex.Message);
            }
            return result;
            
        }
        #endregion
    }
}
