// Stand-in for the Kactus application server's service: each session logs in with any
// non-empty user (no password store) and works on one in-memory SQLite database shared by
// all sessions for the life of the process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmPleduBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IAppServerService
    {
        static readonly SqliteConnection Base = AbrirBase();
        string usuario, empresa;

        static SqliteConnection AbrirBase()
        {
            var conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            using (var comando = new SqliteCommand("create table PROGRAMAS(codigo, path); create table SALIDAS(programa, usuario, empresa, fecha)", conexion))
            {
                comando.ExecuteNonQuery();
            }
            return conexion;
        }

        // Runs sql with the parameters that its ? placeholders need, in order; gives its rows.
        static object[] Consultar(string sql, object[] parametros)
        {
            lock (Base)
            {
                using (var comando = new SqliteCommand(sql, Base))
                {
                    int necesarios = Math.Min(sql.Count(c => c == '?'), parametros == null ? 0 : parametros.Length);
                    for (int i = 0; i < necesarios; i++)
                    {
                        comando.Parameters.Add(new SqliteParameter { Value = parametros[i] });
                    }
                    var filas = new List<object>();
                    using (var lector = comando.ExecuteReader())
                    {
                        while (lector.Read())
                        {
                            var fila = new object[lector.FieldCount];
                            lector.GetValues(fila);
                            filas.Add(fila.Select(v => v is DBNull ? null : v).ToArray());
                        }
                    }
                    return filas.ToArray();
                }
            }
        }

        static object[] PrimeraColumna(object[] filas)
        {
            return filas.Select(f => ((object[])f)[0]).ToArray();
        }

        static string Texto(object valor)
        {
            var arreglo = valor as object[];
            return arreglo != null ? "[" + string.Join(", ", arreglo.Select(Texto)) + "]" : valor == null ? "null" : valor.ToString();
        }

        void Imprimir(string operacion, params object[] argumentos)
        {
            Console.WriteLine("{0} usuario={1} {2}", operacion, usuario, Texto(argumentos));
        }

        void Recibir(string operacion, params object[] argumentos)
        {
            Imprimir(operacion, argumentos);
            if (usuario == null)
            {
                throw new FaultException(operacion + ": la sesión no ha ingresado, llame primero a ProgramLogin");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Imprimir("ProgramLogin", pDataIN);
            string nombre = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (nombre == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario vacío: ingrese un usuario";
                return 1;
            }
            usuario = nombre;
            pDataOUT = new object[] { nombre };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Imprimir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", pDataIN);
            try
            {
                pDataOUT = Consultar((string)pDataIN[0], pDataIN.Skip(1).ToArray());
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

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibir("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            var filas = Consultar(CommandText == "" ? "select * from " + ProviderName : CommandText, Params);
            if (Count != -1)
            {
                filas = filas.Take(Count).ToArray();
            }
            RecsOut = filas.Length;
            return filas;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibir("AS_Execute", ProviderName, CommandText, Params);
            Consultar(CommandText, Params as object[] ?? new[] { Params });
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            var errores = new List<object>();
            foreach (object[] fila in (object[])Delta)
            {
                try
                {
                    Consultar("insert into " + ProviderName + " values (" + string.Join(", ", fila.Select(v => "?")) + ")", fila);
                }
                catch (SqliteException ex)
                {
                    errores.Add(ex.Message);
                }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : errores.ToArray();
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            return string.Join(",", PrimeraColumna(Consultar("select name from sqlite_master where type = 'table'", null)));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibir("AS_GetParams", ProviderName);
            return PrimeraColumna(Consultar("select name from pragma_table_info(?)", new object[] { ProviderName }));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibir("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibir("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
            Consultar("insert into SALIDAS values (?, ?, ?, ?)", new object[] { pStCodProg, usuario, empresa, DateTime.Now });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => PrimeraColumna(Consultar("select path from PROGRAMAS where codigo = ?", new[] { p })).FirstOrDefault() ?? "").ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }
    }
}
