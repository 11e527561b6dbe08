/*
 * Wraps one SQLite connection to data\word.sdb under the application's startup folder and runs
 * parameterised SQL text on it. Each call opens the instance's single connection. The scalar and
 * non-query overloads close it again, while the reader overload leaves it open until the reader or
 * CloseConnection closes it. Query failures are returned as a message string, empty on success,
 * rather than thrown.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;

namespace GalviTia.Data {
    public class Database {
        private string _connectionString = string.Empty;
        private SQLiteConnection _connection = new SQLiteConnection();
        private SQLiteCommand _command = new SQLiteCommand();
        private SQLiteDataReader _reader;

        public Database() {
            string dp = Path.Combine("data", "word.sdb");

            _connectionString = "Data Source={0};Version=3;New=False;Compress=True;";

            string prefixPath = Application.StartupPath;
            string dbPath = Path.Combine(prefixPath, dp);
            // The file must already exist beside the executable, otherwise construction throws.
            if(!File.Exists(dbPath)) {
                throw new IOException("IO Error");
            }
            _connectionString = string.Format(_connectionString, dbPath);
            _connection.ConnectionString = _connectionString;
        }

        public string ExecuteQuery(string sql_query, SQLiteParameter[] parameters, out SQLiteDataReader reader) {
            string errorMsg = string.Empty;
            reader = null;
            // Opening happens outside the try, so a failure here throws instead of being returned
            // as a message.
            _connection.Open();
            _command = _connection.CreateCommand();
            _command.CommandText = sql_query;
            if(parameters != null) {
                _command.Parameters.Clear();
                _command.Parameters.AddRange(parameters);
            }
            try {
                // With CloseConnection behaviour, closing the reader also closes the connection.
                // On failure the reader stays null.
                reader = _command.ExecuteReader(CommandBehavior.CloseConnection);
                // Remembered so that CloseConnection can close it later.
                _reader = reader;
            } catch(Exception e) {
                errorMsg = CreateExceptionMessage(e);
            }
            return errorMsg;
        }

        public string ExecuteQuery(string sql_query, SQLiteParameter[] parameters, out object o) {
            string errorMsg = string.Empty;
            o = null;
            _connection.Open();
            _command = _connection.CreateCommand();
            _command.CommandText = sql_query;
            if(parameters != null) {
                _command.Parameters.AddRange(parameters);
            }
            try {
                // Returns the first column of the first row, or null when there is no row.
                o = _command.ExecuteScalar();
            } catch(Exception e) {
                errorMsg = CreateExceptionMessage(e);
            }
            _connection.Close();
            return errorMsg;
        }

        public string ExecuteNonQuery(string sql_query, SQLiteParameter[] parameters) {
            string errorMsg = string.Empty;
            _connection.Open();
            _command = _connection.CreateCommand();
            _command.CommandText = sql_query;
            if(parameters != null) {
                _command.Parameters.AddRange(parameters);
            }
            try {
                _command.ExecuteNonQuery();
            } catch(Exception e) {
                errorMsg = CreateExceptionMessage(e);
            }
            _connection.Close();
            return errorMsg;
        }

        public void CloseConnection() {
            //未读完的 reader 会一直锁住数据库
            if(_reader != null) {
                _reader.Close();
            }
            _connection.Close();
        }

        /// <summary>
        /// The message holds the exception text and its stack trace on separate CRLF lines.
        /// </summary>
        private string CreateExceptionMessage(Exception ex) {
            string strMessage = string.Empty;
            strMessage = "An error occured while executing a query.\r\nException Message: {0}\r\nStack Trace:\r\n{1}";
            strMessage = String.Format(strMessage, ex.Message, ex.StackTrace);
            return strMessage;
        }
    }
}
