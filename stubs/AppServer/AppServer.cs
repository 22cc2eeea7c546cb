// Stand-in for the application server, which can't be had here: it hosts the project's IKNmRcnarWCF
// on this machine and computes each answer from what it is sent, over one in-memory SQLite database
// per started server. Start: mono AppServer.exe PORT
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;
using KNmRcnarBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    public class Servidor : ServiceHost
    {
        public SqliteConnection Db;

        public Servidor(string port) : base(typeof(Servicio))
        {
            Db = new SqliteConnection("Data Source=:memory:");
            Db.Open();
            Servicio.Ejecuta(Db, "CREATE TABLE programas(codigo, ruta); CREATE TABLE salidas(programa, usuario, fecha); CREATE TABLE rmt(id INTEGER PRIMARY KEY, usuario, empresa, datos)", null);
            ServiceEndpoint endpoint = AddServiceEndpoint(typeof(IKNmRcnarWCF), ServiceWrapper<IKNmRcnarWCF>.Binding(), ServiceWrapper<IKNmRcnarWCF>.Address("localhost", port));
            KnownTypesBehavior.Apply(endpoint);
            Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            Db.Close();
        }

        public static void Main(string[] args)
        {
            Servidor servidor = new Servidor(args[0]);
            servidor.Open();
            Console.WriteLine("Servidor de aplicaciones escuchando en " + ServiceWrapper<IKNmRcnarWCF>.Address("localhost", args[0]));
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Servicio : IKNmRcnarWCF
    {
        string usuario;
        string empresa;

        SqliteConnection Db
        {
            get { return ((Servidor)OperationContext.Current.Host).Db; }
        }

        static SqliteCommand Comando(SqliteConnection db, string sql, object[] valores)
        {
            SqliteCommand cmd = new SqliteCommand(sql, db);
            for (int i = 0; valores != null && i < valores.Length; i++)
                cmd.Parameters.AddWithValue("@p" + (i + 1), valores[i]);
            return cmd;
        }

        public static int Ejecuta(SqliteConnection db, string sql, object[] valores)
        {
            lock (db)
                using (SqliteCommand cmd = Comando(db, sql, valores))
                    return cmd.ExecuteNonQuery();
        }

        // Un paquete: un object[] de filas, cada fila un object[] con los valores de sus columnas.
        public static object[] Consulta(SqliteConnection db, string sql, object[] valores, int max)
        {
            List<object> filas = new List<object>();
            lock (db)
                using (SqliteCommand cmd = Comando(db, sql, valores))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                    while ((max < 0 || filas.Count < max) && reader.Read())
                    {
                        object[] fila = new object[reader.FieldCount];
                        reader.GetValues(fila);
                        filas.Add(Array.ConvertAll(fila, v => v is DBNull ? null : v));
                    }
            return filas.ToArray();
        }

        static string Tabla(string nombre)
        {
            return "\"" + nombre.Replace("\"", "\"\"") + "\"";
        }

        object[] Columnas(string tabla)
        {
            return Array.ConvertAll(Consulta(Db, "PRAGMA table_info(" + Tabla(tabla) + ")", null, -1), f => ((object[])f)[1]);
        }

        // "@p1, @p2, ..." para n valores
        static string Marcas(int n)
        {
            string[] marcas = new string[n];
            for (int i = 0; i < n; i++)
                marcas[i] = "@p" + (i + 1);
            return string.Join(", ", marcas);
        }

        object[] PorClave(string tabla, object[] claves, int max)
        {
            return Consulta(Db, "SELECT * FROM " + Tabla(tabla) + " WHERE " + Tabla((string)Columnas(tabla)[0]) + " IN (" + Marcas(claves.Length) + ")", claves, max);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<object> errores = new List<object>();
            foreach (object[] fila in (object[])Delta)
            {
                try
                {
                    Ejecuta(Db, "INSERT OR REPLACE INTO " + Tabla(ProviderName) + " VALUES (" + Marcas(fila.Length) + ")", fila);
                }
                catch (SqliteException ex)
                {
                    errores.Add(ex.Message);
                }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : errores.ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] filas = Consulta(Db, CommandText == "" ? "SELECT * FROM " + Tabla(ProviderName) : CommandText, Params, Count);
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return PorClave(ProviderName, Data, -1);
        }

        public object AS_GetProviderNames()
        {
            return Array.ConvertAll(Consulta(Db, "SELECT name FROM sqlite_master WHERE type = 'table'", null, -1), f => ((object[])f)[0]);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Columnas(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            object[] filas = PorClave(ProviderName, new object[] { Row }, 1);
            return filas.Length == 0 ? null : filas[0];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Ejecuta(Db, CommandText, (object[])Params);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string nombre = Convert.ToString(pDataIN[0]);
            string clave = Convert.ToString(pDataIN[1]);
            pDataOUT = new object[] { nombre };
            pStError = nombre == "" ? "Falta el usuario" : clave == "" ? "Falta la contraseña" : "";
            if (pStError != "")
                return 1;
            usuario = nombre;
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            List<object> datos = new List<object> { usuario, empresa };
            datos.AddRange(pDataIN);
            pDataOUT = datos.ToArray();
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Ejecuta(Db, "INSERT INTO salidas(programa, usuario, fecha) VALUES (@p1, @p2, @p3)", new object[] { pStCodProg, usuario, DateTime.Now });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                object[] filas = Consulta(Db, "SELECT ruta FROM programas WHERE codigo = @p1", new object[] { pArrPrograma[i] }, 1);
                pDataOUT[i] = filas.Length == 0 ? "" : ((object[])filas[0])[0] + " " + pStParams;
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            object[] filas = Consulta(Db, "INSERT INTO rmt(usuario, empresa, datos) VALUES (@p1, @p2, @p3); SELECT last_insert_rowid()", new object[] { usuario, empresa, string.Join(";", pDataIN) }, 1);
            return Convert.ToInt32(((object[])filas[0])[0]);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            object[] valores = new object[pDataIN.Length - 1];
            Array.Copy(pDataIN, 1, valores, 0, valores.Length);
            try
            {
                pDataOUT = Consulta(Db, (string)pDataIN[0], valores, -1);
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }
    }
}
