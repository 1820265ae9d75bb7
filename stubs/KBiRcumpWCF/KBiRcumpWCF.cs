// Stand-in for the Kactus app server's IKBiRcumpWCF service, which can't be had here. It keeps the data
// packets that AS_ApplyUpdates stores in memory, and answers every other call from its arguments and
// from the session's user, company and program. Usage: mono KBiRcumpWCF.exe [port], 8523 by default.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using KBiRcumpBD.ServiceReference;

namespace KBiRcumpWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KBiRcumpWCF : IKBiRcumpWCF
    {
        private static readonly ConcurrentDictionary<string, object> packets = new ConcurrentDictionary<string, object>();

        private string user, company, program;

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(KBiRcumpWCF));
            host.AddServiceEndpoint(typeof(IKBiRcumpWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KBiRcumpWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost host = Open(port);
            Console.WriteLine("KBiRcumpWCF listening on net.tcp://localhost:{0}/KBiRcumpWCF; Enter stops it", port);
            if (Console.ReadLine() == null)
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            host.Close();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            OwnerData = string.Join(",", Params);
            return Packet(ProviderName);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return ProviderName + "[" + string.Join(",", Data.Select(value => "'" + value + "'")) + "]";
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", packets.Keys.OrderBy(name => name));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return ((byte[])Packet(ProviderName)).Length;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            OwnerData = RequestType;
            return ProviderName + "/" + Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = CommandText + " " + Params;
            OwnerData = ProviderName;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "Usuario no valido";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { user, company, program }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Codigo de programa vacio");
            program = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (string.IsNullOrEmpty(pDataIN[0] as string))
                throw new FaultException("Texto SQL vacio");
            pDataOUT = new object[] { user, company, pDataIN[0] };
            pStError = "";
            return 0;
        }

        private static object Packet(string ProviderName)
        {
            object packet;
            if (!packets.TryGetValue(ProviderName, out packet))
                throw new FaultException("Proveedor sin datos: " + ProviderName);
            return packet;
        }
    }
}
