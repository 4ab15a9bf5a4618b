/*
 * Wraps four HTTP calls to PagSeguro web services, along with the classes that their JSON replies
 * deserialize into. CriarSessao reads a session id from an XML reply. The other three take a
 * session id or token as string arguments and place them in the request, so the caller threads
 * values from one call to the next. Each method builds its own HttpClient and returns a value only
 * when the status is successful and the reply has the expected shape. Every exception is
 * swallowed, so any failure surfaces only as an empty string or an empty list, which callers must
 * test before the next step.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ZenroRix.Models
{
    public class PagSeguro
    {
        /// <summary>
        /// Json.NET fills visa from a key of that name, matching without regard to case. Other keys
        /// inside the installments object are ignored.
        /// </summary>
        public class Installment_Visa
        {
            public List<Installment> visa { get; set; }
        }

        /// <summary>
        /// The amounts and the interest flag stay as text, so arithmetic on them needs parsing
        /// first.
        /// </summary>
        public class Installment
        {
            public int quantity { get; set; }
            public string installmentAmount { get; set; }
            public string totalAmount { get; set; }
            public string interestFree { get; set; }
        }

        /// <summary>
        /// error and installments receive the top-level keys of the installments reply, and both
        /// stay null when absent.
        /// </summary>
        public class Installments
        {
            public string error { get; set; }
            public Installment_Visa installments { get; set; }
        }

        /// <summary>
        /// Posts an empty JSON body and parses the reply as XML, taking the id child of every
        /// session element. If several appear, the last wins. A non-success status or no session
        /// element leaves the empty string. Non-XML text makes Parse throw. A session without id
        /// throws a NullReferenceException on .Value. Either way the catch returns whatever _ret
        /// held at that point.
        /// </summary>
        public async Task<string> CriarSessao()
        {

            string _ret = "";
            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri("https://ws.sandbox.pagseguro.uol.com.br/v2/");

                HttpContent contentPost = new StringContent("", Encoding.UTF8, "application/json");

                String endpoint = "sessions?email=merchant@shop.example&token=YOUR_PAGSEGURO_TOKEN";
                HttpResponseMessage responseN = await client.PostAsync(endpoint, contentPost);
                if (responseN.IsSuccessStatusCode)
                {
                    string retorno = await responseN.Content.ReadAsStringAsync();

                    XDocument doc = XDocument.Parse(retorno);

                    IEnumerable<XElement> _responseElem = doc.Descendants("session");

                    foreach (XElement _elem in _responseElem)
                    {
                        _ret = _elem.Element("id").Value;
                    }
                }
            }
            catch (Exception )
            {
            }

            return _ret;

        }

        /// <summary>
        /// Inserts every argument unescaped into a form-urlencoded body, so values must already be
        /// URL-safe, because an &amp; or = would change the fields sent. It posts to cards and
        /// returns the token child of the last card element in the XML reply. A failed status,
        /// unparsable text or a card without token all yield an empty string.
        /// </summary>
        public async Task<string> ObterTokenCartao(string _amount, string _sessionId, string _cardNumber, string _cardBrand, string _cardCvv, string _cardExpirationMonth, string _cardExpirationYear)
        {
            string _ret = "";
            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri("https://df.uol.com.br/v2/");

                String content = $"sessionId={_sessionId}&amount={_amount}&cardNumber={_cardNumber}&cardBrand={_cardBrand}&cardCvv={_cardCvv}&cardExpirationMonth={_cardExpirationMonth}&cardExpirationYear={_cardExpirationYear}";

                HttpContent contentPost = new StringContent(content, Encoding.UTF8, "application/x-www-form-urlencoded");

                String endpoint = "cards";
                HttpResponseMessage responseN = await client.PostAsync(endpoint, contentPost);
                if (responseN.IsSuccessStatusCode)
                {
                    string retorno = await responseN.Content.ReadAsStringAsync();

                    XDocument doc = XDocument.Parse(retorno);

                    IEnumerable<XElement> _responseElem = doc.Descendants("card");

                    foreach (XElement _elem in _responseElem)
                    {
                        _ret = _elem.Element("token").Value;
                    }
                }
            }
            catch (Exception )
            {
            }

            return _ret;
        }

        public class Brand_Brand
        {
            public string name { get; set; }
        }
        public class Brand_Country
        {
            public string isoCode { get; set; }
            public string isoCodeThreeDigits { get; set; }
            public string name { get; set; }
            public string id { get; set; }
        }

        /// <summary>
        /// Every field is a string, so numeric-looking values such as cvvSize and length are not
        /// parsed.
        /// </summary>
        public class Brand_Bin
        {
            public string bin { get; set; }
            public Brand_Brand brand { get; set; }
            public string cvvSize { get; set; }
            public string expirable { get; set; }
            public string validationAlgorithm { get; set; }
            public string bank { get; set; }
            public string cardLevel { get; set; }
            public string length { get; set; }
            public Brand_Country country { get; set; }
            public string statusMessage { get; set; }
            public string reasonMessage { get; set; }
        }

        public class Brands
        {
            public Brand_Bin bin { get; set; }
        }

        /// <summary>
        /// Sends only the first six characters of _cardNumber, so "1234567890123456" goes out as
        /// "123456". The token is sent as tk. A null number or one shorter than six characters
        /// throws before the request is made. On success it reads bin, then brand, then name, so a
        /// reply missing any level throws too. Every exception prints its message to the console
        /// and returns an empty string.
        /// </summary>
        public async Task<string> ObterBandeira(string _tokenCartao, string _cardNumber)
        {
            string _ret = "";
            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri("https://df.uol.com.br/df-fe/mvc/creditcard/v1/");

                String endpoint = "getBin?tk=" + _tokenCartao + "&creditCard=" + _cardNumber.Substring(0, 6);
                HttpResponseMessage responseN = await client.GetAsync(endpoint);
                if (responseN.IsSuccessStatusCode)
                {
                    var _brand = JsonConvert.DeserializeObject<Brands>(await responseN.Content.ReadAsStringAsync());

                    _ret = _brand.bin.brand.name;
                }
            }
            catch (Exception _e)
            {
                Console.WriteLine(_e.Message);
            }

            return _ret;
        }

        /// <summary>
        /// Returns at most one entry: the whole deserialized reply on a successful status,
        /// otherwise an empty list. An error field inside a successful reply does not empty the
        /// list, so callers must read error on the entry. _amount goes into the query exactly as
        /// given, so its decimal format is set by the caller.
        /// </summary>
        public async Task<List<Installments>> ObterParcelamento(string _sessionId, string _amount, string _creditCardBrand )
        {
            List<Installments>_ret = new List<Installments>();
            try
            {
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri("https://sandbox.pagseguro.uol.com.br/checkout/v2/");
                String endpoint = $"installments.json?sessionId={_sessionId}&amount={_amount}&creditCardBrand={_creditCardBrand}";
                HttpResponseMessage responseN = await client.GetAsync(endpoint);
                if (responseN.IsSuccessStatusCode)
                {
                    Installments _installment = JsonConvert.DeserializeObject<Installments>(await responseN.Content.ReadAsStringAsync());

                    _ret.Add(_installment);
                }
            }
            catch (Exception )
            {
            }
                
            return _ret;
        }
    }
}
