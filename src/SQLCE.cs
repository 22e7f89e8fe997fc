/*
 * Wraps one SQL Server Compact connection used to change the schema of a local database file. The
 * static CreateDatabase makes the file and needs no connection. Every other method runs on the
 * connection that OpenConnection creates, so OpenConnection must come first and CloseConnection
 * last. Each method builds its SQL text by formatting the given names straight in and catches any
 * exception. On failure it returns false and, unless Quiet is set, shows the error in a warning
 * box.
 */
using System;
using System.Windows.Forms;

using System.Data.SqlServerCe;


namespace AllaVo
{
	public class SQLCE
	{
		/// <summary>
		/// Set only by OpenConnection and null until then, so any command method called earlier
		/// fails inside its try and returns false.
		/// </summary>
		private SqlCeConnection  connSQLCE;
	
		/// <summary>
		/// Lets callers run their own SqlCeCommand objects on the same connection; null before
		/// OpenConnection.
		/// </summary>
		public SqlCeConnection connection
		{
			get {return connSQLCE;}
		}

		public static bool CreateDatabase( string DatabaseFileName, bool Quiet )
		{
			try
			{
				// The file name is quoted, so \My Documents\app.sdf becomes Data Source='\My
				// Documents\app.sdf';. The engine throws if the file already exists, and the
				// method then returns false.
				string ConnectionString = string.Format("Data Source='{0}';", DatabaseFileName);
				using (SqlCeEngine engine = new SqlCeEngine(ConnectionString))
					engine.CreateDatabase();
				return true;
			}
			catch(Exception E)
			{
				if(!Quiet)
				{
					System.Windows.Forms.MessageBox.Show(E.Message,"Create Database SQLCE",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
				return false;
			}
		}

		public bool CreateTable( string TableName , bool Quiet)
		{
			try
			{
				// Every table starts with NumRegisto, numbered 1, 2, 3 and so on, and a DataSys
				// column that defaults to the insert time. Callers add their own columns later
				// with AddField.
				SqlCeCommand cmd = new SqlCeCommand(string.Format(" create table {0} ( NumRegisto bigint identity (1,1) not null,DataSys datetime default(getdate()) )",TableName), connSQLCE);
				cmd.ExecuteNonQuery();
				// The key is added as a second statement on the same command, named PK_ plus the
				// table name, so table Clientes gets PK_Clientes.
				cmd.CommandText = string.Format("ALTER TABLE [{0}]  ADD  CONSTRAINT [PK_{0}] PRIMARY KEY  ( [NumRegisto] )  ",TableName);
				cmd.ExecuteNonQuery();
				// DataSys already stands from the create statement, so this call fails: it runs
				// quietly and its result is not checked.
				AddField(TableName,"DataSys","DateTime null",true);
				return true;
			}
			catch(Exception E)
			{
				if(!Quiet)
				{
					System.Windows.Forms.MessageBox.Show(E.Message,"Create Table SQLCE",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
				return false;
			}

		}

		public bool DropTable( string TableName , bool Quiet)
		{
			try
			{
				SqlCeCommand cmd = new SqlCeCommand(string.Format(" DROP TABLE {0}",TableName), connSQLCE);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch(Exception E)
			{
				if(!Quiet)
				{
					System.Windows.Forms.MessageBox.Show(E.Message,"DROP Table SQLCE",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
				return false;
			}

		}
		

		public bool CreateIndex(string IndexName , string TableName , string Fields, bool Unique, bool Quiet)
		{
			try
			{
				string Comando;
				// Fields goes in verbatim between the parentheses, so a composite index is passed
				// as "Codigo, Data".
				if(Unique == true)
				{
					Comando = string.Format("CREATE UNIQUE INDEX {0} on {1} ({2})",IndexName, TableName, Fields);
				}
				else
				{
					Comando = string.Format("CREATE INDEX {0} on {1} ({2})",IndexName, TableName, Fields);
				}
				SqlCeCommand cmd = new SqlCeCommand(Comando, connSQLCE);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch(Exception E)
			{
				if(!Quiet)
				{
					System.Windows.Forms.MessageBox.Show(E.Message,"Create Index SQLCE",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
				return false;
			}
		}

		public bool DropIndex(string IndexName, string TableName, bool Quiet)
		{
			try
			{
				string Comando;

				// The index is named through its table: table Clientes and index IX_Nome give DROP
				// INDEX Clientes.IX_Nome.
				Comando = string.Format("DROP INDEX {0}.{1}",TableName,IndexName);
		
				SqlCeCommand cmd = new SqlCeCommand(Comando, connSQLCE);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch(Exception E)
			{
				if(!Quiet)
				{
					System.Windows.Forms.MessageBox.Show(E.Message,"Drop Index SQLCE",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
				return false;
			}
		}


		public bool AddField(string TableName , string Field, string Types, bool Quiet)
		{
			try
			{
				SqlCeCommand cmd = new SqlCeCommand();

				// An empty Types falls back to nchar(10). A null Types throws here inside the try,
				// and the method returns false.
				if(Types.Length ==0) {Types =" nchar(10) ";}
				cmd.Connection = connSQLCE;
				cmd.CommandText = " ALTER TABLE " + TableName +" ADD " + Field + " " + Types;
				cmd.ExecuteNonQuery();
				return true;
			}
			catch(Exception E)
			{
				if(!Quiet)
				{
					System.Windows.Forms.MessageBox.Show(E.Message ,"Add Field SQLCE",MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				}
				return false;
			}
		}

		public bool ChangeField(string TableName , string Field, string Types, bool Quiet)
		{
				try
				{
					SqlCeCommand cmd = new SqlCeCommand();

					if(Types.Length ==0) {Types =" nchar(10) ";}
					cmd.Connection = connSQLCE;
					// ALTER COLUMN replaces the column's type with Types, using the same nchar(10)
					// default as AddField.
					cmd.CommandText = " ALTER TABLE " + TableName +" ALTER COLUMN " + Field + " " + Types;
					cmd.ExecuteNonQuery();
					return true;
				}
				catch(Exception E)
				{
					if(!Quiet)
					{
						System.Windows.Forms.MessageBox.Show(E.Message ,"Change Field SQLCE",MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
					}
					return false;
				}
		}

		public bool OpenConnection( string ConnectionStringSQLCE )
		{
			// The field is replaced before opening, so it holds the new, unopened connection even
			// when Open fails. Errors here are always shown because there is no Quiet option.
			connSQLCE = new SqlCeConnection(ConnectionStringSQLCE);

			try
			{
				connSQLCE.Open();
				return true;
			}
			catch(Exception E)
			{
				System.Windows.Forms.MessageBox.Show(E.Message,"OpenConnectionSQLCE",MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				return false;
			}
		}


		public bool CloseConnection () 
		{
			try
			{
				// If this runs before OpenConnection, the null field throws; the exception is
				// caught, shown, and the method returns false.
				connSQLCE.Close ();
				connSQLCE.Dispose();
				return true;
			}
			catch(Exception E)
			{
				System.Windows.Forms.MessageBox.Show(E.Message,"Create Table SQLCE",MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				return false;
			}
		}
	}
}
