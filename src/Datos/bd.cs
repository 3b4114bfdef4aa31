/*
 * Makes up to three attempts to get a usable SQLite file at the given path and reports the outcome
 * through the OK reference parameter. When the file is missing, the five tables are created. When
 * it exists, the code counts those five table names in sqlite_master. A failed attempt sets OK to
 * false and in several cases deletes the file, so the next pass takes the create branch.
 * Exceptions caught during an attempt are logged through Varios.WriteLog and are not rethrown.
 */
using System;
using Mono.Data.Sqlite;
using System.IO;

namespace LorlaLio.Datos
{
	/// <summary>
	/// Creates the local database if missing, or checks that its tables are in place.
	/// </summary>
	internal class BD
	{
		public SqliteConnection connection;
		public string path;

		static object locker = new object(); 

		public BD (string dbPath, ref bool OK)
		{
			path = dbPath;
			OK = true;

			int i = 0;
			do
			{
				bool fileExists = File.Exists(dbPath);

				if (!fileExists) //First run (NEW DB)
				{
						try
						{
							// SQLite creates the file when this connection opens, which is why the
							// file-exists check has to come first.
							connection = new SqliteConnection("Data Source=" + dbPath );
							connection.Open();

							String[] Tablas = {
												"CREATE TABLE  View_AND_Productos(IDProducto INT Primary KEY ASC, Producto NTEXT, RequeridosPromo NTEXT, OpcionalesPromo NTEXT); ",
												"CREATE TABLE  View_AND_Ciclos(IDCiclo int Primary KEY ASC, Ciclo NTEXT); ",
												"CREATE TABLE  View_AND_PVs(IDPV int Primary KEY ASC, PV NTEXT, IDSuperior int ); ",
												"CREATE TABLE TblVentas( \tIDVentas INTEGER PRIMARY KEY AUTOINCREMENT, \tIDPV int NOT NULL, \tIDUsuario int NOT NULL, \tIDSuperior int, \tFechaVenta NTEXT NOT NULL, \tIDProducto int NOT NULL, \tIDEstadoContrato int, \tIDEstadoCybenoSL int, \tFechaIngreso NTEXT, \tFechaIncidencia NTEXT, \tFechaCancelado NTEXT, \tFechaEnvioSiglo NTEXT, \tFechaRecepcionContrato NTEXT, \tFechaEstadoFinal NTEXT, \tRUTCliente NTEXT, \tNombreCliente NTEXT, \tTlfContactoCliente NTEXT, \tDireccion NTEXT, \tComuna NTEXT, \tAcreditacion NTEXT, \tFechaNacimiento NTEXT, \tFechaVenciCedula NTEXT, \tPreChequeo NTEXT, \tIDCiclo int, \tPlan NTEXT, \tValorPlan NTEXT, \tIMEI NTEXT, \tEquipo NTEXT, \tValorIMEI NTEXT, \tSIM NTEXT, \tValorSIM NTEXT, \tKIT int, \tIMEIKIT NTEXT, \tCATTributaria NTEXT, \tCODEvaluacion NTEXT, \tCODContrato NTEXT, \tCODCliente NTEXT, \tCODVenta NTEXT, \tCiaDonante NTEXT, \tIDPortabilidad NTEXT, \tCODCap NTEXT, \tMantieneNum int, \tNumAbonado NTEXT, \tNumBaja NTEXT, \tObservaciones NTEXT, \tIDCATTributaria int, \tIDEstadoCybeno NTEXT, \tIDEstadoVisadoReg NTEXT, \tObservacionesMS NTEXT,   AppVersion NTEXT);",
												"CREATE TABLE TblConfiguracion (Clave NTEXT PRIMARY KEY ASC,Value NTEXT );"};

							try
							{
								foreach (String Sentencia in Tablas)
								{
									using (var command = connection.CreateCommand())
									{

										command.CommandText = Sentencia;

										command.ExecuteNonQuery();
									}
								}

								OK = true;

							}catch (Exception e)
							{
								Varios.WriteLog("Error Creando Tablas- "+e.Message.ToString() );
								OK = false;
								// Deleting the half-built file sends the next attempt back into
								// this create branch instead of checking a file with missing
								// tables.
								System.IO.File.Delete(dbPath);
							}

							connection.Close();

						}catch (Exception e)
						{
							Varios.WriteLog("Error - "+e.Message.ToString() );
							OK = false;
						}

				}
				else		// In internal storage --- Check if the DB File is correct
				{
					// check if all tables exists and well created.
					try
					{
						connection = new SqliteConnection("Data Source=" + dbPath );
						connection.Open();

						// The query counts how many of the five expected table names exist. A
						// complete schema gives 5, and extra tables do not change the count.
						String Sentencia = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name IN ('View_AND_Productos', 'View_AND_Ciclos', 'View_AND_PVs','TblVentas','TblConfiguracion');";

						try
						{
							using (var command = connection.CreateCommand())
							{

								command.CommandText = Sentencia;

								var scalar = command.ExecuteScalar();
								Int32 Valor = Convert.ToInt32(scalar);

								// A count of 3, for example, marks the attempt as failed but keeps
								// the file. A count of 0 also deletes the file below, so the next
								// attempt recreates it.
								if( Valor != 5 )
								{
									OK = false;
									Varios.WriteLog("Error - No tiene 5 tablas");
								}

								if( Valor == 0 )
								{
									Varios.WriteLog("Error - 0 Tablas... Borrando BD...");
									Varios.SendLog();
									System.IO.File.Delete(dbPath);
								}

							}
						}catch (Exception e)
						{
							Varios.WriteLog("Error Creando Tablas- "+e.Message.ToString() );
							OK = false;
							Varios.SendLog();
							System.IO.File.Delete(dbPath);
						}

						connection.Close();

					}catch(Exception e)
					{
						Varios.WriteLog("Error Creando Tablas- "+e.Message.ToString() );
						OK = false;
					}

				}

				// The loop stops on the first attempt that leaves OK true, or after the third
				// attempt, whichever comes first.
				i++;
			} while (!OK && i < 3);

			if( i== 3)
			{
				Varios.WriteLog("Error Creando Tablas - Se han llegado al máximo de 3 intentos...");
			}
		}

	}
}
