// Stand-in for the application service: answers each ILiquidationWcf call from what it is given,
// with rows kept in memory per company and provider, shared by all sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using Liquidation.ServiceReference;

namespace LiquidationService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class LiquidationWcf : ILiquidationWcf
    {
        private static readonly Dictionary<string, Dictionary<string, List<object[]>>> data =
            new Dictionary<string, Dictionary<string, List<object[]>>>();

        /// <summary>Every program code given to ActualizarSalidas.</summary>
        public static readonly List<string> Exits = new List<string>();

        /// <summary>How many logins the service has accepted.</summary>
        public static int Logins;

        private string user;
        private string company = "";

        private void CheckLogin()
        {
            if (user == null)
            {
                throw new FaultException("La sesión no ha ingresado: llame primero a ProgramLogin");
            }
        }

        /// <summary>The session company's providers, after the login check.</summary>
        private Dictionary<string, List<object[]>> Providers()
        {
            CheckLogin();
            lock (data)
            {
                if (!data.ContainsKey(company))
                {
                    data[company] = new Dictionary<string, List<object[]>>();
                }
                return data[company];
            }
        }

        /// <summary>The provider's rows, or null when it was never written to.</summary>
        private List<object[]> Find(string providerName)
        {
            List<object[]> rows;
            return Providers().TryGetValue(providerName, out rows) ? rows : null;
        }

        private List<object[]> Written(string providerName)
        {
            List<object[]> rows = Find(providerName);
            if (rows == null)
            {
                throw new FaultException("El proveedor " + providerName + " no tiene datos");
            }
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object[] delta = (object[])Delta;
            lock (data)
            {
                List<object[]> rows = Find(ProviderName) ?? (Providers()[ProviderName] = new List<object[]>());
                rows.AddRange(delta.OfType<object[]>());
            }
            object[] rejected = delta.Where(item => !(item is object[])).ToArray();
            ErrorCount = rejected.Length;
            return rejected.Length == 0 ? null : rejected;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            IEnumerable<object[]> rows = Written(ProviderName);
            object key = Params != null && Params.Length > 0 ? Params[0] : null;
            if (!string.IsNullOrEmpty(Convert.ToString(key)))
            {
                rows = rows.Where(row => Equals(row[0], key));
            }
            object[] records = (Count >= 0 ? rows.Take(Count) : rows).ToArray<object>();
            RecsOut = records.Length;
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", Providers().Keys.OrderBy(name => name));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            List<object[]> rows = Find(ProviderName);
            return rows == null ? 0 : rows.Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return (Find(ProviderName) ?? new List<object[]>()).FirstOrDefault(row => Equals(row[0], Row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Written(ProviderName).Clear();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string login = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = null;
            if (login == "")
            {
                pStError = "Usuario no informado";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user };
            pStError = "";
            Interlocked.Increment(ref Logins);
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            lock (Exits)
            {
                Exits.Add(pStCodProg);
            }
            Console.WriteLine("Salida: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(code => (object)(code + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            Match select = Regex.Match(Convert.ToString(pDataIN[0]), @"^SELECT \* FROM (\w+)$", RegexOptions.IgnoreCase);
            pDataOUT = null;
            pStError = "";
            if (!select.Success)
            {
                pStError = "Sentencia no admitida: " + pDataIN[0];
                return 1;
            }
            pDataOUT = (Find(select.Groups[1].Value) ?? new List<object[]>()).ToArray<object>();
            return 0;
        }
    }
}
