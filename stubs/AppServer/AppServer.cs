// Stand-in for the application server that KSoEllerix talks to, which can't be had here: it hosts
// the KSoEllerixWCF contract over net.tcp and does each operation on one in-memory SQLite database.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using Mono.Data.Sqlite;
    using KSoEllerixBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKSoEllerixWCF
    {
        static SqliteConnection db;
        static string validUser, validPassword;
        string usuario;
        object empresa;

        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://127.0.0.1:" + args[0] + "/KSoEllerixWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Opens the host on 127.0.0.1:port; the database is made on the first call.</summary>
        public static ServiceHost Open(int port, string user, string password)
        {
            validUser = user;
            validPassword = password;
            if (db == null)
            {
                db = new SqliteConnection("Data Source=:memory:");
                db.Open();
                Execute("create table salidas(programa, usuario, fecha); create table rmt(usuario, valor)");
            }
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKSoEllerixWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + port + "/KSoEllerixWCF");
            host.Open();
            return host;
        }

        /// <summary>
        /// Runs sql with values[first..] bound as @p1, @p2, ...; a query adds its rows to rows (at
        /// most max, all when max &lt; 0) and returns how many, any other statement the rows affected.
        /// </summary>
        static int Run(string sql, object[] values, int first, int max, List<object[]> rows)
        {
            lock (db)
            using (SqliteCommand cmd = new SqliteCommand(sql, db))
            {
                for (int i = first; values != null && i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + (i - first + 1), values[i] ?? DBNull.Value);
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while ((max < 0 || rows.Count < max) && reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
                    return reader.FieldCount > 0 ? rows.Count : reader.RecordsAffected;
                }
            }
        }

        static int Execute(string sql, params object[] values)
        {
            return Run(sql, values, 0, -1, new List<object[]>());
        }

        static List<object[]> Rows(string sql, params object[] values)
        {
            List<object[]> rows = new List<object[]>();
            Run(sql, values, 0, -1, rows);
            return rows;
        }

        /// <summary>This stand-in's data packet: a line a row, values separated by tabs.</summary>
        static string Text(IEnumerable<object[]> rows)
        {
            return string.Join("\n", rows.Select(r => string.Join("\t", r)));
        }

        static string Table(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        void RequireLogin()
        {
            if (usuario == null) throw new FaultException("Debe iniciar sesión antes de usar el servicio");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN != null && pDataIN.Length >= 2 && validUser.Equals(pDataIN[0]) && validPassword.Equals(pDataIN[1]))
            {
                usuario = validUser;
                pDataOUT = new object[] { usuario };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o contraseña incorrectos";
            return 1;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RequireLogin();
            List<object[]> rows = new List<object[]>();
            pStError = "";
            try
            {
                int result = Run((string)pDataIN[0], pDataIN, 1, -1, rows);
                pDataOUT = rows.SelectMany(r => r).ToArray();
                return result;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return -1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RequireLogin();
            List<object[]> rows = new List<object[]>();
            RecsOut = Run(CommandText == "" ? "select * from " + Table(ProviderName) : CommandText, Params, 0, Count, rows);
            return Text(rows);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            List<string> errors = new List<string>();
            foreach (string line in Convert.ToString(Delta).Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l != ""))
            {
                string[] values = line.Split('\t');
                string sql = "insert into " + Table(ProviderName) + " values ("
                    + string.Join(", ", values.Select((v, i) => "@p" + (i + 1))) + ")";
                try
                {
                    Execute(sql, values);
                }
                catch (SqliteException ex)
                {
                    errors.Add(ex.Message);
                    if (MaxErrors >= 0 && errors.Count >= MaxErrors) break;
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : string.Join("\n", errors);
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            return Text(Rows("select name from sqlite_master where type = 'table' order by name"));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RequireLogin();
            return Text(Rows("select name from pragma_table_info(@p1)", ProviderName));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RequireLogin();
            List<object[]> rows = Rows("select * from " + Table(ProviderName) + " where rowid = @p1", Row);
            return rows.Count == 0 ? null : Text(rows);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RequireLogin();
            return Rows("select count(*) from " + Table(ProviderName))[0][0];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RequireLogin();
            if (string.IsNullOrEmpty(CommandText)) throw new FaultException("No se indicó la instrucción a ejecutar");
            Params = Execute(CommandText, Params == null ? null : new object[] { Params });
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            RequireLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            Execute("insert into salidas values (@p1, @p2, @p3)", pStCodProg, usuario, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pArrPrograma.Select(p => (object)(Path.Combine("Programas", p + ".exe") + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            return pDataIN.Sum(valor => Execute("insert into rmt values (@p1, @p2)", usuario, valor));
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            empresa = pDataIN[0];
        }
    }
}
