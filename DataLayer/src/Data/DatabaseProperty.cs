/*
 * Holds the settings of one database connection, either a complete connection string or the parts
 * it is built from: server, database name, user id and password. As a struct it is copied on
 * assignment, so changing a property on a copy does not change the original, and a default
 * instance has every field null.
 */
using System;

namespace DataLayer.Data
{
    /// <summary>
    /// database connection property
    /// </summary>
    public struct DatabaseProperty
    {
        #region private member

        /// <summary>
        /// Each property reads and writes its own field with no checks, so null or empty values
        /// pass through unchanged.
        /// </summary>
        private string m_ConnectionString;
        private string m_Server;
        private string m_DatabaseName;
        private string m_UserID;
        private string m_Password;

        #endregion private member

        #region  public property

        /// <summary>
        /// ConnectionString of Database
        /// </summary>
        public String ConnectionString
        {
            get { return m_ConnectionString; }
            set { m_ConnectionString = value; }
        }

        /// <summary>
        /// server name
        /// </summary>
        public String Server
        {
            get { return m_Server; }
            set { m_Server = value; }
        }

        /// <summary>
        /// database name
        /// </summary>
        public String DatabaseName
        {
            get { return m_DatabaseName; }
            set { m_DatabaseName = value; }
        }

        /// <summary>
        /// User ID
        /// </summary>
        public String UserID
        {
            get { return m_UserID; }
            set { m_UserID = value; }
        }

        /// <summary>
        /// password
        /// </summary>
        public String Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }
        #endregion  public property
    }
}
