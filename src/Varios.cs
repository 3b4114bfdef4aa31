/*
 * Copies reference data from a SQL Server database into a local SQLite file, and sends locally
 * stored sales rows back to the server. Both stores are reached from static methods. The server
 * connection string and the SQLite path are both rebuilt from Android string resources on every
 * call. The three Get_View_AND_* loaders empty and refill one local table each, decrementing
 * numTablas on success and setting errorLoadData on failure, and the Lista* methods then read
 * those tables back as typed lists. enviarVentasPendientes pushes each TblVentas row through a
 * stored procedure and deletes it locally once the server answers. Configuration values live in
 * the local TblConfiguracion table, and every logged error is appended to a text file in the same
 * folder as the database.
 */
using System;
using System.Linq;

using System.Net;
using System.Net.NetworkInformation;
using System.Data;
using System.IO;
using Android.Content;
using Android.Net;
using System.Data.SqlClient;
using Mono.Data.Sqlite;
using System.Collections.Generic;
using Android.App;
using System.Text;

namespace LorlaLio
{
    public class Varios
    {
        
        /// <summary>
        /// Set only by the Context constructor; none of the static methods read this field or
        /// conMgr.
        /// </summary>
        private Context context;
        private ConnectivityManager conMgr;
        /// <summary>
        /// Progress counter shared by the three loaders. Each loader subtracts one only after it
        /// has copied all of its rows, so a failed loader leaves the count where it was.
        /// </summary>
        public static volatile int numTablas = 0;
        /// <summary>
        /// Set to true by any loader whose catch block runs, and never reset here, so it stays true
        /// for the rest of the process once any load has failed.
        /// </summary>
        public static volatile bool errorLoadData = false;
        /// <summary>
        /// File name, not a full path, of the log that WriteLog appends to. WriteLog fills it with
        /// a default when it is still null.
        /// </summary>
        static public string LogActual;

        /// <summary>
        /// logIn fills IDUsuario, NomApe, FechaServer and IDPuesto from the server. ListaUsuarios
        /// fills IDUsuario, NomApe and IDPuesto from the local table.
        /// </summary>
        public class View_AND_Usuarios
        {
            public int IDUsuario { get; set; }
            public string Usuario { get; set; }
            public string Password { get; set; }
            public int IDPuesto { get; set; }
            public string NomApe { get; set; }
            public DateTime FechaServer { get; set; }
        }

        public class View_Configuraciones
        {
            public string CLAVE { get; set; }
            public string VALOR { get; set; }
        }

        public class View_AND_PVs
        {
            public int IDPV { get; set; }
            public string PV { get; set; }
            public int IDSuperior { get; set; }
        }

        public class View_AND_Ciclos
        {
            public int IDCiclo { get; set; }
            public string Ciclo { get; set; }
        }

        /// <summary>
        /// The two promo fields are stored locally as whatever value the server returned. When
        /// reading them back, ListaProductos turns a NULL into an empty string.
        /// </summary>
        public class View_AND_Productos
        {
            public int IDProducto { get; set; }
            public string Producto { get; set; }
            public string RequeridosPromo { get; set; }
            public string OpcionalesPromo { get; set; }
            
        }

        public Varios()
        {
        }

        /// <summary>
        /// Looks up the connectivity service by its string name and casts it. GetConnection uses
        /// Context.ConnectivityService instead.
        /// </summary>
        public Varios(Context c)
            {
                context = c;
                conMgr = (ConnectivityManager)context.GetSystemService("connectivity");
            }

        /// <summary>
        /// Binds one named parameter through the provider-neutral IDbCommand interface, so the same
        /// helper serves both SqlCommand and SqliteCommand. A null value is sent as DBNull, which
        /// the database stores as NULL.
        /// </summary>
        private static void AgregarParametro(IDbCommand cmd, string nombre, object valor)
        {
            IDbDataParameter param = cmd.CreateParameter();
            param.ParameterName = nombre;
            param.Value = valor ?? DBNull.Value;
            cmd.Parameters.Add(param);
        }

        /// <summary>
        /// Concatenates four string resources into a SQL Server connection string each time it is
        /// called. Every method that talks to the server opens a fresh connection with this string.
        /// </summary>
        public static string GetConnectionString()
        {
            Context c = Android.App.Application.Context;
           	string cs =  "Server=" + c.Resources.GetString(Resource.String.server) +
						";Database=" + c.Resources.GetString(Resource.String.database) +
						";User ID=" + c.Resources.GetString(Resource.String.user_code) +
						";Password=" + c.Resources.GetString(Resource.String.password) + ";";
        	return cs;
        }

