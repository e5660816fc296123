/*
 * Runs one client session against a running service whose host:port and user are the first two
 * arguments. It logs in and exits with 1 if the login is refused. Otherwise it picks a company,
 * writes two rows, reads them back through AS_GetRecords and EjecutarSQL, prints the server date,
 * disposes the client and returns 0.
 */
using System;
using Liquidation;

namespace Example
{
    /// <summary>
    /// Does what a COM caller does: Set_Appserver, ProgramLogin, then reads and writes through the
    /// client, printing each answer. Arguments: the service's address (host:port) and a user.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            LiquidationClient client = new LiquidationClient();
            client.Set_Appserver(args[0], "KNmLiqfpWCF");

            object dataOut;
            string error;
            // A nonzero result means the login was refused, and error holds the service's text;
            // the client is still disposed before exiting.
            if (client.ProgramLogin(new object[] { args[1] }, out dataOut, out error) != 0)
            {
                Console.WriteLine("ProgramLogin: " + error);
                client.Dispose();
                return 1;
            }
            Console.WriteLine("ProgramLogin: 0, " + string.Join(",", (object[])dataOut));

            client.AsignaEmpresa(new object[] { "EMPRESA1" });
            Console.WriteLine("AsignaEmpresa: EMPRESA1");

            int errorCount;
            object ownerData = null;
            // Each inner array is one row. The answer holds the items the service rejected, or
            // DBNull when none were, which the print below tells apart.
            object rejected = client.AS_ApplyUpdates("EMPLEADOS", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + errorCount + " errores, " + (rejected is DBNull ? "DBNull" : rejected));

            int recsOut;
            object parameters = DBNull.Value;
            // Count -1 with DBNull parameters is the form the tests use to read every row with no
            // key filter.
            object records = client.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " filas: " + Rows(records));

            object sqlOut;
            int sqlResult = client.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out sqlOut, out error);
            Console.WriteLine("EjecutarSQL: " + sqlResult + ", " + Rows(sqlOut) + error);

            Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());
            client.Dispose();
            return 0;
        }

        private static string Rows(object rows)
        {
            // Expects an array whose rows are themselves arrays; any other shape throws
            // InvalidCastException.
            return string.Join("; ", Array.ConvertAll((object[])rows, row => string.Join(",", (object[])row)));
        }
    }
}
