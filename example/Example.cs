/*
 * Connects a KNmRprce to the application server given on the command line and logs in. It then
 * stores every argument after the fourth as newline-separated rows under the provider "Rows",
 * reads all of them back, and prints them with the server's date.
 */
using System;
using System.Linq;
using System.Text;
using KNmRprceBD;

namespace Example
{
    /// <summary>
    /// Plays the desktop client's part: Example.exe HOST:PORT NAME USER PASSWORD [ROW...]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            var server = new KNmRprce();
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            // ProgramLogin gives 0 when no server answers and 1 when the login is refused, with
            // the reason in error; only 2 goes on.
            if (login == 0 || login == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("Logged in as " + ((object[])dataOut)[0]);

            int errorCount;
            object ownerData = null;
            server.AS_ApplyUpdates("Rows", Encoding.UTF8.GetBytes(string.Join("\n", args.Skip(4))), 0, out errorCount, ref ownerData);
            int recsOut;
            object parameters = DBNull.Value;
            // A count of -1 asks for every stored row.
            var packet = (byte[])server.AS_GetRecords("Rows", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine(recsOut + " rows:");
            Console.WriteLine(Encoding.UTF8.GetString(packet));
            Console.WriteLine("Server date: " + server.BuscarFechaServidor());
            server.Dispose();
            return 0;
        }
    }
}
