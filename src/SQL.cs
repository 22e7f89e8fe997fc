/*
 * Wraps one SqlClient connection to the central server for schema changes and queries. The static
 * CreateDatabase opens its own connection from the given master connection string and closes it on
 * success. All instance methods share the connection that OpenConnection creates, so
 * OpenConnection must run first and CloseConnection last. Schema methods return false on failure
 * and show the error unless Quiet is set. Query returns the first result table and ExecuteScalar a
 * single value; both return null after showing any error. Default column types here are varchar
 * rather than the nchar used on the device.
 */
using System;

using System.Data.SqlClient;

namespace AllaVo
{
	public class SQL
	{
		/// <summary>
		/// Created by OpenConnection and shared by every instance method; null until then.
		/// </summary>
		private SqlConnection conn ;

		public SQL()
		{}

		public static bool CreateDatabase( string DatabaseName , string MasterConnectionString, bool Quiet)
		{
			SqlConnection cnx = new SqlConnection();
			
			try
			{
				cnx.ConnectionString = MasterConnectionString;

				string Comando;
				// The connection string must reach a database where CREATE DATABASE is allowed.
				// The name is inserted as is, so "Vendas" gives Create Database Vendas.
				Comando = string.Format("Create Database {0}",DatabaseName);
				
				SqlCommand cmd = new SqlCommand(Comando,cnx);
				cnx .Open();
				cmd.ExecuteNonQuery();
				cnx.Close();
				cnx.Dispose();
				return true;
			}
			catch(Exception E)
			{
				cnx.Dispose();
				if(!Quiet)
				{
					System.Windows.Forms.MessageBox.Show(E.Message ,"Create Database SQL",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
				return false;
			}

		}
		

		public bool CreateTable( string TableName , bool Quiet)
		{
			try
			{
				// Same layout as the device-side CreateTable: NumRegisto is a bigint identity
				// starting at 1 with step 1, and DataSys defaults to getdate().
				SqlCommand cmd = new SqlCommand(string.Format(" create table {0} ( NumRegisto bigint identity (1,1) not null ,DataSys datetime default(getdate()))",TableName), conn);
				cmd.ExecuteNonQuery();
				// CommandText is swapped on the same command to add the key PK_<table> on
				// NumRegisto, so table Clientes gets PK_Clientes.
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
					System.Windows.Forms.MessageBox.Show(E.Message ,"Create Table SQL",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
				return false;
			}

		}
		public bool DropTable( string TableName , bool Quiet)
		{
			try
			{
				// Dropping a table also removes its indexes and data. A missing table throws, and
				// the method returns false.
				SqlCommand cmd = new SqlCommand(string.Format(" drop table {0}",TableName), conn);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch(Exception E)
			{
				if(!Quiet)
				{
					System.Windows.Forms.MessageBox.Show(E.Message ,"Drop Table SQL",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
				return false;
			}

		}

		public bool AddField(string TableName , string Field, string Types, bool Quiet)
		{
			try
			{
				// An empty Types falls back to varchar(10); the device side uses nchar(10). A null
				// Types throws inside the try and gives false.
				if(Types.Length ==0) {Types =" varchar(10) ";}
				SqlCommand cmd = new SqlCommand(string.Format(" Alter Table {0} ADD {1} {2}",TableName, Field, Types), conn);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch(Exception E)
			{
				if(!Quiet)
				{
					System.Windows.Forms.MessageBox.Show(E.Message ,"Add Field SQL",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
				return false;
			}
		}

		public bool ChangeField(string TableName , string Field, string Types, bool Quiet)
		{
			try
			{
				if(Types.Length ==0) {Types =" varchar(10) ";}
				// ALTER COLUMN changes the column to Types, using the same varchar(10) default as
				// AddField.
				SqlCommand cmd = new SqlCommand(string.Format(" Alter Table {0} ALTER COLUMN {1} {2}",TableName, Field, Types), conn);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch(Exception E)
			{
				if(!Quiet)
				{
					System.Windows.Forms.MessageBox.Show(E.Message ,"Change Field SQL",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
				return false;
			}
		}

		public bool CreateIndex(string IndexName , string TableName , string Fields, bool Unique, bool Quiet)
		{
			try
			{
				string Comando;
				if(Unique == true)
				{
					// Index and table names are bracketed, and the index goes on dbo in the
					// PRIMARY filegroup. Fields stays raw, so it is passed as "[Codigo] ASC,
					// [Data]".
					Comando = string.Format("CREATE UNIQUE INDEX [{0}] on [dbo].[{1}] ( {2} ) ON [PRIMARY]",IndexName, TableName, Fields);
				}
				else
				{
					Comando = string.Format("CREATE INDEX [{0}] on [dbo].[{1}] ( {2} ) ON [PRIMARY]",IndexName, TableName, Fields);
				}
				SqlCommand cmd = new SqlCommand(Comando, conn);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch(Exception E)
			{
				if(!Quiet)
				{
					System.Windows.Forms.MessageBox.Show(E.Message ,"Create Index SQL",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
				return false;
			}
		}

		public bool DropIndex(string IndexName, string TableName, bool Quiet)
		{
			try
			{
				string Comando;

				// Uses the two-part table.index form, so table Clientes and index IX_Nome give
				// DROP INDEX [Clientes].[IX_Nome].
				Comando = string.Format("DROP INDEX [{0}].[{1}]",TableName,IndexName);
		
				SqlCommand cmd = new SqlCommand(Comando, conn);
				cmd.ExecuteNonQuery();
				return true;
			}
			catch(Exception E)
			{
				if(!Quiet)
				{
					System.Windows.Forms.MessageBox.Show(E.Message ,"Drop Index SQL",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				}
				return false;
			}
		}

		public bool OpenConnection( string ConnectionString )
		{
			// The field is replaced before opening, so it holds the new, unopened connection even
			// when Open fails. There is no Quiet option, so errors are always shown.
			conn = new SqlConnection (ConnectionString); 
			try
			{
				conn.Open(); 
				return true;
			}
			catch(Exception E)
			{
				System.Windows.Forms.MessageBox.Show(E.Message,"OpenConnection",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				return false;
			}
		}

		public bool CloseConnection ()
		{
			try
			{
				// If this runs before OpenConnection, the null field throws; the exception is
				// caught, shown, and the method returns false.
				conn.Close ();
				conn.Dispose();
				return true;
			}
			catch(Exception E)
			{
				System.Windows.Forms.MessageBox.Show(E.Message ,"Close Connection",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				return false;
			}
		}

		public System.Data.DataTable Query( string SQLStatement )
		{
			/* this is a generic function that allows strings (SQL Statement) to be sent and returns the first result table*/
			try
			{
				System.Data.DataSet ds = new System.Data.DataSet ();
				System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter (SQLStatement, conn);							
				// Fill opens conn itself if it is closed and puts each result set in its own
				// table. Only the first table is returned. A statement with no result set, such as
				// an UPDATE, leaves the DataSet empty, so Tables[0] throws and null is returned
				// after the error box.
				da.Fill (ds);
				return ds.Tables [0]; 
			}
			catch(Exception E)
			{
				System.Windows.Forms.MessageBox.Show(E.Message ,"Query",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				return null;
			}
		}

		public System.Data.DataTable Query( SqlCommand cmd )
		{
			/* this is a generic function that allows commands to be sent and returns the first result table*/
			try
			{
				// The caller's command is bound to this object's connection, replacing any
				// connection it carried; its parameters are sent unchanged.
				cmd.Connection=conn;
				System.Data.DataSet ds = new System.Data.DataSet ();
				System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter (cmd);							
				da.Fill (ds);
				return ds.Tables [0]; 
			}
			catch(Exception E)
			{
				System.Windows.Forms.MessageBox.Show(E.Message ,"Query",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				return null;
			}
		}

		public object ExecuteScalar( SqlCommand cmd )
		{
			try
			{
				cmd.Connection=conn;
				// Returns the first column of the first row and needs conn already open. Both an
				// error and a query with no rows give null, so callers cannot tell them apart by
				// the result.
				return cmd.ExecuteScalar();
			}
			catch(Exception E)
			{
				System.Windows.Forms.MessageBox.Show(E.Message ,"Query",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				return null;
			}
		}


	}
}
