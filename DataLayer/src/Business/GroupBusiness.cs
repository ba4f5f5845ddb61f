/*
 * Reads and writes rows of the Group table through one OleDb data-access object held per instance,
 * mapping each row to a Group entity with an id, a name and a description. Besides query, insert,
 * update and delete methods that follow the same open, run, close pattern, it offers existence
 * checks: a duplicate-name test that skips the group's own row, a test for any group at all, and
 * two tests for devices in a group, one counting Dvr rows directly and one handing off to
 * DvrBusiness. Exceptions are shown in a message box instead of thrown, and the method then
 * returns false or the rows read so far.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using DataLayer.Data;
using DataLayer.Entities;

namespace DataLayer.Business
{
    /// <summary>
    /// Group Business Class
    /// </summary>
    public class GroupBusiness
    {
        /// <summary>
        /// Created once per instance and reused by each method, which opens it before its command
        /// and closes it after.
        /// </summary>
        private OleDbDataAccess _DbAccess;

        /// <summary>
        /// constructor
        /// </summary>
        public GroupBusiness()
        {
            _DbAccess = new OleDbDataAccess(DatabaseConfig.GetConnectionString());
        }

        /// <summary>
        /// Query all Group
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<Group> QueryObjects()
        {
            ObservableCollection<Group> result = new ObservableCollection<Group>();

            // Group is a reserved word in SQL (as in GROUP BY), so the table name is bracketed in
            // every statement here.
            string strSql = "SELECT * FROM [Group]";
            try
            {
                _DbAccess.Open();
                IDataReader dr = _DbAccess.ExecuteReader(CommandType.Text, strSql, null);
                while (dr.Read())
                {
                    Group obj = new Group();
                    // A NULL column leaves the matching property at the value a new Group has;
                    // non-null values go through their string form.
                    if (!(dr["GroupID"] is DBNull))
                    {
                        obj.GroupID = Convert.ToInt32(dr["GroupID"].ToString());
                    }
                    if (!(dr["Name"] is DBNull))
                    {
                        obj.Name = dr["Name"].ToString();
                    }

                    if (!(dr["Description"] is DBNull))
                    {
                        obj.Description = dr["Description"].ToString();
                    }

                    result.Add(obj);
                }
                dr.Close();
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Is Exist Group
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public bool IsExist(Group group)
        {
            bool result = false;

            // Looks for another row with the same Name: the GroupID <> ? condition excludes the
            // group's own row, so if group 5 is named "A", checking group 5 with Name "A" gives
            // false, while checking group 7 with Name "A" gives true. A group not yet stored,
            // whose id matches no row, is compared against every row.
            string strSql = "SELECT * FROM [Group] WHERE [Name]=? AND [GroupID] <>?";
            List<OleDbParameter> list = new List<OleDbParameter>();
            OleDbParameter odp = new OleDbParameter("@Name", OleDbType.VarChar);
            odp.Value = group.Name;
            list.Add(odp);
            odp = new OleDbParameter("@GroupID", OleDbType.Integer);
            odp.Value = group.GroupID;
            list.Add(odp);
            try
            {
                _DbAccess.Open();
                IDataReader dr = _DbAccess.ExecuteReader(CommandType.Text, strSql, list);
                result = dr.Read();
                dr.Close();
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Is Use Group
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public bool IsUsed(Group group)
        {
            // A new DvrBusiness is created on each call, and the answer comes entirely from its
            // IsGroupContainsDvr.
            DvrBusiness bo = new DvrBusiness();
            return bo.IsGroupContainsDvr(group);
        }

        /// <summary>
        /// insert new Group Entity to table
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public bool PersistNew(Group group)
        {
            bool result = false;

            // GroupID is not in the column list; the database assigns it and it is read back with
            // @@IDENTITY.
            string strSql = "INSERT INTO [Group]([Name],[Description]) VALUES(?,?)";

            List<OleDbParameter> list = new List<OleDbParameter>();
            // Positional OleDb parameters: Name first, then Description, matching the column
            // order.
            OleDbParameter odp = new OleDbParameter("@Name", OleDbType.VarChar);
            odp.Value = group.Name;
            list.Add(odp);
            odp = new OleDbParameter("@Description", OleDbType.VarChar);
            odp.Value = group.Description;
            list.Add(odp);
            try
            {
                _DbAccess.Open();
                result = _DbAccess.ExecuteNonQuery(CommandType.Text, strSql, list) > 0;
                if (result)
                {
                    // Queried before Close because @@IDENTITY reports the last identity generated
                    // on the open connection; the id is then stored in the caller's group object.
                    strSql = "SELECT @@IDENTITY";
                    object o = _DbAccess.ExecuteScalar(CommandType.Text, strSql, list);
                    group.GroupID = Convert.ToInt32(o);
                }
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// update Group entity
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public bool Persist(Group group)
        {
            bool result = false;

            // Parameters are bound in the order Name, Description, GroupID; a GroupID with no row
            // gives false.
            string strSql = " UPDATE [Group] SET [Name]=?, [Description]=? WHERE [GroupID]=? ";
            List<OleDbParameter> list = new List<OleDbParameter>();
            OleDbParameter odp = new OleDbParameter("@Name", OleDbType.VarChar);
            odp.Value = group.Name;
            list.Add(odp);
            odp = new OleDbParameter("@Description", OleDbType.VarChar);
            odp.Value = group.Description;
            list.Add(odp);
            odp = new OleDbParameter("@GroupID", OleDbType.Integer);
            odp.Value = group.GroupID;
            list.Add(odp);
            try
            {
                _DbAccess.Open();
                result = _DbAccess.ExecuteNonQuery(CommandType.Text, strSql, list) > 0;
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// delete one Group
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public bool Delete(Group group)
        {
            bool result = false;
            // Only group.GroupID is used. The statement itself does not check for Dvr rows in the
            // group; IsUsed or IsGroupHaveDevice can be called first for that.
            string strSql = " DELETE FROM [Group] WHERE [GroupID]=?";

            List<OleDbParameter> list = new List<OleDbParameter>();
            OleDbParameter odp = new OleDbParameter("@GroupID", OleDbType.Integer);
            odp.Value = group.GroupID;
            list.Add(odp);

            try
            {
                _DbAccess.Open();
                result = _DbAccess.ExecuteNonQuery(CommandType.Text, strSql, list) > 0;
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// IsAnyGroup
        /// </summary>
        /// <returns></returns>
        public bool IsAnyGroup()
        {
            bool result = false;

            string strSql = " SELECT COUNT(*) FROM [Group]";

            int count = 0;

            try
            {
                _DbAccess.Open();
                // COUNT(*) comes back as a single scalar that is cast to int; result is set only
                // after the count is read, so it stays false on failure.
                count = (int)_DbAccess.ExecuteScalar(CommandType.Text, strSql, null);
                _DbAccess.Close();
                result = count > 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// IsGroupHaveDevice
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public bool IsGroupHaveDevice(Group group)
        {
            bool result = false;
            // Counts Dvr rows with this group's id directly, rather than through DvrBusiness as
            // IsUsed does; a count of 0 gives false.
            string strSql = " SELECT COUNT(*) FROM Dvr WHERE [GroupID]=?";
            int count = 0;
            List<OleDbParameter> list = new List<OleDbParameter>();
            OleDbParameter odp = new OleDbParameter("@GroupID", OleDbType.Integer);
            odp.Value = group.GroupID;
            list.Add(odp);

            try
            {
                _DbAccess.Open();
                count = (int)_DbAccess.ExecuteScalar(CommandType.Text, strSql, list);
                _DbAccess.Close();
                result = count > 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return result;
        }
    }
}
