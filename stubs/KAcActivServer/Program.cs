// Stand-in for the application server that KAcActivBD talks to. The real server is a whole host
// program and is not rebuilt here: this plain stand-in only lets every operation of IKAcActivWCF
// run, answering from what it was sent, with rows kept in memory and no database behind it.
// Start: mono KAcActivServer.exe PORT USER=PASSWORD ...
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KAcActivBD.ServiceReference;
using KactusDiscovery;

namespace KAcActivServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Server : IKAcActivWCF
    {
        static readonly Dictionary<string, string> users = new Dictionary<string, string>();
        // Shared by all sessions of the process.
        static readonly Dictionary<string, List<object[]>> tables = new Dictionary<string, List<object[]>>();
        static readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        string user;
        string company = "";

        static void Main(string[] args)
        {
            foreach (string pair in args.Skip(1))
                users[pair.Split('=')[0]] = pair.Substring(pair.IndexOf('=') + 1);
            string address = "net.tcp://127.0.0.1:" + args[0] + "/IKAcActivWCF";
            var host = new ServiceHost(typeof(Server));
            var endpoint = host.AddServiceEndpoint(typeof(IKAcActivWCF), new NetTcpBinding(SecurityMode.None), address);
            KnownTypesSerializer.ApplyTo(endpoint.Contract);
            host.Open();
            Console.WriteLine("KAcActivServer listening at " + address);
            Thread.Sleep(Timeout.Infinite);
        }

        void Call(string operation, params object[] values)
        {
            Console.WriteLine(string.Join(" ", new object[] { operation, user ?? "-" }.Concat(values)));
            if (user == null)
                throw new FaultException("Sesion no iniciada");
        }

        static List<object[]> Rows(string provider)
        {
            List<object[]> rows;
            if (!tables.TryGetValue(provider, out rows))
                throw new FaultException("Proveedor desconocido: " + provider);
            return rows;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + pDataIN[0]);
            string password;
            if (pDataIN.Length > 1 && users.TryGetValue(pDataIN[0] as string ?? "", out password) && Equals(password, pDataIN[1]))
            {
                user = (string)pDataIN[0];
                pDataOUT = new object[] { user, OperationContext.Current.SessionId };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave no valida";
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName);
            object[] items = (object[])Delta;
            object[] errors = items.Where(item => !(item is object[])).ToArray();
            lock (tables)
            {
                if (!tables.ContainsKey(ProviderName))
                    tables[ProviderName] = new List<object[]>();
                tables[ProviderName].AddRange(items.OfType<object[]>());
            }
            ErrorCount = errors.Length;
            return errors.Length == 0 ? null : errors;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count);
            lock (tables)
            {
                List<object[]> rows = Rows(ProviderName);
                object[] records = rows.Take(Count == -1 ? rows.Count : Count).ToArray<object>();
                RecsOut = records.Length;
                return records;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName);
            lock (tables)
                return Rows(ProviderName).Where(row => Equals(row[0], Data[0])).ToArray<object>();
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (tables)
                return string.Join(",", tables.Where(table => table.Value.Count > 0).Select(table => table.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            object value;
            lock (tables)
                parameters.TryGetValue(ProviderName, out value);
            return value;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row);
            lock (tables)
                return Rows(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText);
            lock (tables)
                parameters[ProviderName] = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic");
            pDataOUT = new object[] { company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pStParams);
            pDataOUT = pArrPrograma.Select(code => (object)(pStParams + "/" + code)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN[0]);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string statement = Convert.ToString(pDataIN[0]);
            Call("EjecutarSQL", statement);
            if (statement == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = new object[] { statement, company };
            pStError = "";
            return 0;
        }
    }
}
