// Stand-in for the application server: it hosts the library's own IKNmPadefWCF contract on localhost,
// keeps a session's login and a few in-memory MIDAS providers, and answers from what it is sent.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KNmPadefBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmPadefWCF
    {
        private string usuario;
        private string codProg;
        private string empresa;
        private readonly Dictionary<string, byte[]> providers = new Dictionary<string, byte[]>
        {
            { "dspEmpleados", new byte[] { 1, 2, 3 } },
            { "dspEmpresas", new byte[] { 4, 5 } }
        };

        /// <summary>
        /// Hosts the service at the address that ServiceWrapper builds for this port.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKNmPadefWCF), new NetTcpBinding(SecurityMode.None),
                string.Format("net.tcp://localhost:{0}/{1}", port, typeof(IKNmPadefWCF).Name));
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            using (ServiceHost host = Open(port))
            {
                Console.WriteLine("Stand-in application server listening on net.tcp://localhost:{0}/{1}", port, typeof(IKNmPadefWCF).Name);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }

        private void RequireLogin()
        {
            if (usuario == null)
                throw new FaultException("No login was accepted in this session");
        }

        private byte[] Provider(string ProviderName)
        {
            RequireLogin();
            byte[] packet;
            if (!providers.TryGetValue(ProviderName, out packet))
                throw new FaultException("Unknown provider: " + ProviderName);
            return packet;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string password = pDataIN != null && pDataIN.Length > 1 ? pDataIN[1] as string : null;
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
            {
                pDataOUT = new object[0];
                pStError = "User and password are required";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            RequireLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            codProg = pStCodProg;
            Console.WriteLine("ActualizarSalidas {0}: {1}", usuario, codProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = string.Format("{0}/{1}/{2}.exe", pStParams, pStTipUsua, pArrPrograma[i]);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            empresa = string.Join(",", pDataIN);
            Console.WriteLine("AsignaEmpresa {0}: {1}", usuario, empresa);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RequireLogin();
            string sql = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            pDataOUT = new object[] { sql };
            if (string.IsNullOrEmpty(sql))
            {
                pStError = "Empty statement";
                return 1;
            }
            pStError = "";
            return 0;
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            return string.Join(",", providers.Keys);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            byte[] packet = Provider(ProviderName);
            RecsOut = packet.Length;
            OwnerData = string.Join(",", Params);
            return packet;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider(ProviderName);
            providers[ProviderName] = (byte[])Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Provider(ProviderName);
            return ProviderName + ":" + string.Join(",", Data);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Provider(ProviderName);
            return ProviderName + ":" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Provider(ProviderName);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider(ProviderName);
            OwnerData = ProviderName + ":" + CommandText + ":" + Params;
        }
    }
}
