// Plays the desktop application's part: it uses KNmSwift through its two COM interfaces.
// Arguments: server address (net.tcp://localhost:8731), service name, user, password.
using System;
using System.Text;
using KNmSwiftBD;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Formats an array as its items joined by commas inside brackets, and any other value
        /// through Convert.ToString, so the login output prints on one line.
        /// </summary>
        private static string Show(object value)
        {
            var items = value as object[];
            return items == null ? Convert.ToString(value) : "[" + string.Join(", ", items) + "]";
        }

        /// <summary>
        /// Expects four arguments in the order server address, service name, user, password. The
        /// login code becomes the exit code, so 0 means the login worked, and the date and dataset
        /// calls run only then.
        /// </summary>
        public static int Main(string[] args)
        {
            var swift = new KNmSwift();
            IKNmSwift app = swift;
            Midas.IAppServer appServer = swift;

            app.Set_Appserver(args[0], args[1]);
            object loginOut;
            string loginError;
            int code = app.ProgramLogin(new object[] { args[2], args[3] }, out loginOut, out loginError);
            Console.WriteLine("ProgramLogin: " + code + " " + Show(loginOut) + " " + loginError);
            if (code == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + app.BuscarFechaServidor());

                object parameters = DBNull.Value;
                object ownerData = null;
                int recsOut;
                object packet = appServer.AS_GetRecords("dspClientes", 10, out recsOut, 0, "SELECT * FROM CLIENTES", ref parameters, ref ownerData);
                // The cast assumes the packet comes back as a byte array, which this host prints
                // as UTF-8 text.
                Console.WriteLine("AS_GetRecords: " + recsOut + " records, packet " + Encoding.UTF8.GetString((byte[])packet));
            }
            swift.Dispose();
            return code;
        }
    }
}
