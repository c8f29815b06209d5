// Does what a COM client does with KAcActivBD: creates KAcActiv, connects, logs in and calls it.
// Run: mono KAcActivClient.exe HOST PORT USER PASSWORD
using System;
using KAcActivBD;

class Program
{
    /// <summary>
    /// Formats nested object arrays recursively, so {1, {"a", 2}} prints as "[1, [a, 2]]". Any
    /// other value goes through Convert.ToString, which turns null and DBNull into "".
    /// </summary>
    static string Show(object value)
    {
        return value is object[] items ? "[" + string.Join(", ", Array.ConvertAll(items, Show)) + "]" : Convert.ToString(value);
    }

    static int Main(string[] args)
    {
        // Disposing ends the client's use of the object; the tests show that calls made after
        // Dispose raise COMExceptions.
        using (var kactiv = new KAcActiv())
        {
            // Host and port are passed as strings straight from the command line. Fewer than four
            // arguments makes the args indexing throw before anything is sent.
            kactiv.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // A nonzero result means the login failed and error holds the server's reason. The
            // program stops with exit code 1 before making any call that needs a session.
            if (kactiv.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) != 0)
            {
                Console.WriteLine("ProgramLogin: " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + Show(dataOut));

            // The company is set before Generic because Generic's output starts with the company
            // assigned to this session.
            kactiv.AsignaEmpresa(new object[] { "EMPRESA1" });
            int result = kactiv.Generic(new object[] { "consulta", 1 }, out dataOut);
            Console.WriteLine("Generic: " + result + " " + Show(dataOut));

            int errorCount;
            // ownerData starts as null and is passed by ref to both AS_ calls, so whatever
            // AS_ApplyUpdates leaves in it is sent to AS_GetRecords.
            object ownerData = null;
            object rows = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
            object updates = kactiv.AS_ApplyUpdates("empleados", rows, 0, out errorCount, ref ownerData);
            // Without this check Show would print an empty string for DBNull, and it would look
            // the same as an empty result.
            Console.WriteLine("AS_ApplyUpdates: " + (updates is DBNull ? "DBNull" : Show(updates)) + ", errors " + errorCount);

            int recsOut;
            object parameters = DBNull.Value;
            // A count of -1 asks for every stored row, as the tests show.
            object records = kactiv.AS_GetRecords("empleados", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " " + Show(records));

            Console.WriteLine("BuscarFechaServidor: " + kactiv.BuscarFechaServidor());

            result = kactiv.EjecutarSQL(new object[] { "UPDATE empleados SET activo = 1" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + result + " " + Show(dataOut) + " " + error);
        }
        return 0;
    }
}
