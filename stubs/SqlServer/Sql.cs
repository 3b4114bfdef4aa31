// Stands in for the company's server (its SQL Server and the log upload address); it is not the real one.
// SqlExecutor: turns the app's T-SQL into SQLite queries and runs its stored procedures in C#.
using System;
using System.Collections.Generic;
using Prms = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>>;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStub
{
    /// <summary>One answer: a result set (Names, Kinds, Rows) or, when Names is null, an affected-row count.
    /// Kinds: 'I' int, 'L' bigint, 'D' datetime, 'S' nvarchar.</summary>
    class Result
    {
        public string[] Names;
        public char[] Kinds;
        public List<object[]> Rows;
        public long Affected;
    }

    class SqlStubException : Exception
    {
        public SqlStubException(string message) : base(message) { }
    }

    class SqlExecutor
    {
        static readonly Regex ExecRx = new Regex(@"^\s*EXEC(?:UTE)?\s+(?:\[?dbo\]?\s*\.\s*)?\[?(\w+)\]?(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        static readonly Regex ArgRx = new Regex(@"\G\s*(?:@(\w+)\s*=\s*)?(@\w+|NULL\b|[-+]?\d+(?:\.\d+)?|N?'(?:[^']|'')*')\s*(?:,|$)", RegexOptions.IgnoreCase);
        static readonly Regex GetConfigRx = new Regex(@"\bdbo\s*\.\s*GetConfig\s*\(([^)]*)\)", RegexOptions.IgnoreCase);
        static readonly string[] DateFormats = { "d/M/yyyy H:mm:ss", "d/M/yyyy", "d-M-yyyy H:mm:ss", "d-M-yyyy", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" };
        readonly Server server;

        public SqlExecutor(Server server) { this.server = server; }
        public static KeyValuePair<string, object> Param(string name, object value) => new KeyValuePair<string, object>(name, value);

        public Result Execute(string sql, Prms prms)
        {
            var m = ExecRx.Match(sql);
            if (m.Success) return CallProcedure(m.Groups[1].Value, ParseArgs(m.Groups[2].Value, prms));
            sql = GetConfigRx.Replace(sql, "(SELECT VALOR FROM View_Configuraciones WHERE CLAVE = $1)");
            // Apart from the GetConfig rewrite, the text goes to SQLite unchanged, so T-SQL-only
            // syntax such as TOP or GETDATE() fails here, whereas SQL Server would run it.
            return Db(c => Query(c, sql, prms));
        }

        // Arguments: @name = value or positional values (name null); a value is @param, NULL, a number or 'text'.
        static Prms ParseArgs(string text, Prms prms)
        {
            var args = new Prms();
            text = text.Trim().TrimEnd(';').Trim();
            for (int pos = 0; pos < text.Length;)
            {
                var a = ArgRx.Match(text, pos);
                // An argument may only be a variable, NULL, a plain number or a string literal;
                // DEFAULT, OUTPUT and expressions, which SQL Server's EXEC accepts, are rejected
                // here as syntax errors.
                if (!a.Success) throw new SqlStubException("Incorrect syntax near '" + text.Substring(pos).Trim() + "'.");
                string v = a.Groups[2].Value;
                object value;
                if (v.StartsWith("@"))
                {
                    var p = prms.FirstOrDefault(x => string.Equals(x.Key.TrimStart('@'), v.Substring(1), StringComparison.OrdinalIgnoreCase));
                    if (p.Key == null) throw new SqlStubException("Must declare the scalar variable \"" + v + "\".");
                    value = p.Value ?? DBNull.Value;
                }
                else if (v.Equals("NULL", StringComparison.OrdinalIgnoreCase)) value = DBNull.Value;
                else if (v.EndsWith("'")) value = v.Substring(v.IndexOf('\'') + 1, v.Length - v.IndexOf('\'') - 2).Replace("''", "'");
                else if (v.Contains(".")) value = double.Parse(v, CultureInfo.InvariantCulture);
                else value = long.Parse(v, CultureInfo.InvariantCulture);
                args.Add(Param(a.Groups[1].Success ? a.Groups[1].Value : null, value));
                pos = a.Index + a.Length;
            }
            return args;
        }

        public Result CallProcedure(string name, Prms args)
        {
            switch (name.ToLowerInvariant())
            {
                case "insertarventa": return InsertarVenta(args);
                case "vertramitados": return VerTramitados(args);
                case "gcm": return Gcm(args);
                default: throw new SqlStubException("Could not find stored procedure '" + name + "'.");
            }
        }

        static object Get(Prms args, int index, string name, string proc)
        {
            foreach (var a in args)
                if (string.Equals(a.Key?.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase)) return a.Value;
            if (index < args.Count && args[index].Key == null) return args[index].Value;
            throw new SqlStubException("Procedure or function '" + proc + "' expects parameter '@" + name + "', which was not supplied.");
        }

        // Stores the sale (one named argument per Ventas column) and returns its new IDVenta.
        Result InsertarVenta(Prms args)
        {
            if (args.Count == 0 || args.Any(a => a.Key == null)) throw new SqlStubException("InsertarVenta takes named arguments only.");
            string sql = "INSERT INTO Ventas (" + string.Join(", ", args.Select(a => "[" + a.Key.TrimStart('@') + "]")) +
                         ") VALUES (" + string.Join(", ", args.Select((a, i) => "@a" + i)) + ")";
            var prms = args.Select((a, i) => Param("@a" + i, a.Value)).ToList();
            return Db(c =>
            {
                Query(c, sql, prms);
                return Query(c, "SELECT last_insert_rowid() AS IDVenta", new Prms());
            });
        }

        // The user's sales on or after @Fecha (dd/MM/yyyy), newest first, as Titulo and Descripcion.
        Result VerTramitados(Prms args)
        {
            object user = Get(args, 0, "IDUsuario", "VerTramitados");
            string fecha = (Get(args, 1, "Fecha", "VerTramitados") as string ?? "").Trim();
            DateTime from = DateTime.MinValue;
            if (fecha.Length > 0 && !DateTime.TryParseExact(fecha, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out from))
                throw new SqlStubException("Conversion failed when converting date and/or time from character string.");
            var sales = Db(c => Query(c,
                "SELECT v.IDVenta, v.FechaVenta, v.NombreCliente, p.Producto, pv.PV FROM Ventas v " +
                "LEFT JOIN View_AND_Productos p ON p.IDProducto = v.IDProducto LEFT JOIN PVs pv ON pv.IDPV = v.IDPV " +
                "WHERE v.IDUsuario = @u",
                new Prms { Param("@u", user) }));
            var rows = new List<Tuple<DateTime, long, object[]>>();
            foreach (var r in sales.Rows)
                if (DateTime.TryParseExact(Convert.ToString(r[1]), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime when) && when >= from.Date)
                    rows.Add(Tuple.Create(when, Convert.ToInt64(r[0]), new object[] {
                        "Venta " + r[0] + " - " + r[3],
                        "PV: " + r[4] + "|Cliente: " + r[2] + "|Fecha: " + r[1] }));
            return new Result
            {
                Names = new[] { "Titulo", "Descripcion" },
                Kinds = new[] { 'S', 'S' },
                Rows = rows.OrderByDescending(t => t.Item1).ThenByDescending(t => t.Item2).Select(t => t.Item3).ToList()
            };
        }

        // GCM @IDUsuario, @RegistrationId, 1 stores the device for the user; 2 removes it.
        Result Gcm(Prms args)
        {
            var prms = new Prms {
                Param("@u", Get(args, 0, "IDUsuario", "GCM")),
                Param("@r", Get(args, 1, "RegistrationId", "GCM")) };
            object op = Get(args, 2, "Accion", "GCM");
            const string delete = "DELETE FROM GCMDevices WHERE IDUsuario IS @u AND RegistrationId IS @r";
            switch (Convert.ToString(op, CultureInfo.InvariantCulture))
            {
                case "1": return Db(c => { Query(c, delete, prms); return Query(c, "INSERT INTO GCMDevices (IDUsuario, RegistrationId) VALUES (@u, @r)", prms); });
                case "2": return Db(c => Query(c, delete, prms));
                default: throw new SqlStubException("GCM: unknown action " + op);
            }
        }

        Result Db(Func<SqliteConnection, Result> f)
        {
            lock (server.DbLock)
                using (var c = server.OpenDb())
                    return f(c);
        }

        static Result Query(SqliteConnection c, string sql, Prms prms)
        {
            using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = sql;
                foreach (var p in prms)
                    cmd.Parameters.Add(new SqliteParameter(p.Key.StartsWith("@") ? p.Key : "@" + p.Key, p.Value ?? DBNull.Value));
                using (var rd = cmd.ExecuteReader())
                {
                    int n = rd.FieldCount;
                    if (n == 0) { rd.Close(); return new Result { Affected = Math.Max(0, rd.RecordsAffected) }; }
                    var res = new Result { Names = new string[n], Kinds = new char[n], Rows = new List<object[]>() };
                    var decl = new string[n];
                    for (int i = 0; i < n; i++) { res.Names[i] = rd.GetName(i); decl[i] = rd.GetDataTypeName(i); }
                    while (rd.Read())
                    {
                        var row = new object[n];
                        for (int i = 0; i < n; i++) row[i] = rd.GetValue(i);
                        res.Rows.Add(row);
                    }
                    for (int i = 0; i < n; i++)
                    {
                        res.Kinds[i] = Kind(decl[i], res.Names[i], res.Rows.Select(r => r[i]).Where(v => v != null && !(v is DBNull)).ToList());
                        if (res.Kinds[i] == 'D')
                            foreach (var r in res.Rows)
                                if (r[i] is string s) r[i] = DateTime.Parse(s, CultureInfo.InvariantCulture);
                    }
                    return res;
                }
            }
        }

        // The SQLite declared type decides where there is one; otherwise the values do.
        static char Kind(string decl, string name, List<object> values)
        {
            if (string.Equals(name, "FechaServer", StringComparison.OrdinalIgnoreCase)) return 'D';
            string d = (decl ?? "").ToUpperInvariant();
            bool big = values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue));
            if (d.Contains("INT")) return big ? 'L' : 'I';
            if (d.Contains("CHAR") || d.Contains("TEXT") || d.Contains("CLOB")) return 'S';
            if (d.Contains("DATE") || d.Contains("TIME")) return 'D';
            if (values.Count > 0 && values.All(v => v is long || v is int)) return big ? 'L' : 'I';
            return values.Count > 0 && values.All(v => v is DateTime) ? 'D' : 'S';
        }
    }
}
