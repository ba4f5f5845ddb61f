/*
 * Reads and writes rows of the GpsRect table through one OleDb data-access object held per
 * instance, mapping each row to and from a GpsRect entity with a RectID, a description and two
 * points, LT and RB, each stored as latitude and longitude values plus integer companion columns.
 * Each data method builds its SQL with positional ? parameters, opens the data-access object, runs
 * one command (two for an insert), closes it and returns a plain result. Failures are not thrown
 * to callers: the exception message is shown in a message box and the method returns whatever it
 * had, so false or a partly filled collection.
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
    /// GpsRect business class
    /// </summary>
    public class GpsRectBusiness
    {
        /// <summary>
        /// Created once per instance and reused by each method, which opens it before its command
        /// and closes it after.
        /// </summary>
        private OleDbDataAccess _DbAccess;

        /// <summary>
        /// Constructor
        /// </summary>
        public GpsRectBusiness()
        {
            // The connection string is read from DatabaseConfig once, when the object is created.
            _DbAccess = new OleDbDataAccess(DatabaseConfig.GetConnectionString());
        }

        /// <summary>
        /// Query all GpsRect
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<GpsRect> QueryObjects()
        {
            // Created before the try so that an empty collection, not null, is returned when the
            // table has no rows or the query fails.
            ObservableCollection<GpsRect> result = new ObservableCollection<GpsRect>();

            string strSql = "SELECT * FROM GpsRect";
            try
            {
                _DbAccess.Open();
                IDataReader dr = _DbAccess.ExecuteReader(CommandType.Text, strSql, null);
                while (dr.Read())
                {
                    GpsRect obj = new GpsRect();
                    // Each column is checked for DBNull before conversion; a NULL column leaves
                    // the matching property at whatever value a new GpsRect has. Numbers pass
                    // through their string form before Convert parses them.
                    if (!(dr["RectID"] is DBNull))
                    {
                        obj.RectID = Convert.ToInt32(dr["RectID"].ToString());
                    }
                    if (!(dr["LT_Lat"] is DBNull))
                    {
                        obj.LT_Lat = Convert.ToDouble(dr["LT_Lat"].ToString());
                    }

                    if (!(dr["LT_Lat_SN"] is DBNull))
                    {
                        obj.LT_Lat_SN = Convert.ToInt32(dr["LT_Lat_SN"].ToString());
                    }

                    if (!(dr["LT_Lon"] is DBNull))
                    {
                        obj.LT_Lon = Convert.ToDouble(dr["LT_Lon"].ToString());
                    }

                    if (!(dr["LT_Lon_EW"] is DBNull))
                    {
                        obj.LT_Lon_EW = Convert.ToInt32(dr["LT_Lon_EW"].ToString());
                    }

                    if (!(dr["RB_Lat"] is DBNull))
                    {
                        obj.RB_Lat = Convert.ToDouble(dr["RB_Lat"].ToString());
                    }

                    if (!(dr["RB_Lat_SN"] is DBNull))
                    {
                        obj.RB_Lat_SN = Convert.ToInt32(dr["RB_Lat_SN"].ToString());
                    }

                    if (!(dr["RB_Lon"] is DBNull))
                    {
                        obj.RB_Lon = Convert.ToDouble(dr["RB_Lon"].ToString());
                    }

                    if (!(dr["RB_Lon_EW"] is DBNull))
                    {
                        obj.RB_Lon_EW = Convert.ToInt32(dr["RB_Lon_EW"].ToString());
                    }

                    if (!(dr["RectDescription"] is DBNull))
                    {
                        obj.RectDescription = dr["RectDescription"].ToString();
                    }

                    result.Add(obj);
                }
                dr.Close();
                _DbAccess.Close();
            }
            catch (Exception ex)
            {
                // Errors are reported to the user here rather than thrown, so a failed read looks
                // to the caller like a table with fewer rows or none.
                MessageBox.Show(ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Is Exist Description
        /// </summary>
        /// <param name="rectDescription"></param>
        /// <returns></returns>
        public bool IsExistDescription(string rectDescription)
        {
            bool result = false;

            // The match is exact on RectDescription and excludes no RectID, so checking the
            // description of a rectangle already stored finds that rectangle itself and returns
            // true.
            string strSql = "SELECT * FROM GpsRect WHERE [RectDescription]=?";
            List<OleDbParameter> list = new List<OleDbParameter>();
            OleDbParameter odp = new OleDbParameter("@RectDescription", OleDbType.VarChar);
            odp.Value = rectDescription;
            list.Add(odp);
           
            try
            {
                _DbAccess.Open();
                IDataReader dr = _DbAccess.ExecuteReader(CommandType.Text, strSql, list);
                // True as soon as one matching row exists; the remaining rows are not read.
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
        /// Insert New GpsRect Entity to table
        /// </summary>
        /// <param name="gpsRect"></param>
        /// <returns></returns>
        public bool PersistNew(GpsRect gpsRect)
        {
            bool result = false;

            // RectID is left out of the column list; the database assigns it and it is read back
            // after the insert.
            string strSql = "INSERT INTO GpsRect([RectDescription],[LT_Lat],[LT_Lat_SN],[LT_Lon],[LT_Lon_EW],[RB_Lat],[RB_Lat_SN],[RB_Lon],[RB_Lon_EW])"
                            + " VALUES(?,?,?,?,?,?,?,?,?)";

            // OleDb binds ? placeholders by position, not by parameter name, so the nine
            // parameters must be added in the same order as the columns in the INSERT list.
            List<OleDbParameter> list = new List<OleDbParameter>();
            OleDbParameter odp = new OleDbParameter("@RectDescription", OleDbType.VarChar);
            odp.Value = gpsRect.RectDescription;
            list.Add(odp);
            odp = new OleDbParameter("@LT_Lat", OleDbType.Double);
            odp.Value = gpsRect.LT_Lat;
            list.Add(odp);
            odp = new OleDbParameter("@LT_Lat_SN", OleDbType.Integer);
            odp.Value = gpsRect.LT_Lat_SN;
            list.Add(odp);
            odp = new OleDbParameter("@LT_Lon", OleDbType.Double);
            odp.Value = gpsRect.LT_Lon;
            list.Add(odp);
            odp = new OleDbParameter("@LT_Lon_EW", OleDbType.Integer);
            odp.Value = gpsRect.LT_Lon_EW;
            list.Add(odp);

            odp = new OleDbParameter("@RB_Lat", OleDbType.Double);
            odp.Value = gpsRect.RB_Lat;
            list.Add(odp);
            odp = new OleDbParameter("@RB_Lat_SN", OleDbType.Integer);
            odp.Value = gpsRect.RB_Lat_SN;
            list.Add(odp);
            odp = new OleDbParameter("@RB_Lon", OleDbType.Double);
            odp.Value = gpsRect.RB_Lon;
            list.Add(odp);
            odp = new OleDbParameter("@RB_Lon_EW", OleDbType.Integer);
            odp.Value = gpsRect.RB_Lon_EW;
            list.Add(odp);
            try
            {
                _DbAccess.Open();
                // Success means at least one row was inserted.
                result = _DbAccess.ExecuteNonQuery(CommandType.Text, strSql, list) > 0;
                if (result)
                {
                    // @@IDENTITY returns the last identity value generated on the open connection,
                    // so it is queried right after the insert and before Close. The new id is
                    // written back into the caller's gpsRect, so that same object can then be
                    // passed to Persist or Delete.
                    strSql = "SELECT @@IDENTITY";
                    object o = _DbAccess.ExecuteScalar(CommandType.Text, strSql, list);
                    gpsRect.RectID = Convert.ToInt32(o);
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
        /// update gpsrect entity
        /// </summary>
        /// <param name="gpsRect"></param>
        /// <returns></returns>
        public bool Persist(GpsRect gpsRect)
        {
            bool result = false;

            // The ten placeholders are filled in order: the nine data columns as in PersistNew,
            // then RectID for the WHERE clause, which must stay last in the parameter list.
            string strSql = " UPDATE GpsRect SET [RectDescription]=?,[LT_Lat]=?,[LT_Lat_SN]=?,[LT_Lon]=?,[LT_Lon_EW]=?,[RB_Lat]=?,[RB_Lat_SN]=?,[RB_Lon]=?,[RB_Lon_EW]=? WHERE [RectID]=? ";
            List<OleDbParameter> list = new List<OleDbParameter>();
            OleDbParameter odp = new OleDbParameter("@RectDescription", OleDbType.VarChar);
            odp.Value = gpsRect.RectDescription;
            list.Add(odp);
            odp = new OleDbParameter("@LT_Lat", OleDbType.Double);
            odp.Value = gpsRect.LT_Lat;
            list.Add(odp);
            odp = new OleDbParameter("@LT_Lat_SN", OleDbType.Integer);
            odp.Value = gpsRect.LT_Lat_SN;
            list.Add(odp);
            odp = new OleDbParameter("@LT_Lon", OleDbType.Double);
            odp.Value = gpsRect.LT_Lon;
            list.Add(odp);
            odp = new OleDbParameter("@LT_Lon_EW", OleDbType.Integer);
            odp.Value = gpsRect.LT_Lon_EW;
            list.Add(odp);

            odp = new OleDbParameter("@RB_Lat", OleDbType.Double);
            odp.Value = gpsRect.RB_Lat;
            list.Add(odp);
            odp = new OleDbParameter("@RB_Lat_SN", OleDbType.Integer);
            odp.Value = gpsRect.RB_Lat_SN;
            list.Add(odp);
            odp = new OleDbParameter("@RB_Lon", OleDbType.Double);
            odp.Value = gpsRect.RB_Lon;
            list.Add(odp);
            odp = new OleDbParameter("@RB_Lon_EW", OleDbType.Integer);
            odp.Value = gpsRect.RB_Lon_EW;
            list.Add(odp);

            odp = new OleDbParameter("@RectID", OleDbType.Integer);
            odp.Value = gpsRect.RectID;
            list.Add(odp);
            try
            {
                _DbAccess.Open();
                // Returns false when no row has this RectID, since nothing is updated.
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
        /// delete one gpsRect
        /// </summary>
        /// <param name="gpsRect"></param>
        /// <returns></returns>
        public bool Delete(GpsRect gpsRect)
        {
            bool result = false;
            // Only gpsRect.RectID is used; the other fields of the object are ignored, and a
            // RectID with no matching row makes the method return false.
            string strSql = " DELETE FROM GpsRect WHERE [RectID]=?";

            List<OleDbParameter> list = new List<OleDbParameter>();
            OleDbParameter odp = new OleDbParameter("@RectID", OleDbType.Integer);
            odp.Value = gpsRect.RectID;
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
    }
}
