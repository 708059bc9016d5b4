// The Delphi client's part: creates KNmPledu (as the client does through COM), logs in,
// asks the server's date and runs each sql given.
using System;
using System.Linq;
using KNmPleduBD;

namespace Cliente
{
    public static class Program
    {
        /// <summary>
        /// args[0] and args[1] go to Set_Appserver and args[2] and args[3] to ProgramLogin, and
        /// every argument from the fifth on is run as one SQL statement. Fewer than four arguments
        /// throw IndexOutOfRangeException.
        /// </summary>
        public static void Main(string[] args)
        {
            var pledu = new KNmPledu();
            pledu.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int resultado = pledu.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: {0} datos: {1} error: {2}", resultado, string.Join(", ", (object[])datos), error);
            // Only a result of 0 counts as a successful login, so any other result skips the date
            // and the queries.
            if (resultado == 0)
            {
                Console.WriteLine("BuscarFechaServidor: {0}", pledu.BuscarFechaServidor());
                foreach (string sql in args.Skip(4))
                {
                    resultado = pledu.EjecutarSQL(new object[] { sql }, out datos, out error);
                    Console.WriteLine("EjecutarSQL({0}): {1} error: {2}", sql, resultado, error);
                    // datos holds one object[] per row, with the row's column values, so a
                    // statement that returns no rows prints only its result line.
                    foreach (object[] fila in (object[])datos)
                    {
                        Console.WriteLine("  " + string.Join(" | ", fila));
                    }
                }
            }
            pledu.Dispose();
        }
    }
}
