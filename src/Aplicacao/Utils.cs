using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace ZenroRix.Aplicacao
{
    public static class Utils
    {
        /// <summary>
        /// Hardware address of the first network interface that has one (interfaces that are up
        /// first, loopback left out), as "AA:BB:CC:DD:EE:FF". "" when none can be read.
        /// </summary>
        public static string GetMacAddress()
        {
            string _ret = "";
            try
            {
                var nic = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length > 0)
                    .OrderByDescending(n => n.OperationalStatus == OperationalStatus.Up)
                    .FirstOrDefault();
                if (nic != null)
                {
                    _ret = string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
                }
            }
            catch (Exception ex) { }

            return _ret;
        }

        /// <summary>
        /// Initials for the avatar badge: first letters of the first and last words
        /// ("JOAO DA SILVA" gives "JS"), the first two letters of a single word, "" for no name.
        /// </summary>
        public static string TwoLetters(string nome)
        {
            string[] partes = Funcoes.Get_Str(nome).Trim().ToUpper().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (partes.Length == 0) return "";
            if (partes.Length == 1) return partes[0].Substring(0, Math.Min(2, partes[0].Length));
            return partes[0].Substring(0, 1) + partes[partes.Length - 1].Substring(0, 1);
        }

        /// <summary>
        /// Age of a date in words: "agora", "há 5 minutos", "há 1 hora", "há 3 dias", "há 2 meses",
        /// "há 1 ano"; a date still to come gives "em 3 dias".
        /// </summary>
        public static string PastTime(DateTime data)
        {
            TimeSpan t = DateTime.Now - data;
            string sPrefixo = "há ";
            if (t < TimeSpan.Zero)
            {
                t = t.Negate();
                sPrefixo = "em ";
            }

            if (t.TotalMinutes < 1) return "agora";
            if (t.TotalHours < 1) return sPrefixo + Quantos((int)t.TotalMinutes, "minuto", "minutos");
            if (t.TotalDays < 1) return sPrefixo + Quantos((int)t.TotalHours, "hora", "horas");
            if (t.TotalDays < 30) return sPrefixo + Quantos((int)t.TotalDays, "dia", "dias");
            if (t.TotalDays < 365) return sPrefixo + Quantos((int)(t.TotalDays / 30), "mês", "meses");
            return sPrefixo + Quantos((int)(t.TotalDays / 365), "ano", "anos");
        }

        private static string Quantos(int n, string singular, string plural)
        {
            return n + " " + (n == 1 ? singular : plural);
        }

        /// <summary>
        /// Reads the body of the server's "query" answer: a JSON array of rows, each an object of
        /// column name and value, e.g. [{"SMTP_SERVER":"127.0.0.1","SMTP_PORT":2525}]. An object that
        /// wraps the array is accepted (its first array is taken). Columns are of type object and
        /// hold the values as sent (text, long, double, bool; dates stay text); JSON null is
        /// DBNull, and a nested object or array is kept as its JSON text. Anything else, or a body
        /// that is not JSON, gives an empty table.
        /// </summary>
        public static DataTable JsonToDataTable(string json)
        {
            DataTable _dt = new DataTable();
            try
            {
                if (Funcoes.Vazio(json)) return _dt;

                JToken token;
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    token = JToken.ReadFrom(reader);
                }
                if (token is JObject obj)
                {
                    token = obj.Properties().Select(p => p.Value).FirstOrDefault(v => v is JArray);
                }
                if (token is not JArray rows) return _dt;

                var linhas = rows.OfType<JObject>().ToList();
                foreach (var linha in linhas)
                    foreach (var p in linha.Properties())
                        if (!_dt.Columns.Contains(p.Name)) _dt.Columns.Add(p.Name, typeof(object));

                foreach (var linha in linhas)
                {
                    DataRow dr = _dt.NewRow();
                    foreach (var p in linha.Properties())
                    {
                        object v = p.Value is JValue jv ? jv.Value : p.Value.ToString(Formatting.None);
                        dr[p.Name] = v ?? DBNull.Value;
                    }
                    _dt.Rows.Add(dr);
                }
            }
            catch (Exception ex) { }

            return _dt;
        }

        /// <summary>
        /// One T per row. Each settable property takes the column of the same name (any case);
        /// columns T lacks and null values are skipped, and a value that will not convert leaves
        /// the property as it was. Text goes to string properties in the current culture (as the
        /// app reads numbers back with Funcoes.Get_Number); text goes to numbers in the invariant
        /// culture, as the server sends them.
        /// </summary>
        public static List<T> DatatableToList<T>(DataTable dt) where T : new()
        {
            List<T> _ret = new List<T>();
            if (dt == null) return _ret;

            var colunas = new Dictionary<string, DataColumn>(StringComparer.OrdinalIgnoreCase);
            foreach (DataColumn c in dt.Columns) colunas.TryAdd(c.ColumnName, c);

            var props = typeof(T).GetProperties()
                .Where(p => p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && colunas.ContainsKey(p.Name))
                .ToList();

            foreach (DataRow row in dt.Rows)
            {
                T item = new T();
                foreach (var p in props)
                {
                    object v = row[colunas[p.Name]];
                    if (v == null || v == DBNull.Value) continue;
                    try
                    {
                        Type tipo = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                        if (!tipo.IsInstanceOfType(v))
                        {
                            if (tipo == typeof(string))
                                v = Convert.ToString(v, CultureInfo.CurrentCulture);
                            else
                                v = Convert.ChangeType(v, tipo, tipo == typeof(DateTime) ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
                        }
                        p.SetValue(item, v);
                    }
                    catch (Exception ex) { }
                }
                _ret.Add(item);
            }

            return _ret;
        }

        public static ObservableCollection<T> ToObservableCollection<T>(IEnumerable<T> lista)
        {
            return new ObservableCollection<T>(lista);
        }

        /// <summary>
        /// Downloads an image and returns its bytes as base64; null when the download fails.
        /// </summary>
        public static async Task<string> ImageUrlToBase64(string url)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    byte[] bytes = await client.GetByteArrayAsync(url);
                    return Convert.ToBase64String(bytes);
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static void SetCursorToEnd(Entry entry)
        {
            try
            {
                entry.CursorPosition = Funcoes.Get_Str(entry.Text).Length;
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Keeps the entry's text in the mask while it changes, whether typed or set by code.
        /// Masks: "integer" (digits only), "currency" and "percent" (number with two decimals in the
        /// current culture, "1.234,56" under pt-BR, read back with Funcoes.Get_Number), or a pattern
        /// where each X takes a digit and any other character is put in as it is
        /// ("XX.XXX.XXX/XXXX-XX", "(XX) X XXXX.XXXX", "XXXXX-XXX"). Calling it again on the same
        /// entry replaces the earlier mask. The third argument is passed empty by every caller
        /// and is not used.
        /// </summary>
        public static void AddMask(Entry entry, string mask, string complemento = "")
        {
            try
            {
                foreach (var b in entry.Behaviors.OfType<Mascara>().ToList())
                    entry.Behaviors.Remove(b);
                entry.Behaviors.Add(new Mascara(mask));
            }
            catch (Exception ex) { }
        }

        private class Mascara : Behavior<Entry>
        {
            private readonly string mask;

            public Mascara(string mask)
            {
                this.mask = mask;
            }

            protected override void OnAttachedTo(Entry entry)
            {
                base.OnAttachedTo(entry);
                entry.TextChanged += Aplicar;
            }

            protected override void OnDetachingFrom(Entry entry)
            {
                entry.TextChanged -= Aplicar;
                base.OnDetachingFrom(entry);
            }

            private void Aplicar(object sender, TextChangedEventArgs e)
            {
                try
                {
                    string novo = Mascarar(e.NewTextValue, e.OldTextValue, mask);
                    if (novo != e.NewTextValue) ((Entry)sender).Text = novo;
                }
                catch (Exception ex) { }
            }
        }

        private static string Mascarar(string texto, string anterior, string mask)
        {
            if (string.IsNullOrEmpty(texto)) return texto;

            string digitos = new string(texto.Where(char.IsDigit).ToArray());
            string sinal = texto.TrimStart().StartsWith("-") ? "-" : "";

            switch (mask)
            {
                case "integer":
                    return sinal + digitos;

                case "currency":
                case "percent":
                    if (digitos == "") return sinal;
                    decimal valor = decimal.Parse(digitos, CultureInfo.InvariantCulture);
                    // Typing fills from the cents: "5" gives "0,05", then "0,053" gives "0,53".
                    // A whole number put over an existing value ("1" set by code) keeps its value.
                    if (texto.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) || Funcoes.Vazio(anterior))
                        valor = valor / 100;
                    return (sinal == "-" ? -valor : valor).ToString("N2", CultureInfo.CurrentCulture);

                default:
                    string r = "";
                    int i = 0;
                    foreach (char c in mask)
                    {
                        if (i >= digitos.Length) break;
                        r += c == 'X' ? digitos[i++] : c;
                    }
                    return r;
            }
        }
    }
}
