// Stand-in for the application server that KNmRprce calls, a whole business back end that can't
// be had here. It serves the contract of src/ServiceReference over net.tcp, keeps everything in
// memory and computes each answer from its input. Data packets are byte[] of UTF-8 text, one row
// a line, and lists are comma-separated strings, because Mono's WCF can't carry arrays in an
// object slot.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmRprceBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();
        static readonly Dictionary<string, object> ProviderParams = new Dictionary<string, object>();
        string user;
        object company;

        public static ServiceHost Host(int port, string name)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/" + name);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Host(int.Parse(args[0]), args[1]);
            Console.WriteLine("Listening at net.tcp://localhost:" + args[0] + "/" + args[1] + " (Ctrl+C stops)");
            Thread.Sleep(Timeout.Infinite);
        }

        void Call(string operation, object input)
        {
            Console.WriteLine(operation + " " + input);
            if (user == null)
                throw new FaultException(operation + ": the session has not logged in");
        }

        static List<string> Rows(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + pDataIN[0]);
            pDataOUT = null;
            if (string.IsNullOrEmpty((string)pDataIN[0]) || string.IsNullOrEmpty((string)pDataIN[1]))
            {
                pStError = "Login refused: user and password are required";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 2;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName);
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName))
                    Providers[ProviderName] = new List<string>();
                Providers[ProviderName].AddRange(Rows(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName);
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName))
                    throw new FaultException("Unknown provider " + ProviderName);
                var rows = Count == -1 ? Providers[ProviderName] : Providers[ProviderName].Take(Count).ToList();
                RecsOut = rows.Count;
                return Encoding.UTF8.GetBytes(string.Join("\n", rows));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames", "");
            lock (Providers)
                return string.Join(",", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            lock (ProviderParams)
                return ProviderParams.ContainsKey(ProviderName) ? ProviderParams[ProviderName] : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName);
            lock (ProviderParams)
                ProviderParams[ProviderName] = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN.Length);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", string.Join(",", pArrPrograma));
            pDataOUT = pArrPrograma.Select(code => (object)(code + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN[0]);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN[0]);
            pDataOUT = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "EjecutarSQL: the statement is empty";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0], company };
            pStError = "";
            return 0;
        }

        public int PNmDiasTrabajados(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("PNmDiasTrabajados", pDataIn[0] + " - " + pDataIn[1]);
            pDataOut = null;
            var from = (DateTime)pDataIn[0];
            var to = (DateTime)pDataIn[1];
            if (to < from)
            {
                pStError = "PNmDiasTrabajados: the end date is before the start date";
                return 1;
            }
            pDataOut = new object[] { (to.Date - from.Date).Days + 1 };
            pStError = "";
            return 0;
        }
    }
}
