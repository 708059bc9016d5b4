using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPleduBD;
using Xunit;

namespace KNmPleduBD.Tests
{
    // Each test uses KNmPledu as its client does, against the stand-in server hosted here on a loopback port.
    public class KNmPleduTests : IDisposable
    {
        const string Servicio = "KNmPleduWCF";
        readonly string direccion;
        readonly KNmPledu pledu = new KNmPledu();
        ServiceHost host;
        /// <summary>
        /// This field is never assigned here, so it stays null unless a call writes back through
        /// its ref OwnerData argument.
        /// </summary>
        object owner;

        public KNmPleduTests()
        {
            // Port 0 asks the system for a free port. The listener is stopped at once so that the
            // host can bind that port.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            direccion = "127.0.0.1:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = KactusServer.Program.Iniciar(direccion, Servicio);
            pledu.Set_Appserver(direccion, Servicio);
        }

        public void Dispose()
        {
            pledu.Dispose();
            host.Close();
        }

        void ReiniciarServidor()
        {
            host.Close();
            host = KactusServer.Program.Iniciar(direccion, Servicio);
        }

        void Ingresar()
        {
            object datos;
            string error;
            Assert.Equal(0, pledu.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        }

        /// <summary>
        /// The first element is the statement and the rest are the values for its ? placeholders,
        /// in order. The rows come back as object[] rows.
        /// </summary>
        object[] Sql(params object[] sentencia)
        {
            object datos;
            string error;
            Assert.Equal(0, pledu.EjecutarSQL(sentencia, out datos, out error));
            return (object[])datos;
        }

        [Fact]
        public void ProgramLogin_DaElUsuario_OUnErrorConUsuarioVacio()
        {
            object datos;
            string error;
            // An empty user name gives result 1 with a message, while "ana" gives 0 and comes back
            // in datos.
            Assert.Equal(1, pledu.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Contains("Usuario vacío", error);
            Assert.Equal(0, pledu.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            ReiniciarServidor();
            // After the restart the same valid login is expected to return 1 with a non-empty
            // error, not to throw.
            Assert.Equal(1, pledu.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void BuscarFechaServidor_DaElRelojDelServidor()
        {
            Ingresar();
            // Client and server run on one machine, so a window of one minute on each side is
            // enough.
            Assert.InRange(pledu.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EjecutarSQL_CreaInsertaYLee_OdaElError()
        {
            Ingresar();
            Sql("create table personas(id int, nombre text)");
            Sql("insert into personas values (?, ?)", 1, "uno");
            Sql("insert into personas values (2, 'dos')");
            var filas = Sql("select * from personas order by id");
            Assert.Equal(new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, filas);
            object datos;
            string error;
            Assert.Equal(1, pledu.EjecutarSQL(new object[] { "select * from no_existe" }, out datos, out error));
            // The text comes from SQLite and reaches the client through pStError with result 1.
            Assert.Contains("no such table: no_existe", error);
        }

        [Fact]
        public void Generic_DevuelveLoEnviado_YDBNullComoVacio()
        {
            Ingresar();
            object datos;
            Assert.Equal(2, pledu.Generic(new object[] { "a", 1 }, out datos));
            Assert.Equal(new object[] { "a", 1 }, datos);
            // DBNull.Value instead of an array is expected to reach the server as a one-element
            // array holding "", so the count is 1.
            Assert.Equal(1, pledu.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
        }

        [Fact]
        public void ActualizarSalidas_GuardaProgramaUsuarioYEmpresa()
        {
            Ingresar();
            // The server stores empresa for the session, and ActualizarSalidas records it with the
            // logged-in user, so the login must come before AsignaEmpresa, and AsignaEmpresa
            // before ActualizarSalidas.
            pledu.AsignaEmpresa(new object[] { "01" });
            pledu.ActualizarSalidas("PRG");
            var filas = Sql("select programa, usuario, empresa from SALIDAS where programa = 'PRG'");
            Assert.Equal(new object[] { new object[] { "PRG", "ana", "01" } }, filas);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DaLaRutaOVacio()
        {
            Ingresar();
            Sql("insert into PROGRAMAS values ('NM001', '/kactus/nm001.exe')");
            object datos;
            // NM999 has no row in PROGRAMAS, so its path is expected as "".
            pledu.BuscarPathProgramaArreglo(new object[] { "NM001", "NM999" }, "", "", "", out datos);
            Assert.Equal(new object[] { "/kactus/nm001.exe", "" }, datos);
        }

        [Fact]
        public void GenerarRMT_DaLaCantidadRecibida()
        {
            Ingresar();
            Assert.Equal(3, pledu.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AS_GetRecords_LimitaLasFilas_ConYSinParametros()
        {
            Ingresar();
            Sql("create table lectura(a int)");
            Sql("insert into lectura values (1), (2), (3)");
            int recs;
            object parametros = DBNull.Value;
            // A null CommandText and DBNull parameters are expected to read the whole table named
            // by the provider, cut to Count = 2 of its 3 rows.
            var filas = (object[])pledu.AS_GetRecords("lectura", 2, out recs, 0, null, ref parametros, ref owner);
            Assert.Equal(2, recs);
            Assert.Equal(2, filas.Length);
            parametros = new object[] { 1 };
            // A Count of -1 means no limit. The parameter 1 binds to the ?, so only the rows 2 and
            // 3 remain.
            filas = (object[])pledu.AS_GetRecords("lectura", -1, out recs, 0, "select a from lectura where a > ?", ref parametros, ref owner);
            Assert.Equal(new object[] { new object[] { 2 }, new object[] { 3 } }, filas);
            Assert.Equal(2, recs);
        }

        [Fact]
        public void AS_ApplyUpdates_InsertaLasFilas_YCuentaLasErradas()
        {
            Ingresar();
            Sql("create table escritura(a int, b text)");
            int errores;
            var delta = new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
            // With no failed rows the server returns null, which is expected to reach the caller
            // as DBNull.Value.
            Assert.Equal(DBNull.Value, pledu.AS_ApplyUpdates("escritura", delta, 0, out errores, ref owner));
            Assert.Equal(0, errores);
            Assert.Equal(2, Sql("select * from escritura").Length);
            // A one-value row in a two-column table makes SQLite fail the insert. The failure
            // counts as one error and comes back as a one-message array.
            var resultado = pledu.AS_ApplyUpdates("escritura", new object[] { new object[] { 3 } }, 0, out errores, ref owner);
            Assert.Equal(1, errores);
            Assert.Single((object[])resultado);
        }

        [Fact]
        public void AS_Execute_Y_Metadatos()
        {
            Ingresar();
            object parametros = new object[0];
            // An empty parameter array binds nothing, and the create statement has no
            // placeholders.
            pledu.AS_Execute("ejecucion", "create table ejecucion(x int, y text)", ref parametros, ref owner);
            parametros = new object[] { 5, "cinco" };
            pledu.AS_Execute("ejecucion", "insert into ejecucion values (?, ?)", ref parametros, ref owner);
            Assert.Equal(new object[] { new object[] { 5, "cinco" } }, Sql("select * from ejecucion"));
            Assert.Contains("ejecucion", ((string)pledu.AS_GetProviderNames()).Split(','));
            Assert.Equal(new object[] { "x", "y" }, pledu.AS_GetParams("ejecucion", ref owner));
        }

        [Fact]
        public void AS_DataRequest_Y_AS_RowRequest_DevuelvenLoEnviado()
        {
            Ingresar();
            Assert.Equal(new object[] { "a", 1 }, pledu.AS_DataRequest("p", new object[] { "a", 1 }));
            Assert.Equal(new object[] { "" }, pledu.AS_DataRequest("p", DBNull.Value));
            Assert.Equal(new object[] { 7, "fila" }, pledu.AS_RowRequest("p", new object[] { 7, "fila" }, 0, ref owner));
        }

        [Fact]
        public void ErrorDelServidor_LlegaComoCOMExceptionConSuMensaje()
        {
            // No Ingresar here, so the server's "not logged in" fault is expected to surface as a
            // COMException that carries its message.
            var ex = Assert.Throws<COMException>(() => Sql("select 1"));
            Assert.Contains("la sesión no ha ingresado", ex.Message);
        }

        [Fact]
        public void SesionPerdida_SeAbreDeNuevoYReingresa()
        {
            Ingresar();
            Sql("create table reconexion(a int)");
            Sql("insert into reconexion values (1)");
            ReiniciarServidor();
            int recs;
            object parametros = DBNull.Value;
            // The read is expected to succeed after the restart because the client reopens the
            // session and logs in again. The row survives because the database belongs to the
            // process, not to the host.
            Assert.Equal(1, ((object[])pledu.AS_GetRecords("reconexion", -1, out recs, 0, "", ref parametros, ref owner)).Length);
            // Una escritura sin respuesta no se envía de nuevo: se abre la sesión y se informa el error.
            object datos;
            string error;
            ReiniciarServidor();
            Assert.Throws<COMException>(() => pledu.EjecutarSQL(new object[] { "insert into reconexion values (2)" }, out datos, out error));
            ReiniciarServidor();
            Assert.Throws<COMException>(() => pledu.AS_ApplyUpdates("reconexion", new object[] { new object[] { 3 } }, 0, out recs, ref owner));
            // Only the first row is left, which shows that neither failed write took effect.
            Assert.Equal(new object[] { new object[] { 1 } }, Sql("select * from reconexion"));
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Ingresar();
            pledu.Dispose();
            // Once the client is disposed, every later call is expected to throw a COMException.
            Assert.Throws<COMException>(() => pledu.BuscarFechaServidor());
        }
    }
}
