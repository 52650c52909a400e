// Stand-in for the application server: it hosts the contract ServiceReference.IKNmSwiftWCF on
// net.tcp and computes each answer from the call's input. It runs no SQL and holds no data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmSwiftBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppService : IKNmSwiftWCF
    {
        private bool loggedIn;
        private readonly SortedSet<string> providers = new SortedSet<string>();

        public static ServiceHost Open(int port, string name, Type service = null)
        {
            var host = new ServiceHost(service ?? typeof(AppService));
            host.AddServiceEndpoint(typeof(IKNmSwiftWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/" + name);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
            string name = args.Length > 1 ? args[1] : "KNmSwiftWCF";
            ServiceHost host = Open(port, name);
            Console.WriteLine("Stand-in application server at net.tcp://localhost:" + port + "/" + name + "; Enter stops it");
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            host.Close();
        }

        private static string Show(object value)
        {
            var items = value as object[];
            return items == null ? Convert.ToString(value) : "[" + string.Join(", ", items.Select(item => item is string ? "\"" + item + "\"" : Show(item))) + "]";
        }

        private static byte[] Packet(params object[] values)
        {
            return Encoding.UTF8.GetBytes(string.Join("|", values.Select(Show)));
        }

        private static void Log(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
        }

        private void Call(string operation, params object[] args)
        {
            Log(operation, args);
            if (!loggedIn)
            {
                throw new FaultException("This session has not logged in");
            }
        }

        private void Use(string operation, string provider, params object[] args)
        {
            Call(operation, new object[] { provider }.Concat(args).ToArray());
            providers.Add(provider);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            string user = Convert.ToString(pDataIN?.FirstOrDefault());
            if (user == "")
            {
                pDataOUT = null;
                pStError = "No user was given";
                return 1;
            }
            loggedIn = true;
            pDataOUT = new object[] { user, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int GenericMethod(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("GenericMethod", (object)pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            string sql = Convert.ToString(pDataIN.FirstOrDefault());
            if (sql == "")
            {
                pDataOUT = null;
                pStError = "No SQL text was given";
                return 1;
            }
            pDataOUT = new object[] { sql, Show(pDataIN.Skip(1).ToArray()) };
            pStError = "";
            return 0;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)(pStParams + "/" + program)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Use("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            return Packet(ProviderName, CommandText, Params);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Use("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Use("AS_DataRequest", ProviderName, (object)Data);
            return Packet((object)Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Use("AS_GetParams", ProviderName, OwnerData);
            return Packet(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Use("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Packet(ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Use("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }
    }
}