        /// <summary>
        /// Joins the db resource name onto the MyDocuments folder. WriteLog writes into the same
        /// folder, and SendLog uploads files from it.
        /// </summary>
        public static String DatabaseFilePath
        {
            get
            {
                Context c = Android.App.Application.Context;
                var dbFile = c.Resources.GetString (Resource.String.db);
                var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                var dbPath = System.IO.Path.Combine (path, dbFile);
                return dbPath;
            }
        }

        /// <summary>
        /// Returns a user object whose IDUsuario tells the outcome. The ID of the first matching
        /// row means a match, 0 means no row matched the credentials, and -1 means an exception was
        /// raised and logged. A null argument throws inside the try, so it yields -1.
        /// </summary>
        static public View_AND_Usuarios logIn(string usuario, string pass)
        {

            View_AND_Usuarios Usuario = new View_AND_Usuarios();
            Usuario.IDUsuario = 0;

            try
            {
                using (IDbConnection dbcon = new SqlConnection(GetConnectionString()))
                {
                    dbcon.Open();

                    using (IDbCommand dbcmd = dbcon.CreateCommand())
                    {
                        string sql = "SELECT IDUsuario, NomApe, FechaServer, IDPuesto FROM View_AND_Usuarios Where Usuario = @Usuario AND Password = @Password";
                        dbcmd.CommandText = sql;
                        // Single quotes are removed before binding, so the values compared are the
                        // stripped inputs: "ab'c" is matched as "abc".
                        AgregarParametro(dbcmd, "@Usuario", usuario.ToString().Replace("'", ""));
                        AgregarParametro(dbcmd, "@Password", pass.ToString().Replace("'", ""));

                        using (IDataReader reader = dbcmd.ExecuteReader())
                        {
                            // Only the first row is used; the method returns on it even if more
                            // rows match.
                            while (reader.Read())
                            {
                                Usuario.IDUsuario = (int)reader["IDUsuario"];
                                Usuario.NomApe = (string)reader["NomApe"];
                                Usuario.FechaServer = (DateTime)reader["FechaServer"];
                                Usuario.IDPuesto = (int)reader["IDPuesto"];
                                return Usuario;
                            }
                        }
                    }
                }
                // Reached only when the reader had no rows, so IDUsuario is still 0.
                return Usuario;
            }
            catch (Exception ex)
            {
                WriteLog("Error - Log - " + ex.Message.ToString());
                // -1 keeps a connection or query failure distinct from a plain wrong password (0).
                Usuario.IDUsuario = -1;
                return Usuario;
            }
        }

