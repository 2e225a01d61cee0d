// Does what the Delphi client does through COM: mono Example.exe HOST PORT USER PASSWORD COMPANY
using System;
using System.Text;
using KNmKsedeBD;


namespace Example
{
    /// <summary>
    /// Each step prints its result. Set_Appserver runs before login, and login runs before the
    /// other calls because the server rejects calls made before it. AsignaEmpresa runs before
    /// Generic so that the company is already set.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = new KNmKsede();
            server.Set_Appserver(args[0], args[1]);
            // prms and ownerData are passed by ref to the AS_ calls below, so each call sees
            // whatever the previous one left in them; prms starts as DBNull.Value.
            object dataOut, ownerData = null, prms = DBNull.Value;
            string error;
            // A result of 1 means the login failed and error holds the reason, for example an
            // empty user name; the program then exits with code 1 without making any other call.
            if (server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine("ProgramLogin: " + error);
                return 1;
            }
            // On success dataOut is an object[]; KactusService fills it with the user name and the
            // server time.
            Console.WriteLine("ProgramLogin: " + string.Join(", ", (object[])dataOut));
            server.AsignaEmpresa(new object[] { args[4] });
            // KactusService returns the input length, 2 here, and puts the user and the company
            // set just above in front of the input in dataOut.
            Console.WriteLine("Generic: " + server.Generic(new object[] { "NOMINA", 2026 }, out dataOut) + " -> " + string.Join(", ", (object[])dataOut));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            server.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "/e", "A", args[2], out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + string.Join("; ", (object[])dataOut));
            Console.WriteLine("GenerarRMT: " + server.GenerarRMT(new object[] { "RMT01", "RMT02" }));
            // The three statements run in order in one session: create the table if it is absent,
            // add two rows, then read them back.
            foreach (string sql in new[] { "CREATE TABLE IF NOT EXISTS empleado (cod INTEGER, nom TEXT)", "INSERT INTO empleado VALUES (1, 'Ana'), (2, 'Luis')", "SELECT cod, nom FROM empleado" })
            {
                Console.WriteLine("EjecutarSQL: " + server.EjecutarSQL(new object[] { sql }, out dataOut, out error) + " " + error);
            }
            // dataOut holds only the rows of the last statement, the SELECT, since each
            // EjecutarSQL call overwrites it; each row is an object[] of column values.
            foreach (object[] row in (object[])dataOut)
            {
                Console.WriteLine("  " + string.Join(", ", row));
            }
            int errorCount, recsOut;
            Console.WriteLine("AS_ApplyUpdates: " + server.AS_ApplyUpdates("dspEmpleado", Encoding.UTF8.GetBytes("Ana;Luis"), -1, out errorCount, ref ownerData) + " errores " + errorCount);
            // With KactusService the packet is every delta applied to that provider, joined in
            // order, and recsOut counts the deltas, so Count -1 returns the "Ana;Luis" bytes sent
            // just above.
            byte[] packet = (byte[])server.AS_GetRecords("dspEmpleado", -1, out recsOut, 0, "SELECT * FROM empleado", ref prms, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " paquete(s): " + Encoding.UTF8.GetString(packet));
            Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
            Console.WriteLine("AS_GetParams: " + server.AS_GetParams("dspEmpleado", ref ownerData));
            Console.WriteLine("AS_RowRequest: " + server.AS_RowRequest("dspEmpleado", "Ana", 0, ref ownerData));
            Console.WriteLine("AS_DataRequest: " + server.AS_DataRequest("dspEmpleado", new object[] { "a", "b" }));
            server.AS_Execute("dspEmpleado", "UPDATE empleado SET nom = upper(nom)", ref prms, ref ownerData);
            // AS_Execute returns nothing; its result comes back in ownerData, which KactusService
            // sets to the affected row count.
            Console.WriteLine("AS_Execute: " + ownerData + " fila(s)");
            server.ActualizarSalidas("NM001");
            Console.WriteLine("ActualizarSalidas: NM001");
            // After Dispose the channel is closed and further calls fail.
            server.Dispose();
            return 0;
        }
    }
}
