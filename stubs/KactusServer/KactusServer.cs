// Stand-in for the Kactus application server, the whole program that KNmKsedeBD talks to and
// that can't be had here: it hosts IKactusWcfService over net.tcp and computes each answer from
// the call's input (MIDAS packets in memory, SQL on an in-memory SQLite database).
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmKsedeBD.ServiceReference;
using Mono.Data.Sqlite;


namespace KactusServer
{
    // Under Mono a FaultException reaches the client with its own message only with exception details on.
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class KactusService : IKactusWcfService
    {
        private static readonly SqliteConnection g_db = new SqliteConnection("Data Source=:memory:");
        private string g_usuario;
        private string g_empresa;
        private Dictionary<string, List<byte[]>> g_paquetes = new Dictionary<string, List<byte[]>>();
        private Dictionary<string, string> g_comandos = new Dictionary<string, string>();

        public static void Main(string[] args)
        {
            AbrirHost(int.Parse(args[0]));
            Console.WriteLine("Servidor Kactus (sustituto) escuchando en net.tcp://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost AbrirHost(int pPuerto)
        {
            var host = new ServiceHost(typeof(KactusService));
            host.AddServiceEndpoint(typeof(IKactusWcfService), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + pPuerto + "/");
            host.Open();
            return host;
        }

        private void Registrar(string pOperacion, object pEntrada)
        {
            Console.WriteLine(pOperacion + ": " + (pEntrada is object[] ? string.Join(", ", (object[])pEntrada) : pEntrada));
            if (g_usuario == null)
            {
                throw new FaultException("Debe iniciar sesión (ProgramLogin) antes de llamar a " + pOperacion);
            }
        }

        private static int Ejecutar(string pSql, List<object> pFilas)
        {
            lock (g_db)
            {
                if (g_db.State != System.Data.ConnectionState.Open) g_db.Open();
                using (var cmd = new SqliteCommand(pSql, g_db))
                using (var lector = cmd.ExecuteReader())
                {
                    while (lector.Read())
                    {
                        var fila = new object[lector.FieldCount];
                        lector.GetValues(fila);
                        pFilas.Add(fila.Select(v => v is DBNull ? null : v).ToArray());
                    }
                    return lector.RecordsAffected;
                }
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            Console.WriteLine("ProgramLogin: " + usuario);
            pDataOUT = null;
            pStError = "";
            if (usuario == "")
            {
                pStError = "Usuario no informado, no es posible iniciar sesión";
                return 1;
            }
            g_usuario = usuario;
            pDataOUT = new object[] { usuario, DateTime.Now };
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
            g_empresa = Convert.ToString(pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
            pDataOUT = new object[] { g_usuario, g_empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
            Console.WriteLine("El usuario " + g_usuario + " salió del programa " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma);
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            foreach (object item in pDataIN)
            {
                Console.WriteLine("RMT: " + item);
            }
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN);
            var filas = new List<object>();
            pDataOUT = null;
            pStError = "";
            try
            {
                Ejecutar(Convert.ToString(pDataIN[0]), filas);
            }
            catch (SqliteException hSE)
            {
                pStError = hSE.Message;
                return 1;
            }
            pDataOUT = filas.ToArray();
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName);
            if (!g_paquetes.ContainsKey(ProviderName)) g_paquetes[ProviderName] = new List<byte[]>();
            g_paquetes[ProviderName].Add((byte[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName);
            g_comandos[ProviderName] = CommandText;
            List<byte[]> paquetes;
            if (!g_paquetes.TryGetValue(ProviderName, out paquetes)) paquetes = new List<byte[]>();
            var leidos = Count == -1 ? paquetes : paquetes.Take(Count).ToList();
            RecsOut = leidos.Count;
            return leidos.SelectMany(p => p).ToArray();
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames", "");
            return string.Join(",", g_paquetes.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName);
            string comando;
            g_comandos.TryGetValue(ProviderName, out comando);
            return comando;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName);
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName);
            return Data.Length;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", CommandText);
            OwnerData = Ejecutar(CommandText, new List<object>());
        }
    }
}