        /// <summary>
        /// Asks the server's dbo.GetConfig function for one key. Errors are not thrown: the
        /// returned string then starts with "ERROR - GetConfigServer - ", so callers must check for
        /// that prefix to tell an error from a real value.
        /// </summary>
        static public String GetConfigServer(String Clave)
        {
            String DatosConfig = "";

            try
            {
                using (IDbConnection dbcon = new SqlConnection(GetConnectionString()))
                {
                    dbcon.Open();

                    using (IDbCommand dbcmd = dbcon.CreateCommand())
                    {
                        string sql = "SELECT dbo.GetConfig(@Clave) ";
                        dbcmd.CommandText = sql;
                        AgregarParametro(dbcmd, "@Clave", Clave ?? "");
                        // A SELECT of a scalar function always yields one row. A NULL result comes
                        // back as DBNull, whose ToString() is an empty string.
                        DatosConfig = dbcmd.ExecuteScalar().ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                DatosConfig = "ERROR - GetConfigServer - " + ex.Message.ToString();
                WriteLog(DatosConfig);
                
            }
            return DatosConfig;
        }

        /// <summary>
        /// Replaces the local View_AND_PVs table with the server rows for the user ID stored in the
        /// local configuration. Once the local DELETE has run, any exception leaves the table empty
        /// or partly filled. errorLoadData is then the only sign of this, because numTablas is not
        /// decremented on that path.
        /// </summary>
        static public void Get_View_AND_PVs()
        {
            try
            {
                using (IDbConnection dbcon = new SqlConnection(GetConnectionString()))
                {
                    dbcon.Open();

                    using (IDbCommand dbcmd = dbcon.CreateCommand())
                    {
                        string sql = "SELECT IDPV, PV, IDSuperior FROM View_AND_PVs WHERE IDUsuario = @IDUsuario";
                        dbcmd.CommandText = sql;
                        // Reads the user ID from local TblConfiguracion, so SetConfig("IDUsuario",
                        // ...) must have run first. Otherwise GetConfig returns an empty string
                        // and no rows are likely to match.
                        AgregarParametro(dbcmd, "@IDUsuario", Varios.GetConfig("IDUsuario"));

                        using (IDataReader reader = dbcmd.ExecuteReader())
                        {
                            // The server reader stays open while the SQLite connection is opened
                            // and written to, so rows are copied as they stream in rather than
                            // buffered in memory.
                            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Varios.DatabaseFilePath))
                            {

                                conn.Open();
                                using (var cmd4 = conn.CreateCommand())
                                {
                                    // The whole table is emptied first so the local copy holds
                                    // exactly what this read returns, with no leftovers from a
                                    // previous user or load.
                                    cmd4.CommandText = "DELETE FROM View_AND_PVs";
                                    cmd4.ExecuteNonQuery();
                                }
                                
                                while (reader.Read())
                                {
                                    var idPV = (int)reader["IDPV"];
                                    var pv = (string)reader["PV"];
                                    var idSuperior = (int)reader["IDSuperior"];

                                    using (var cmd2 = conn.CreateCommand())
                                    {
                                        cmd2.CommandText = "INSERT INTO [View_AND_PVs] ([IDPV],[PV],[IDSuperior]) VALUES (? ,?, ?)";
                                        // Positional ? placeholders are filled in the order the
                                        // parameters are added, which must match the column list
                                        // above.
                                        cmd2.Parameters.Add(new SqliteParameter(DbType.Int32) { Value = idPV });
                                        cmd2.Parameters.Add(new SqliteParameter(DbType.String) { Value = pv });
                                        cmd2.Parameters.Add(new SqliteParameter(DbType.Int32) { Value = idSuperior });
                                        cmd2.ExecuteNonQuery();
                                    }
                                }

                                // This counter is only decreased after a full copy, so callers can
                                // wait for it to reach zero. Being volatile makes it visible across
                                // threads, but the decrement itself is not atomic.
                                Varios.numTablas = Varios.numTablas - 1;
                                conn.Close();
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, on the server read or the local write, ends up here and is logged,
                // not rethrown.
                Varios.WriteLog("Error -  Get_View_AND_PVs - " + ex.Message.ToString());
                Varios.errorLoadData = true;
            }
        }

        /// <summary>
        /// Same empty-and-refill pattern as Get_View_AND_PVs, but it copies all server rows because
        /// the query has no filter.
        /// </summary>
        static public void Get_View_AND_Ciclos()
        {
            try
            {
                using (IDbConnection dbcon = new SqlConnection(GetConnectionString()))
                {
                    dbcon.Open();

                    using (IDbCommand dbcmd = dbcon.CreateCommand())
                    {
                        string sql = "SELECT IDCiclo, Ciclo FROM View_AND_Ciclos";
                        dbcmd.CommandText = sql;

                        using (IDataReader reader = dbcmd.ExecuteReader())
                        {
                            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Varios.DatabaseFilePath))
                            {

                                conn.Open();
                                using (var cmd4 = conn.CreateCommand())
                                {
                                    cmd4.CommandText = "DELETE FROM View_AND_Ciclos";
                                    cmd4.ExecuteNonQuery();
                                }
                                
                                while (reader.Read())
                                {
                                    var idCiclo = (int)reader["IDCiclo"];
                                    var ciclo = (string)reader["Ciclo"];


                                    using (var cmd2 = conn.CreateCommand())
                                    {
                                        cmd2.CommandText = "INSERT INTO [View_AND_Ciclos] ([IDCiclo],[Ciclo]) VALUES (? ,?)";
                                        cmd2.Parameters.Add(new SqliteParameter(DbType.Int32) { Value = idCiclo });
                                        cmd2.Parameters.Add(new SqliteParameter(DbType.String) { Value = ciclo });
                                        cmd2.ExecuteNonQuery();
                                    }
                                }

                                Varios.numTablas = Varios.numTablas - 1;
                                conn.Close();
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Varios.WriteLog("Error -  Get_View_AND_Ciclos - " + ex.Message.ToString());
                Varios.errorLoadData = true;
            }
        }

        /// <summary>
        /// Same empty-and-refill pattern, copying all products. IDProducto and Producto are cast
        /// strictly, so a NULL in either one throws and marks the load as failed.
        /// </summary>
        static public void Get_View_AND_Productos()
        {
            try
            {
                using (IDbConnection dbcon = new SqlConnection(GetConnectionString()))
                {
                    dbcon.Open();

                    using (IDbCommand dbcmd = dbcon.CreateCommand())
                    {
                        string sql = "SELECT IDProducto, Producto, RequeridosPromo, OpcionalesPromo  FROM View_AND_Productos";
                        dbcmd.CommandText = sql;

                        using (IDataReader reader = dbcmd.ExecuteReader())
                        {
                            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Varios.DatabaseFilePath))
                            {

                                conn.Open();
                                using (var cmd4 = conn.CreateCommand())
                                {
                                    cmd4.CommandText = "DELETE FROM View_AND_Productos";
                                    cmd4.ExecuteNonQuery();
                                }


                                while (reader.Read())
                                {
                                    var idProducto = (int)reader["IDProducto"];
                                    var producto = (string)reader["Producto"];
                                    

                                    using (var cmd2 = conn.CreateCommand())
                                    {
                                        cmd2.CommandText = "INSERT INTO [View_AND_Productos] ([IDProducto],[Producto], [RequeridosPromo],[OpcionalesPromo]) VALUES (?,?,?,?)";
                                        cmd2.Parameters.Add(new SqliteParameter(DbType.Int32) { Value = idProducto });
                                        cmd2.Parameters.Add(new SqliteParameter(DbType.String) { Value = producto });
                                        // The promo columns are passed on untyped, so a server
                                        // NULL arrives as DBNull and is stored as NULL.
                                        cmd2.Parameters.Add(new SqliteParameter(DbType.Object) { Value = reader["RequeridosPromo"] ?? DBNull.Value });
                                        cmd2.Parameters.Add(new SqliteParameter(DbType.Object) { Value = reader["OpcionalesPromo"] ?? DBNull.Value});
												     
                                        cmd2.ExecuteNonQuery();
                                    }
                                }

                                Varios.numTablas = Varios.numTablas - 1;
                                conn.Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Varios.WriteLog("Error -  Get_View_AND_Productos - " + ex.Message.ToString());
                Varios.errorLoadData = true;
            }
        }

        /// <summary>
        /// Reads the local copy made by Get_View_AND_Ciclos. Nothing is caught here, so a missing
        /// table or a bad value throws to the caller.
        /// </summary>
        public static List<View_AND_Ciclos> ListaCiclos()
        {
            List<View_AND_Ciclos> InfoMain = new List<View_AND_Ciclos>();
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Varios.DatabaseFilePath))
            {

                conn.Open();
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT IDCiclo, Ciclo FROM [View_AND_Ciclos]";
                    SqliteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        View_AND_Ciclos ciclo = new View_AND_Ciclos();

                        // The value goes through ToString() before Convert, so a NULL (empty
                        // string) throws FormatException instead of becoming 0.
                        ciclo.IDCiclo = Convert.ToInt32(reader["IDCiclo"].ToString());
                        ciclo.Ciclo = reader["Ciclo"].ToString();

                        InfoMain.Add(ciclo);
                    }
                    reader.Close();
                }
                conn.Close();
            }
            return InfoMain;  
        }

        /// <summary>
        /// Reads the local copy made by Get_View_AND_PVs. As in ListaCiclos, a NULL in either
        /// integer column throws.
        /// </summary>
        public static List<View_AND_PVs> ListaPVs()
        {
            List<View_AND_PVs> InfoMain = new List<View_AND_PVs>();
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Varios.DatabaseFilePath))
            {

                conn.Open();
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT IDPV, PV, IDSuperior FROM [View_AND_PVs]";
                    SqliteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        View_AND_PVs pv = new View_AND_PVs();

                        pv.IDPV = Convert.ToInt32(reader["IDPV"].ToString());
                        pv.PV = reader["PV"].ToString();
                        pv.IDSuperior = Convert.ToInt32(reader["IDSuperior"].ToString());

                        InfoMain.Add(pv);
                    }
                    reader.Close();
                }
                conn.Close();
            }
            return InfoMain;  
        }

