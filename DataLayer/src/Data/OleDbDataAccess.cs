using System;
using System.IO;
using System.Data; 
using System.Data.OleDb;
using System.Collections.Generic;
using System.Xml;

namespace DataLayer.Data
{ 
    public class OleDbDataAccess
    {
        #region Private Properties
        //Database connection
        private OleDbConnection m_DbConnection = null;

        #endregion

        #region Public Methods
        /// <summary>
        /// The passed connection is shared, not copied; Open and Close act on the caller's object.
        /// </summary>
        public OleDbDataAccess(OleDbConnection conn)
        {
            m_DbConnection = conn;
            
        }
        public OleDbDataAccess(String connectionString)
        {
            m_DbConnection = new OleDbConnection(connectionString);
        }
        
        /// <summary>
        /// 3 major methods to support input parameters in SQL
        /// 1. prepareCommand
        /// 2. executeNonQuery (for insert and delete action)
        /// 3. executeDataset (for select action)
        /// </summary>
        public void Open()
        {
            // Open only from Closed, so calling Open twice in a row does not throw on an already
            // open connection.
            if (m_DbConnection.State.Equals(ConnectionState.Closed))
                m_DbConnection.Open();
                
        }

        public void Close()
        {
            m_DbConnection.Close();
        }

        /// <summary>
        /// proper method to prepare SQL query
        /// implement standard steps for query preparation to avoid 
        /// redundant code
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="commandType">Command type</param>
        /// <param name="commandText">Command text</param>
        /// <param name="commandParameters">Command parameters</param>
        private void PrepareCommand(OleDbCommand cmd, CommandType commandType, string commandText, List<OleDbParameter> commandParameters)
        {

            cmd.CommandType = commandType;
            cmd.CommandText = commandText;
            cmd.Connection = m_DbConnection;
            
            // A null list means the statement takes no parameters; the command is still fully set
            // up.
            if (commandParameters == null)
                return;
            
            // OLE DB binds parameters by position, not by name, so the list order must match the
            // order of the ? markers in the SQL.
            foreach (OleDbParameter p in commandParameters)
                cmd.Parameters.Add(p);
            return;
        }

        /// <summary>
        /// execute the query without result set returned
        /// </summary>
        public int ExecuteNonQuery(CommandType commandType, string commandText, List<OleDbParameter> commandParameters)
        {
            int result;
            OleDbCommand cmd = new OleDbCommand();
            this.PrepareCommand(cmd, commandType, commandText, commandParameters);
            result = cmd.ExecuteNonQuery();
            // Clearing detaches the parameter objects from this command, so the same
            // OleDbParameter instances can be added to another command later.
            cmd.Parameters.Clear();
            return result;
        }

        /// <summary>
        /// build the dataset that contains required resultsets
        /// </summary>
        public DataSet ExecuteDataset(CommandType commandType, string commandText, List<OleDbParameter> commandParameters, DataSet ds, string tableName)
        {
            OleDbCommand cmd = new OleDbCommand();
            this.PrepareCommand(cmd, commandType, commandText, commandParameters);
            OleDbDataAdapter da = new OleDbDataAdapter(cmd);
            // A null or empty table name lets Fill choose the default table name; any other name
            // fills or adds that table in the caller's dataset.
            if (tableName == null || tableName.Length < 1)
            {
                da.Fill(ds);
            }
            else
            {
                da.Fill(ds, tableName);
            }
            cmd.Parameters.Clear();
            return ds;
        }

        /// <summary>
        /// create a reader for execution
        /// </summary>
        public IDataReader ExecuteReader(CommandType commandType, string commandText, List<OleDbParameter> commandParameters)
        {
            OleDbCommand cmd = new OleDbCommand();
            this.PrepareCommand(cmd, commandType, commandText, commandParameters);
            OleDbDataReader dr = cmd.ExecuteReader();
            // The reader is returned open and needs the connection to stay open; the caller must
            // close the reader before closing this object.
            cmd.Parameters.Clear();
            return dr;
        }

        /// <summary>
        /// create a XmlReader for query execution
        /// </summary>
        public XmlReader ExecuteXmlReader(CommandType commandType, string commandText, List<OleDbParameter> commandParameters)
        {
            // The whole result is buffered in a DataSet first, so the returned XmlReader does not
            // hold the connection open.
            DataSet ds = this.ExecuteDataset(commandType, commandText, commandParameters, new DataSet(), null);
            StringReader txtR = new StringReader(ds.GetXml());

            try
            {
                return new XmlTextReader(txtR);
            }
            catch (Exception ex)
            {
                txtR.Close();
                throw ex;
            }
        }

        /// <summary>
        /// generate a scalar value
        /// </summary>
        public Object ExecuteScalar(CommandType commandType, string commandText, List<OleDbParameter> commandParameters)
        {
            OleDbCommand cmd = new OleDbCommand();
            this.PrepareCommand(cmd, commandType, commandText, commandParameters);
            Object obj = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return obj;
        }
        #endregion
    }
}
