/*
 * Opens or builds the local SQLite database at the configured path and reports success through
 * Result.
 */
using System;
using Mono.Data.Sqlite;
using System.Data.SqlClient;

namespace LorlaLio.Datos
{
	public class BDRepo
	{
		private BD db;
		protected static string dbLocation;
		protected static Boolean Result;

		public BDRepo(ref Boolean Result)
		{
			dbLocation = Varios.DatabaseFilePath;

			db = new BD(dbLocation, ref Result);
		}

	}
}