        /// <summary>
        /// Reads the local copy made by Get_View_AND_Productos. Exceptions are not caught here.
        /// </summary>
        public static List<View_AND_Productos> ListaProductos()
        {
            List<View_AND_Productos> InfoMain = new List<View_AND_Productos>();
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Varios.DatabaseFilePath))
            {

                conn.Open();
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT IDProducto, Producto, RequeridosPromo, OpcionalesPromo FROM View_AND_Productos";
                    SqliteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        View_AND_Productos producto = new View_AND_Productos();


                        producto.IDProducto = Convert.ToInt32(reader["IDProducto"].ToString());
                        producto.Producto = reader["Producto"].ToString();
                        // A NULL promo value becomes "" here, because DBNull.ToString() returns an
                        // empty string.
                        producto.RequeridosPromo = reader["RequeridosPromo"].ToString();
                        producto.OpcionalesPromo = reader["OpcionalesPromo"].ToString();
                        
                        InfoMain.Add(producto);
                    }
                    reader.Close();
                }
                conn.Close();
            }
            return InfoMain;
        }

        /// <summary>
        /// Reads the local View_AND_Usuarios table. FechaServer is not selected, so it keeps its
        /// default value.
        /// </summary>
        public static List<View_AND_Usuarios> ListaUsuarios()
        {
            List<View_AND_Usuarios> InfoMain = new List<View_AND_Usuarios>();
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Varios.DatabaseFilePath))
            {

                conn.Open();
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT     IDUsuario, NomApe, IDPuesto FROM         View_AND_Usuarios";
                    SqliteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        View_AND_Usuarios usuario = new View_AND_Usuarios();

                        usuario.IDUsuario = Convert.ToInt32(reader["IDUsuario"].ToString());
                        usuario.NomApe = reader["NomApe"].ToString();
                        usuario.IDPuesto = Convert.ToInt32(reader["IDPuesto"].ToString());
                        InfoMain.Add(usuario);
                    }
                    reader.Close();
                }
                conn.Close();
            }
            return InfoMain;
        }
            
    	/// <summary>
    	/// Counts every row in TblVentas, which acts as the queue of sales not yet sent to the
    	/// server.
    	/// </summary>
    	public static Int32 NumVentasPendientes()
		{
        int numData = 0;
		
			using(SqliteConnection conn = new SqliteConnection("Data Source="+ Varios.DatabaseFilePath))
		    		{
		      		conn.Open();
		    		using (SqliteCommand cmd = conn.CreateCommand())
			    		{
				  			cmd.CommandText = "SELECT count(*) as Cuantos from TblVentas";
				  			numData = Convert.ToInt32(cmd.ExecuteScalar());
			    		}
					conn.Close();
		    		}
	  		return numData;
		}
         /// <summary>
         /// Sends each local sale through dbo.InsertarVenta and deletes it locally once the server
         /// returns a non-null scalar. A failure on one row is logged and the loop moves to the
         /// next row. The result is "OK" only if every row succeeded; otherwise it is the message
         /// of the last failure. Errors that happen outside the per-row try, such as opening
         /// SQLite, are not caught.
         /// </summary>
         public static String enviarVentasPendientes() 
		{
	    string sRes = "OK";
		
			using(SqliteConnection conn = new SqliteConnection("Data Source="+ Varios.DatabaseFilePath))
		    {
		      conn.Open();
		    		using (SqliteCommand cmd = conn.CreateCommand())
			    	{
		  			cmd.CommandText = "SELECT * FROM TblVentas";
 
		  			SqliteDataReader reader = cmd.ExecuteReader();
						while (reader.Read())
						{

							List<object> valores = new List<object>();
							// The application version is always @p0, so the field parameters are
							// numbered from @p1.
							valores.Add(reader["AppVersion"].ToString());
							string auxCabecera = "EXEC [dbo].[InsertarVenta] @VersionApp = @p0, ";
							string separador = "";
							// campos sets both the order of the named arguments and the TblVentas
							// column each one is read from.
							for(int i=0; i < Varios.campos.Length; i++)
								{
								// Brackets are stripped so "[Plan]" becomes the parameter @Plan
								// and the reader column Plan. The separator is empty on the first
								// pass because the header text already ends with a comma.
								auxCabecera = auxCabecera + separador + "@" + Varios.campos[i].Replace("[","").Replace("]","") + " = ";
								// Empty strings and NULLs (DBNull.ToString() is "") are both
								// written into the SQL as a literal NULL, with no parameter. This
								// keeps the @p numbering in step with the valores list.
								if (reader[Varios.campos[i].Replace("[","").Replace("]","")].ToString().Length == 0)
									auxCabecera = auxCabecera + " NULL";
								else
									{
									valores.Add(reader[Varios.campos[i].Replace("[","").Replace("]","")].ToString());
									// The index is the position just added. For example, with
									// AppVersion in slot 0, an IDPV of "5" becomes @p1. If
									// IDUsuario is then empty, it becomes NULL and the next
									// non-empty field takes @p2.
									auxCabecera = auxCabecera + " @p" + (valores.Count - 1);
									}

								separador = ",";
								} 

							try 
							{
								// A new server connection is opened for every row, and each row's
								// exceptions are caught inside the loop. A single failed sale
								// therefore does not stop the others.
								using(IDbConnection dbcon = new SqlConnection(Varios.GetConnectionString()))
								    {
								    dbcon.Open();
								    using (IDbCommand dbcmd = dbcon.CreateCommand())
								    {
								      	dbcmd.CommandText = auxCabecera;
										// Every value is bound as a string, so the stored
										// procedure is left to convert the numbers and dates.
										for (int k = 0; k < valores.Count; k++)
											AgregarParametro(dbcmd, "@p" + k, valores[k]);
										object numdata = dbcmd.ExecuteScalar();
								     	// A null scalar means the procedure returned no row. The
								     	// local row is then kept so a later call can send it
								     	// again.
								     	if  (numdata != null)
								     	{
		              						// inserto correcto, eliminar local
		              						using (SqliteCommand delcmd = conn.CreateCommand())
								    		{
					  							// The delete runs on the same SQLite connection
					  							// while the reader over TblVentas is still open.
					  							delcmd.CommandText = "DELETE FROM TblVentas WHERE IDVentas = @IDVentas";
					  							AgregarParametro(delcmd, "@IDVentas", reader["IDVentas"]);

					  							int dels = delcmd.ExecuteNonQuery();
					  							// Exactly one row should match the sale's ID. Any
					  							// other count is reported, but the loop continues.
					  							if(dels!=1)
					  								sRes = "Error - BORRANDO EN BASE DE DATOS LOCAL.";
					  						}
										}
										else
											sRes = "Error - INSERTANDO EN BASE DE DATOS LOCAL.";
									}
							    	}
							} 
							catch (System.Exception ex)
								{
								// Any exception for this row leaves it in TblVentas and marks the
								// overall result as failed.
								WriteLog("Error -  INSERT SQLSERVER Venta - " + ex.Message.ToString());
								sRes = "Error - ENVIANDO VENTA AL SERVIDOR.";
								}
						}
						reader.Close();
						reader.Dispose();
				    	}
					conn.Close();
					conn.Dispose();
		    }
			
			// Only the last error message is logged here, since earlier ones were overwritten in
			// sRes.
			if (sRes !="OK")
				WriteLog(sRes);
			
	  		return sRes;
		}

		/// <summary>
		/// Uploads every file in the MyDocuments folder whose name contains ".txt" or ".db3" to the
		/// URL in the URLNOTIFIC resource, using an HTTP POST per file. The match is on a
		/// substring, not the extension. One try wraps the whole loop, so the first failed upload
		/// skips the rest and the method returns "Error - Enviando Log".
		/// </summary>
		public static String SendLog() 
		{
	    string sRes = "OK";
		
		try 
    		{

    		Context c = Android.App.Application.Context;
           	string url = c.Resources.GetString(Resource.String.URLNOTIFIC);
		    var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			DirectoryInfo d = new DirectoryInfo(path);
		    foreach (var file in d.GetFiles()) 
		    {
			// The single | evaluates both Contains calls. Since neither has side effects, the
			// result is the same as with ||.
			if(file.Name.Contains(".txt")| file.Name.Contains(".db3"))
					{
			        //Create a new WebClient instance.
			        using (WebClient myWebClient = new WebClient())
			        {
					// This can include the local database file, if the db resource name contains
					// ".db3".
					string localFile = Path.Combine(path, file.Name.ToString());
			        //Upload the file to the URI.
			        //The 'UploadFile(uriString,fileName)' method implicitly uses HTTP POST method.
			        byte[] myResponseBuffer = myWebClient.UploadFile(url, localFile);
			        //Decode and display the response.
			        System.Console.WriteLine("\nResponse Received.The contents of the file uploaded are:\n{0}", System.Text.Encoding.ASCII.GetString(myResponseBuffer));
			        }
					}
		    } 
        
        	} 
		catch (System.Exception ex) 
			    {
			      	WriteLog("Error -  Enviando Log - " + ex.Message.ToString());
				  	sRes = "Error - Enviando Log";
			    }
		
  		return sRes;
		}
    
    	/// <summary>
    	/// Appends one entry to the current log file, opening and closing it on every call. There
    	/// is no try/catch here, so an I/O failure propagates even out of the catch blocks that
    	/// call this method.
    	/// </summary>
    	public static void WriteLog(string Texto)
	  	{
		  
		  	Context c = Android.App.Application.Context;
 			var sCarpetaLogs = c.Resources.GetString(Resource.String.CARPETA);


			var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			// When no log file has been chosen, the name becomes the CARPETA resource followed by
			// "-SinLog", and it is kept for later calls.
			if (Varios.LogActual == null) 
			    {
			    Varios.LogActual = sCarpetaLogs + "-SinLog";
			    }
			var localFile = Path.Combine(path, Varios.LogActual);
			using (StreamWriter writer = new StreamWriter(localFile, true))
				{
				// WriteLine already adds a line ending, so the extra "\r\n" leaves a blank line
				// after each entry.
				writer.WriteLine(Texto + "\r\n");
				} 
	  	}

    	/// <summary>
    	/// A title and description pair filled by VerTramitadas from the first two columns of each
    	/// result row.
    	/// </summary>
    	public class Notificaciones
		{
		    public Notificaciones(string _titulo, string _desc)
		    {
		        Titulo = _titulo;
		        Descripcion = _desc;
		    }
		    public string Titulo { get; set; }
		    public string Descripcion { get; set; }
		}

		/// <summary>
		/// Runs dbo.VerTramitados for a user and date, both passed as strings, with null sent as
		/// "". On an exception the error is logged and the rows read so far are returned, so an
		/// empty list can mean either no results or a failure.
		/// </summary>
		public static List<Notificaciones> VerTramitadas(string idUsuario, string Fecha)
		{
		    List<Notificaciones> rA = new List<Notificaciones>();

			try 
			{
          	using(IDbConnection dbcon = new SqlConnection(Varios.GetConnectionString()))
                {
                    
                dbcon.Open();
				
				using (IDbCommand dbcmd = dbcon.CreateCommand())
				{
				    dbcmd.CommandText = "EXEC [dbo].[VerTramitados] @IDUsuario = @IDUsuario, @Fecha = @Fecha";
				    AgregarParametro(dbcmd, "@IDUsuario", idUsuario ?? "");
				    AgregarParametro(dbcmd, "@Fecha", Fecha ?? "");
					using (IDataReader reader = dbcmd.ExecuteReader())
					    {
					    while (reader.Read())
					    {
                            // Columns are read by position, not by name, so this depends on the
                            // column order the procedure returns.
                            rA.Add(new Notificaciones(reader[0].ToString(), reader[1].ToString()));
					    }
					    }
				}
                }
				} 
			catch (System.Exception ex) 
				{
			    // Errors are logged and not rethrown, matching the other server calls.
			    Varios.WriteLog("Error -  Ver Tramitados - " + ex.Message.ToString());
				}
  		return rA;
		}
    
	    /// <summary>
	    /// Stores a key/value pair by deleting any existing row for the key and then inserting the
	    /// new one, which keeps at most one row per key. Errors are only logged, so the caller
	    /// cannot tell whether the value was saved.
	    /// </summary>
	    public static void SetConfig(String Clave, String Value)
	  	{
			try
    			{
				using(SqliteConnection conn = new SqliteConnection("Data Source="+ Varios.DatabaseFilePath))
    				{
    				conn.Open();
    				using (SqliteCommand cmd2 = conn.CreateCommand())
    				{
  					// Without this delete, a repeated key would gain a second row, and GetConfig's
  					// ExecuteScalar would return only the first one it finds.
  					cmd2.CommandText = "DELETE FROM TblConfiguracion WHERE Clave = @Clave";
  					AgregarParametro(cmd2, "@Clave", Clave ?? "");
  					cmd2.ExecuteNonQuery();
    				}
    				using (SqliteCommand cmd = conn.CreateCommand())
    					{
  						cmd.CommandText = "INSERT INTO TblConfiguracion (Clave, Value) VALUES (@Clave, @Value)";
  						AgregarParametro(cmd, "@Clave", Clave ?? "");
  						AgregarParametro(cmd, "@Value", Value ?? "");
  						cmd.ExecuteNonQuery();
					    }
    				conn.Close();
    				}
  				} 
				catch (System.Exception ex) 
					    {
					    Varios.WriteLog("Error - SetConfig - " + ex.Message.ToString());
					    }
	  	}
    
	    /// <summary>
	    /// Reads one value from local TblConfiguracion. An empty string is returned for a missing
	    /// key, a NULL value, or an error that was logged.
	    /// </summary>
	    public static String GetConfig(String Clave)
	  	{
		string DatosConfig = "";
		try 
    			{
			using(SqliteConnection conn = new SqliteConnection("Data Source="+ Varios.DatabaseFilePath))
    				{
    				conn.Open();
    				using (SqliteCommand cmd = conn.CreateCommand())
    					{
					    // ifnull turns a stored NULL into "". The null check below covers the
					    // no-row case.
					    cmd.CommandText = "SELECT ifnull(Value,'')  FROM TblConfiguracion WHERE Clave = @Clave";
					    AgregarParametro(cmd, "@Clave", Clave ?? "");
						object res = cmd.ExecuteScalar();
						if(res!=null)
							DatosConfig = res.ToString();
						else
							DatosConfig = "";
    					}
    				conn.Close();
    				}
		}
		catch (System.Exception ex) 
				    {
				    Varios.WriteLog("Error - GetConfig - " + ex.Message.ToString());
				    }
  		return DatosConfig;
	  	}

		/// <summary>
		/// Reports true when either the Wi-Fi or the mobile network is in the Connected state. It
		/// checks only the device link, not whether the SQL Server is reachable. Any exception is
		/// logged and gives false.
		/// </summary>
		static public Boolean GetConnection()
		  	{
			try
				{
		   		Context c = Android.App.Application.Context;
					
		  		ConnectivityManager cm = (ConnectivityManager)c.GetSystemService(Context.ConnectivityService);

				NetworkInfo wifiInfo = cm.GetNetworkInfo(ConnectivityType.Wifi);
				NetworkInfo mobileInfo = cm.GetNetworkInfo(ConnectivityType.Mobile);
				// A network type the device does not report comes back as null and is treated as
				// disconnected.
				NetworkInfo.State wifinetwork = wifiInfo != null ? wifiInfo.GetState() : NetworkInfo.State.Disconnected;
				NetworkInfo.State mobilenetwork = mobileInfo != null ? mobileInfo.GetState() : NetworkInfo.State.Disconnected;
      			bool result = wifinetwork == NetworkInfo.State.Connected || mobilenetwork == NetworkInfo.State.Connected;

				return result;
				} 
				catch (System.Exception ex) 
					    {
					    Varios.WriteLog("Error - " + ex.Message.ToString());
					    return false;

					    }
	  		}

          /// <summary>
          /// Checks a digit string's trailing check digit with a Luhn-style sum. Digits at odd
          /// indexes counted from the left (1, 3, ...) are doubled, and the digits of each product
          /// are summed. The check digit must equal the last digit of total × 9. A non-digit, an
          /// empty string or null throws inside the try, is logged and gives false.
          /// </summary>
          static public bool ValidaLuhn(String auxCode)
           {
              try
              {

                  Int32 elem;
                  Int32 i;
                  Int32 j;
                  Int32 total = 0;
                  string dupElem = null;

                  // Every character except the last is summed; the last character is the check
                  // digit.
                  for (i = 0; i <= auxCode.Length - 2; i++)
                  {
                      // (i + 1) % 2 == 0 selects odd indexes, so for "125" the 2 at index 1 is
                      // doubled and the 1 at index 0 is not.
                      if ((i + 1) % 2 == 0)
                      {
                          // A doubled digit above 9 is split into its digits, so 7 becomes "14"
                          // and adds 1 + 4 = 5.
                          dupElem = (Convert.ToInt32(auxCode.Substring(i, 1)) * 2).ToString();
                          for (j = 0; j <= dupElem.Length - 1; j++)
                          {
                              total = total + Convert.ToInt32(dupElem.Substring(j, 1));
                          }
                      }
                      else
                          total = total + Convert.ToInt32(auxCode.Substring(i, 1));
                  }

                  // For "125" the total is 1 + 4 = 5, so elem = 45. It ends with "5", so the code
                  // is valid; "124" would fail.
                  elem = total * 9;
                  // Only the final character is compared, because EndsWith is given a
                  // single-character string.
                  return elem.ToString().EndsWith(auxCode.Last().ToString());
              }
              catch (System.Exception ex)
              {
                  // An empty string reaches here from Last() and a null from Length, so both are
                  // treated as invalid.
                  Varios.WriteLog("Error Valida Luhn -  "+auxCode + " provoco: " + ex.Message.ToString());
                  return false;
              }
             
          }   


          /// <summary>
          /// The ordered TblVentas columns sent by enviarVentasPendientes. Each name, with its
          /// brackets stripped, is both the local column read and the stored-procedure parameter
          /// name. Adding a column here also requires that dbo.InsertarVenta accept a parameter of
          /// the same name.
          /// </summary>
          public static String[] campos = new string[]{
				"IDPV", "IDUsuario" ,"IDSuperior" ,"FechaVenta" ,"IDProducto" ,"IDEstadoContrato" , 
			 	"IDEstadoCybenoSL" ,"FechaIngreso" ,"FechaIncidencia" ,"FechaCancelado" ,"FechaEnvioSiglo" ,"FechaRecepcionContrato" , 
				"FechaEstadoFinal" ,"RUTCliente" ,"NombreCliente" ,"TlfContactoCliente" ,"Direccion" ,"Comuna" , 
				"Acreditacion" ,"FechaNacimiento" ,"FechaVenciCedula" ,"PreChequeo" ,"IDCiclo" ,"[Plan]" , 
				"ValorPlan" ,"IMEI" ,"Equipo" ,"ValorIMEI" ,"SIM" ,"ValorSIM" , 
				"KIT" ,"IMEIKIT" ,"CATTributaria" ,"CODEvaluacion" ,"CODContrato" ,"CODCliente" , 
				"CODVenta" ,"CiaDonante" ,"IDPortabilidad" ,"CODCap" ,"MantieneNum" ,"NumAbonado" , 
				"NumBaja" ,"Observaciones" ,"IDCATTributaria" ,"IDEstadoCybeno" ,"IDEstadoVisadoReg", "ObservacionesMS"
						};
    }
}
