/*
 * Sends the app's SQL reads and its writes to a remote HTTP API instead of a database connection.
 * GetHttp builds a new HttpClient for each call, with the API base address, a JSON Accept header,
 * the current user's bearer token and tenant and user id headers. Query posts raw SQL text to the
 * "query" endpoint and turns the JSON answer into a DataTable. The lookup helpers ObterSequencia,
 * Get_DADOS_EMP, Get_PAR_SYS, CarregarLista_EC and GetTable build SQL and run it through Query.
 * The other methods post serialized model objects to named endpoints and read back a StatusService
 * or a typed result. The methods that build SQL share the sbSQL field, so calls on one instance
 * must not overlap.
 */
using System.Data;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenroRix.Models;
using ZenroRix.Aplicacao;
using Totvs = ZenroRix.Models.Totvs;

namespace ZenroRix.Services
{
    public class DataService
    {
        /// <summary>
        /// CarregarLista_EC, GetTable and TotvsFil reuse this builder and clear it before each
        /// statement. Two of these calls running at once on the same instance would mix their SQL
        /// text.
        /// </summary>
        private StringBuilder sbSQL = new ();
        private List<string> ilSQL = new ();
        /// <summary>
        /// Starts as an empty TenantService. The constructor fills it, and every GetHttp and Query
        /// call overwrites it. GetHttp reads nTimeOut from it, and the TotvsCrud overload of Crud
        /// reads EMP and USR from it.
        /// </summary>
        private TenantService _tenant = new();

        public DataService()
        {
            // If GetAmbiente throws, the exception is dropped and _tenant keeps the empty instance
            // from the field initializer.
            try { _tenant = Funcoes.GetAmbiente(); }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns a new client that the caller owns; every caller here disposes it with using. The
        /// settings are applied one after another inside one try block. If a step throws, the
        /// client is still returned with only the earlier steps applied. A request through it may
        /// then fail inside the caller's own try, or go out without the identity headers.
        /// </summary>
        public HttpClient GetHttp()
        {
            HttpClient _client = new HttpClient();

            try
            {
                // Reloads the tenant on every call, so the timeout below follows the current
                // environment rather than the one seen at construction.
                _tenant = Funcoes.GetAmbiente();

                // The trailing slash keeps "api" in the path when relative URIs are resolved. For
                // example, "query" becomes UrlBase + "/api/query"; without the slash the "api"
                // segment would be replaced by "query".
                _client.BaseAddress = new Uri(App.UrlBase + "/api/");
                // nTimeOut is a number of seconds, so 30 gives a 30-second limit per request.
                // HttpClient rejects a zero or negative span, so such a value throws here and the
                // header lines below are skipped.
                _client.Timeout = TimeSpan.FromSeconds(_tenant.nTimeOut);
                _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Every request through this client carries the logged-in user's access token,
                // tenant id and user id taken from App.USR.
                _client.DefaultRequestHeaders.Add("Authorization", $"Bearer {App.USR.accessToken}");
                _client.DefaultRequestHeaders.Add("TenantId", App.USR.usr_tenant_id);
                _client.DefaultRequestHeaders.Add("UsuarioId", App.USR.usr_id);
            }
            catch (Exception) { }

            return _client;
        }

        /// <summary>
        /// Returns the next number for s_FIELD by reading MAX(s_FIELD) and adding one, so a stored
        /// maximum of 41 yields 42. Each listed table is filtered to company s_EMP through its own
        /// company column. Any other table name, PARCEIRO included, is read across the whole table.
        /// Every failure, including an empty result, reaches the caller as an exception.
        /// </summary>
        public async Task<int> ObterSequencia(string s_TABLE, string s_FIELD, string s_EMP)
        {
            var nRET = 0;

            try
            {
                DataTable dt = null;

                // Each branch maps the logical name to its table and company column; CLIENTE_LEAD
                // reads the LEAD table through LEAD_EMP_ID. s_EMP is appended without quotes, so
                // it must be a plain numeric id.
                if (s_TABLE == "CLIENTE")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo FROM CLIENTE WHERE CLI_EMP_ID = " + s_EMP);
                else if (s_TABLE == "CLIENTE_NEW")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo FROM CLIENTE_NEW WHERE CLI_EMP_ID = " + s_EMP);
                else if (s_TABLE == "CLIENTE_VIS")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo FROM CLIENTE_VIS WHERE CLI_EMP_ID = " + s_EMP);
                else if (s_TABLE == "CLIENTE_LEAD")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo FROM LEAD WHERE LEAD_EMP_ID = " + s_EMP);
                else if (s_TABLE == "PESSOA")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo  FROM PESSOA WHERE PES_EMP_ID = " + s_EMP);
                else if (s_TABLE == "PRODUTO")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo  FROM PRODUTO WHERE PROD_EMP_ID = " + s_EMP);
                else if (s_TABLE == "COND_VCTO")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo  FROM COND_VCTO WHERE CVTO_EMP_ID = " + s_EMP);
                else if (s_TABLE == "FORMA_PGTO")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo  FROM FORMA_PGTO WHERE FPG_EMP_ID = " + s_EMP);
                else if (s_TABLE == "OPER_FAT")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo  FROM OPER_FAT WHERE OPFT_EMP_ID = " + s_EMP);
                else if (s_TABLE == "TAB_PRECO")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo  FROM TAB_PRECO WHERE TPRC_EMP_ID = " + s_EMP);
                else if (s_TABLE == "TAB_FRETE")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo  FROM TAB_FRETE WHERE TFRE_EMP_ID = " + s_EMP);
                else if (s_TABLE == "TAB_DESC")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo  FROM TAB_DESC WHERE TDES_EMP_ID = " + s_EMP);
                else if (s_TABLE == "ORC_VDA")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo  FROM ORC_VDA WHERE ORC_EMP_ID = " + s_EMP);
                else if (s_TABLE == "TASK")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo  FROM TASK WHERE TASK_EMP_ID = " + s_EMP);
                else if (s_TABLE == "PARCEIRO")
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo FROM " + s_TABLE);
                else
                    dt = await Query("SELECT MAX(" + s_FIELD + ") As Ultimo FROM " + s_TABLE);

                // An aggregate query gives one row, so this loop reads a single value. If several
                // rows came back, the last one would win.
                foreach (DataRow dr in dt.Rows)
                    nRET = Funcoes.Get_Int(dr["Ultimo"]);

                // An empty result counts as a failure. This exception, like any from Query, passes
                // through the rethrowing catch to the caller.
                if (dt.Rows.Count == 0)
                    throw new InvalidOperationException("Não foi possível obter a sequência de " + s_TABLE);

                dt.Dispose();
            }
            catch (Exception) { throw; }

            // This runs only when nothing was thrown, so the caller always gets the stored maximum
            // plus one.
            nRET += 1;

            // Task.FromResult only wraps a value that is already computed, so this await completes
            // at once.
            return await Task.FromResult(nRET);
        }

        /// <summary>
        /// Reads column s_FIELD of the EMPRESA row whose ID_EMPRESA equals s_EMP and returns it as
        /// a string. Every exception is swallowed, so a missing row and a failed query both give
        /// "".
        /// </summary>
        public async Task<string> Get_DADOS_EMP(string s_EMP, string s_FIELD)
        {
            var sRET = "";

            try
            {
                DataTable dt = null;

                // s_EMP is compared as a quoted literal with its apostrophes doubled, so a value
                // such as O'X stays inside the literal. s_FIELD is inserted as written and must be
                // a plain column name, because the same name indexes the row below.
                dt = await Query($"Select {s_FIELD} FROM EMPRESA WHERE ID_EMPRESA = '{s_EMP?.Replace("'", "''")}'");

                foreach (DataRow dr in dt.Rows)
                    sRET = Funcoes.Get_Str(dr[s_FIELD]);

                dt.Dispose();
            }
            catch (Exception) { }

            return await Task.FromResult(sRET);
        }

        /// <summary>
        /// Looks up a stored parameter value in PAR_SYS by company, table name and field name.
        /// Returns "" when nothing matches or when any error occurs. If several rows match, the
        /// last one read is returned.
        /// </summary>
        public async Task<string> Get_PAR_SYS(string s_TABLE, string s_FIELD, string s_EMP)
        {
            var sRET = "";
            
            try
            {
                DataTable dt = null;

                // The company id goes in unquoted as a number. The table and field names are
                // quoted literals with their apostrophes doubled.
                dt = await Query($"Select SYS_VALOR FROM PAR_SYS WHERE SYS_EMP_ID = {s_EMP} And SYS_TABELA = '{s_TABLE?.Replace("'", "''")}' And SYS_CAMPO = '{s_FIELD?.Replace("'", "''")}'");

                foreach (DataRow dr in dt.Rows)
                    sRET = Funcoes.Get_Str(dr["SYS_VALOR"]);

                dt.Dispose();
            }
            catch (Exception) { }

            return await Task.FromResult(sRET);
        }

        /// <summary>
        /// Builds the ';'-joined list of structure ids that user sUSR_ID may see in company
        /// sEMP_ID, then passes it through Funcoes.PreparaLista_EC. At level 1 the list gains only
        /// the user's own ID_EC. At levels 2 to 4, each assigned id is expanded into its child ids
        /// from ESTR_COM. A user linked to an inactive person gets "". When any query throws, the
        /// exception message is returned instead of a list.
        /// </summary>
        public async Task<string> CarregarLista_EC(TenantService _TENANT, string sEMP_ID, string sUSR_ID)
        {
            string _result = "";
            // Stays "1" when no active user row matches, because the loop below then never runs.
            string sNIVEL_EC = "1";
            string sID_EC = "";
            string sPES_ID = "";

            try
            {
                sbSQL.Clear();
                // Only an active user row is read. If none matches, all three values keep their
                // defaults.
                sbSQL.AppendLine($"SELECT NIVEL_EC, ID_EC, USR_PES_ID FROM USUARIO WHERE ID_USUARIO = {sUSR_ID} AND ATIVO = 1");
                DataTable dt = await Query(sbSQL.ToString());
                foreach (DataRow dr in dt.Rows)
                {
                    sNIVEL_EC = Funcoes.Get_Str(dr["NIVEL_EC"]);
                    sID_EC = Funcoes.Get_Str(dr["ID_EC"]);
                    sPES_ID = Funcoes.Get_Str(dr["USR_PES_ID"]);
                }
                dt.Dispose();

                // Stays true when the user has no linked person, so such users are never blocked
                // by this check.
                var lPES_ATIVO = true; // SE CODIGO NULO 
                if (!Funcoes.Vazio(sPES_ID))
                {
                    sbSQL.Clear();
                    sbSQL.AppendLine($"SELECT PES_FLG_ATIVO, PES_DTA_DEM FROM PESSOA WHERE PES_EMP_ID  = {sEMP_ID} AND PES_ID = {sPES_ID}");
                    DataTable dtPessoa = await Query(sbSQL.ToString());
                    foreach (DataRow dr in dtPessoa.Rows)
                    {
                        // A person counts as active only with flag "S" and an empty dismissal
                        // date. For example, flag "S" with a filled PES_DTA_DEM ends as false.
                        lPES_ATIVO = Funcoes.Get_Str(dr["PES_FLG_ATIVO"]) == "S";
                        if (lPES_ATIVO)
                            lPES_ATIVO = Funcoes.Vazio(Funcoes.Get_Str(dr["PES_DTA_DEM"])); // SE DTA DEMISSAO FOR VAZIA RECEBE TRUE
                    }
                    dtPessoa.Dispose();

                    // An inactive person leaves the method with an empty string, and
                    // PreparaLista_EC is not reached.
                    if (!lPES_ATIVO)
                        return "";
                }

                sbSQL.Clear();
                // Reads the ids assigned to the user at the user's own level. The join again
                // requires the user row to be active.
                sbSQL.AppendLine($"SELECT USEC_EC FROM USUARIO_EC INNER JOIN USUARIO ON ID_USUARIO = USEC_USR_ID AND ATIVO = 1 WHERE USEC_EMP_ID = {sEMP_ID} AND USEC_USR_ID = {sUSR_ID} AND USEC_EC_TIPO = {sNIVEL_EC}");
                DataTable dt1 = await Query(sbSQL.ToString());
                // Each row overwrites _result, so with several assignments only the last USEC_EC
                // read becomes the starting list.
                foreach (DataRow dr in dt1.Rows)
                    _result = Funcoes.Get_Str(dr["USEC_EC"]);
                dt1.Dispose();

                // Level 1 appends the user's own id. For example, "10" with ID_EC 5 gives "10;5",
                // and an empty _result gives ";5".
                if (sNIVEL_EC == "1")
                {
                    if (!Funcoes.Vazio(sID_EC))
                        _result = _result + ";" + sID_EC;
                }


                // Levels 2, 3 and 4 expand through EC_SUP_ID, EC_GER_ID and EC_DIR_ID
                // respectively. Any other level skips both blocks, so only the assigned ids reach
                // PreparaLista_EC.
                if (sNIVEL_EC == "2" || sNIVEL_EC == "3" || sNIVEL_EC == "4")
                {
                    string sW = "";

                    // Splitting handles a starting list that holds several ids. Empty pieces, such
                    // as one produced by a leading ';', are skipped by the check below.
                    string[] a = _result.Split(";");
                    foreach (string ec in a)
                    {
                        if (!Funcoes.Vazio(ec))
                        {
                            sbSQL.Clear();
                            if (sNIVEL_EC == "2")
                                sbSQL.AppendLine("SELECT EC_ID FROM ESTR_COM WHERE EC_EMP_ID = " + sEMP_ID + " AND EC_TIPO = 1 AND EC_SUP_ID = " + ec);
                            else if (sNIVEL_EC == "3")
                                sbSQL.AppendLine("SELECT EC_ID FROM ESTR_COM WHERE EC_EMP_ID = " + sEMP_ID + " AND EC_TIPO = 1 AND EC_GER_ID = " + ec);
                            else if (sNIVEL_EC == "4")
                                sbSQL.AppendLine("SELECT EC_ID FROM ESTR_COM WHERE EC_EMP_ID = " + sEMP_ID + " AND EC_TIPO = 1 AND EC_DIR_ID = " + ec);

                            DataTable dt2 = await Query(sbSQL.ToString());
                            // Child ids are collected with a trailing separator each, so children
                            // 11 and 12 give "11;12;".
                            foreach (DataRow dr in dt2.Rows)
                                sW = sW + Funcoes.Get_Str(dr["EC_ID"]) + ";";
                            dt2.Dispose();
                        }
                    }

                    // Worked case at level 2: assigned "10" with children 11 and 12 gives
                    // "10;11;12", because the last separator is cut off. With no children at all,
                    // the list is replaced by Funcoes.QuotedStr of the empty text, and the
                    // assigned ids are dropped.
                    if (!Funcoes.Vazio(sW))
                        _result = _result + ";" + sW.Substring(0, sW.Length - 1);
                    else
                        _result = Funcoes.QuotedStr(sW);

                    // The user's own id goes last, so "10;11;12" with ID_EC 5 becomes
                    // "10;11;12;5".
                    if (!Funcoes.Vazio(sID_EC))
                        _result = _result + ";" + sID_EC;
                }

                // Every path that gets past the person check ends here, so callers always receive
                // the output of PreparaLista_EC, never the raw joined text.
                _result = Funcoes.PreparaLista_EC(_result);
            }
            catch (Exception ex)
            {
                // The error text takes the place of the list in the returned value.
                _result = ex.Message;
            }

            return await Task.FromResult(_result);
        }

        /// <summary>
        /// Logs in by posting the Auth object to "auth" when Tipo is "USER", or to "authcliente"
        /// when Tipo is "CUSTOMER", and deserializes the returned user. A non-200 answer leaves a
        /// new, empty Usuario. An exception is only written to the console.
        /// </summary>
        public async Task<Usuario> Auth(Auth _auth, bool lKeepConnected)
        {
            Usuario _usr = new Usuario();

            try
            {
                // The client comes from GetHttp, so even this login request carries the headers of
                // whatever user App.USR holds at the time.
                using (HttpClient _client = GetHttp())
                {
                    HttpResponseMessage _response = new HttpResponseMessage();

                    if (_auth.Tipo == "USER")
                        _response = await _client.PostAsync("auth", new StringContent(JsonConvert.SerializeObject(_auth), Encoding.UTF8, "application/json"));

                    if (_auth.Tipo == "CUSTOMER")
                        _response = await _client.PostAsync("authcliente", new StringContent(JsonConvert.SerializeObject(_auth), Encoding.UTF8, "application/json"));

                    if (_response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        _usr = JsonConvert.DeserializeObject<Usuario>(await _response.Content.ReadAsStringAsync());

                        // With lKeepConnected, the plain password from _auth is copied into the
                        // returned user. Otherwise usr_senha keeps whatever the server sent.
                        if (lKeepConnected)
                        {
                            _usr.usr_senha = _auth.Senha;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return await Task.FromResult(_usr);
        }

        /// <summary>
        /// Posts the whole user object to "changepassword". Only a 200 answer is parsed; any other
        /// status or exception returns a default StatusService.
        /// </summary>
        public async Task<StatusService> ChangePass(Usuario _user)
        {
            StatusService _status = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    HttpResponseMessage _response = await _client.PostAsync("changepassword", new StringContent(JsonConvert.SerializeObject(_user), Encoding.UTF8, "application/json"));

                    if (_response.StatusCode == System.Net.HttpStatusCode.OK)
                        _status = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception) { }

            return await Task.FromResult(_status);
        }

        /// <summary>
        /// Posts the Auth payload to "recoverpass", following the same rules as ChangePass: only
        /// 200 is parsed, and errors are silent.
        /// </summary>
        public async Task<StatusService> RecoverPass(Auth _user)
        {
            StatusService _status = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    HttpResponseMessage _response = await _client.PostAsync("recoverpass", new StringContent(JsonConvert.SerializeObject(_user), Encoding.UTF8, "application/json"));

                    if (_response.StatusCode == System.Net.HttpStatusCode.OK)
                        _status = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception) { }

            return await Task.FromResult(_status);
        }

        /// <summary>
        /// Sends one SQL statement to the "query" endpoint and converts the JSON body with
        /// Utils.JsonToDataTable. Unlike most methods here, it lets errors through. A non-200
        /// status becomes an HttpRequestException, and every exception is rethrown, so callers such
        /// as ObterSequencia see the failure.
        /// </summary>
        public async Task<DataTable> Query(string _query)
        {
            DataTable _dtRet = new DataTable();

            try
            {
                // Refreshes _tenant; GetHttp below refreshes it again before building the client.
                _tenant = Funcoes.GetAmbiente();

                // Line breaks become spaces, so SQL built line by line with AppendLine reaches the
                // server on one line. For example, "SELECT\r\nX" becomes "SELECT  X".
                _query = _query.Replace("\r", " ");
                _query = _query.Replace("\n", " ");

                // The statement travels as the qry property of a JSON object, not as a
                // query-string value.
                QueryObj _qry = new QueryObj() { qry = _query };

                using (HttpClient _client = GetHttp())
                {
                    HttpResponseMessage _response = await _client.PostAsync("query", new StringContent(JsonConvert.SerializeObject(_qry), Encoding.UTF8, "application/json"));

                    if (_response.StatusCode == System.Net.HttpStatusCode.OK)
                        _dtRet = Utils.JsonToDataTable(await _response.Content.ReadAsStringAsync());
                    else
                        throw new HttpRequestException("ERRO NA CONSULTA AO SERVIDOR " + (int)_response.StatusCode);
                }
            }
            catch (Exception) { throw; }

            return await Task.FromResult(_dtRet);
        }

        /// <summary>
        /// Same steps as Query(string), but the request also carries _font, converted to text, in
        /// the font property. GetTable and TotvsFil go through this overload.
        /// </summary>
        public async Task<DataTable> Query(int _font, string _query)
        {
            DataTable _dtRet = new DataTable();

            try
            {
                _tenant = Funcoes.GetAmbiente();

                _query = _query.Replace("\r", " ");
                _query = _query.Replace("\n", " ");

                // A value of 2, for instance, is sent as the JSON string "2", not as a number.
                QueryObj _qry = new QueryObj() { qry = _query, font = _font.ToString() };

                using (HttpClient _client = GetHttp())
                {
                    HttpResponseMessage _response = await _client.PostAsync("query", new StringContent(JsonConvert.SerializeObject(_qry), Encoding.UTF8, "application/json"));

                    if (_response.StatusCode == System.Net.HttpStatusCode.OK)
                        _dtRet = Utils.JsonToDataTable(await _response.Content.ReadAsStringAsync());
                    else
                        throw new HttpRequestException("ERRO NA CONSULTA AO SERVIDOR " + (int)_response.StatusCode);
                }
            }
            catch (Exception) { throw; }

            return await Task.FromResult(_dtRet);
        }

        /// <summary>
        /// Sends a GET to _endpoint with _query after a '?', then strips the wrapper object named
        /// _name so only the array is left. For example, {"clientes":[{"a":1}]} becomes [{"a":1}].
        /// A failure status returns "" silently, while an exception shows a message box and then
        /// returns "".
        /// </summary>
        public async Task<string> Get_Query(string _endpoint, string _name, string _query)
        {
            string _ret = "";

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    // _query is appended exactly as given, so any escaping of values must already
                    // be done by the caller.
                    var response = await _client.GetAsync(_endpoint + "?" + _query);

                    if (response.IsSuccessStatusCode)
                    {
                        _ret = await response.Content.ReadAsStringAsync();
                        var n = "{\"" + _name + "\":";
                        _ret = _ret.Replace(n, "");
                        // Replace acts on every "]}" in the body, not only the one that closes the
                        // wrapper.
                        _ret = _ret.Replace("]}", "]");
                    }
                }
            }
            catch (Exception ex)
            {
                await Funcoes.Mensagem("ERRO " + ex.Message, "ATENÇÃO");
            }

            return _ret;
        }

        /// <summary>
        /// Works like Get_Query, but the wrapper name is the endpoint string itself. It only
        /// unwraps when the JSON property matches exactly, for example endpoint "produto" with
        /// {"produto":[...]}.
        /// </summary>
        public async Task<string> Get_Data(string _endpoint, string _query)
        {
            string _ret = "";

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var response = await _client.GetAsync(_endpoint + "?" + _query);

                    if (response.IsSuccessStatusCode)
                    {
                        _ret = await response.Content.ReadAsStringAsync();
                        var n = "{\"" + _endpoint + "\":";
                        _ret = _ret.Replace(n, "");
                        _ret = _ret.Replace("]}", "]");
                    }
                }
            }
            catch (Exception ex)
            {
                await Funcoes.Mensagem("ERRO " + ex.Message, "ATENÇÃO");
            }

            return _ret;
        }

        /// <summary>
        /// Posts a Crud object to "crud". Only status 200 is parsed; any other status leaves the
        /// default StatusService. An exception becomes status "erro" with the maintenance notice
        /// followed by the exception text.
        /// </summary>
        public async Task<StatusService> Crud(Crud crud)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(crud), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("crud", _content);

                    if (_response.StatusCode == System.Net.HttpStatusCode.OK)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService(){ status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return await Task.FromResult(_ret);
        }

        /// <summary>
        /// Writes one LOG_USO row through the "crud" endpoint. The row holds the user id, the
        /// current time, _url as the project and fixed IP and host values. The result follows the
        /// same rules as Crud.
        /// </summary>
        public async Task<StatusService> GravarLogUso(int _usr_id, string _url)
        {
            StatusService _ret = new StatusService();

            try
            {
                var _ipAddress = "127.0.0.1";
                var _hostname = "ZenroRix";
                var _projeto = _url;

                Crud _cr = new Crud();
                _cr.table = "LOG_USO";
                _cr.action = "INSERT";
                // Each row string has four parts separated by pipes: a one-letter code, a blank,
                // the column name and the value. Values are interpolated as they are, so a value
                // containing '|' would add parts.
                _cr.rows.Add($"N| |LOG_USR_ID|{_usr_id}");
                // DateTime.Now.ToString() uses the device's current culture, so the stored date
                // text follows its regional format.
                _cr.rows.Add($"T| |LOG_DATA|{DateTime.Now.ToString()}");
                _cr.rows.Add($"C| |LOG_IP|{_ipAddress}");
                _cr.rows.Add($"C| |LOG_HOSTNAME|{_hostname}");
                _cr.rows.Add($"C| |LOG_PROJETO|{_projeto}");

                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(_cr), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("crud", _content);

                    if (_response.StatusCode == System.Net.HttpStatusCode.OK)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return await Task.FromResult(_ret);
        }

        /// <summary>
        /// Newtonsoft converter that writes decimals as strings with six fixed decimal places.
        /// Because string.Format runs without an explicit culture, 1.5m gives "1.500000" or, under
        /// a culture with a comma separator, "1,500000". CanRead is false, so Newtonsoft never
        /// calls ReadJson, and decimals are read with default handling.
        /// </summary>
        public class DecimalFormatConverter : JsonConverter<decimal>
        {
            public override void WriteJson(JsonWriter writer, decimal value, JsonSerializer serializer)
                => writer.WriteValue(string.Format("{0:F6}", value));

            public override decimal ReadJson(JsonReader reader, Type objectType, decimal existingValue, bool hasExistingValue, JsonSerializer serializer)
                => existingValue;

            public override bool CanRead => false;
        }

        /// <summary>
        /// Requests a token with its own HttpClient instead of GetHttp, so no base address or app
        /// headers apply, and ip must supply scheme and host. grant_type, username and password are
        /// sent both as headers and in the query string, and the body is empty JSON. Any failure
        /// returns an empty Totvs_Token.
        /// </summary>
        public async Task<Totvs.Totvs_Token> Totvs_Auth(string ip, string grant_type, string username, string password)
        {
            Totvs.Totvs_Token _token = new Totvs.Totvs_Token();

            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Add("grant_type", grant_type);
                    client.DefaultRequestHeaders.Add("username", username);
                    client.DefaultRequestHeaders.Add("password", password);

                    var uri = $"{ip}/rest/api/oauth2/v1/token?grant_type={grant_type}&username={username}&password={password}";
                    var response = await client.PostAsync(uri, new StringContent("", Encoding.UTF8, "application/json"));
                    if (response.IsSuccessStatusCode)
                    {
                        _token = JsonConvert.DeserializeObject<Totvs.Totvs_Token>(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            catch (Exception) { }

            return _token;
        }

        /// <summary>
        /// Posts the TotvsCrud object to "totvscrud", with company, user and refresh token in the
        /// query string. These values come from _tenant as reloaded by the GetHttp call just
        /// before, not from App. Errors are mapped as in the other Crud overload.
        /// </summary>
        public async Task<Totvs.StatusService> Crud(Totvs.TotvsCrud crud)
        {
            Totvs.StatusService _ret = new Totvs.StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(crud), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync($"totvscrud?empresa={_tenant.EMP.emp_id}&Usuario={_tenant.USR.usr_id}&refresh_token={_tenant.USR.refreshTokenTotvs}", _content);

                    if (_response.StatusCode == System.Net.HttpStatusCode.OK)
                        _ret = JsonConvert.DeserializeObject<Totvs.StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new Totvs.StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return await Task.FromResult(_ret);
        }

        /// <summary>
        /// Reads table metadata for prefix _prefixo from data source _font, derives the name of the
        /// _FILIAL column, and fills tbl_filial from the first row of a second query. Every
        /// exception is swallowed. When no row matches, _tbl becomes null, the Substring call
        /// throws, and null is returned.
        /// </summary>
        public async Task<Totvs.Entidade> GetTable(int _font,string _prefixo)
        {
            Totvs.Entidade _tbl = new Totvs.Entidade();

            try
            {
                sbSQL.Clear();
                sbSQL.AppendLine("SELECT");
                sbSQL.AppendLine("    X2_CHAVE    As tbl_prefixo");
                sbSQL.AppendLine("   ,X2_ARQUIVO  As tbl_name");
                sbSQL.AppendLine("   ,X2_NOME     As tbl_descr");
                // tbl_filial starts as a single space and is replaced only when the second query
                // returns rows.
                sbSQL.AppendLine("   ,' '         As tbl_filial");
                sbSQL.AppendLine("FROM SX2010");
                sbSQL.AppendLine("WHERE");
                sbSQL.AppendLine($"   X2_CHAVE = '{_prefixo?.Replace("'", "''")}'");

                DataTable dt = await Query(_font, sbSQL.ToString());

                // FirstOrDefault keeps only the first matching row and yields null when there is
                // none.
                _tbl = Utils.DatatableToList<Totvs.Entidade>(dt).FirstOrDefault();

                dt.Dispose();

                // Takes the second and third characters of the prefix, so "SA1" gives "A1_FILIAL".
                // A prefix shorter than three characters throws here, and the metadata is returned
                // with tbl_filial still " ".
                string campo_filial = _tbl.tbl_prefixo.Substring(1, 2) + "_FILIAL";

                sbSQL.Clear();
                sbSQL.AppendLine($"SELECT");
                sbSQL.AppendLine($"    Distinct {campo_filial} As Filial");
                sbSQL.AppendLine($"FROM");
                sbSQL.AppendLine($"    X2_CHAVE = '{_tbl.tbl_name?.Replace("'", "''")}'");

                DataTable dtV = await Query(_font, sbSQL.ToString());

                if(dtV.Rows.Count > 0) 
                {
                    _tbl.tbl_filial = Funcoes.Get_Str(dtV.Rows[0]["Filial"]);
                }

                dtV.Dispose();
            }
            catch (Exception) { }

            return _tbl;
        }

        /// <summary>
        /// The _tenant parameter hides the field of the same name for the whole body of this
        /// method.
        /// </summary>
        public async Task<string> TotvsFil(TenantService _tenant, int _font, string _prefixo)
        {
            var _ret = "";

            try
            {
                // Builds the same metadata lookup statement that GetTable runs first.
                sbSQL.Clear();
                sbSQL.AppendLine("SELECT");
                sbSQL.AppendLine("    X2_CHAVE    As tbl_prefixo");
                sbSQL.AppendLine("   ,X2_ARQUIVO  As tbl_name");
                sbSQL.AppendLine("   ,X2_NOME     As tbl_descr");
                sbSQL.AppendLine("   ,' '         As tbl_filial");
                sbSQL.AppendLine("FROM SX2010");
                sbSQL.AppendLine("WHERE");
                sbSQL.AppendLine($"   X2_CHAVE = '{_prefixo?.Replace("'", "''")}'");

                DataTable dt = await Query(_font, sbSQL.ToString());

                foreach (DataRow dr in dt.Rows)
                {
                }

                dt.Dispose();
            }
            catch (Exception) { }

            return _ret;
        }

        /// <summary>
        /// Posts the payload to "mensagem". Unlike Crud, any 2xx status is accepted. Another status
        /// leaves the default StatusService, and an exception becomes "erro" with its text.
        /// </summary>
        public async Task<StatusService> Enviar_Mensagem(Mensagem _payload)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(_payload), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("mensagem", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts the order to "uploadpedido". It differs from the sibling senders: a non-success
        /// status returns an explicit "erro" status with the maintenance notice and no extra text,
        /// instead of a default StatusService.
        /// </summary>
        public async Task<StatusService> Upload_Pedido(UploadPedido pedido)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(pedido), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("uploadpedido", _content);

                    if (_response.IsSuccessStatusCode)
                    {
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                        return _ret;
                    }
                    else
                        return new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***" };
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts the status object to "pedidostatus". A 2xx answer is parsed, another status gives
        /// the default StatusService, and an exception gives "erro".
        /// </summary>
        public async Task<StatusService> Upload_Pedido_Status(OrcVdaS pedido)
        {
            StatusService _ret = new StatusService();

            try
            {
                 using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(pedido), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("pedidostatus", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

         /// <summary>
         /// Posts to "uploadpedcol" with the usual mapping: a 2xx answer is parsed, another status
         /// gives the default, and an exception gives "erro".
         /// </summary>
         public async Task<StatusService> Upload_PedCol(UploadPedCol pedido)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(pedido), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("uploadpedcol", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts the load to "cargapedido"; the result follows the same 2xx and exception rules as
        /// the other senders.
        /// </summary>
        public async Task<StatusService> Enviar_CargaPedido(CargaPedido pedido)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(pedido), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("cargapedido", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Sends a DELETE to "orcvda" with empresa and id appended as given. Any 2xx body is parsed
        /// as a StatusService.
        /// </summary>
        public async Task<StatusService> Excluir_Pedido(string empresa, string id)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    HttpResponseMessage _response = await _client.DeleteAsync("orcvda?empresa=" + empresa + "&id=" + id);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts all order items in one request to "pedidoitem", so the server receives a JSON
        /// array rather than one object per call.
        /// </summary>
        public async Task<StatusService> Enviar_PedidoItem(List<PedidoItem> pedidoItem)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(pedidoItem), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("pedidoitem", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Replaces the app bearer token with the given scheme and token before posting. endpoint
        /// may be relative to the API base or an absolute URI, in which case the base address is
        /// ignored. The TenantId and UsuarioId headers still go along. A non-success status or an
        /// exception returns an empty list, the same as an empty answer.
        /// </summary>
        public async Task<List<PedidoImposto>> Enviar_PedidoImposto(string endpoint, string token_type, string token, List<PedidoImposto> _pedi)
        {
            List<PedidoImposto> _ret = new List<PedidoImposto>();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    // Drops the app token set by GetHttp so that only the token passed in is sent.
                    _client.DefaultRequestHeaders.Remove("Authorization");
                    _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(token_type, token);
                    var _content = new StringContent(JsonConvert.SerializeObject(_pedi), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync(endpoint, _content);

                    if (_response.IsSuccessStatusCode)
                    {
                        _ret = JsonConvert.DeserializeObject<List<PedidoImposto>>(await _response.Content.ReadAsStringAsync());
                        return _ret;
                    }
                    else
                        return new List<PedidoImposto>();
                }
            }
            catch (Exception)
            {
                _ret = new List<PedidoImposto>();
            }

            return _ret;
        }

        /// <summary>
        /// Posts the tax lines to "pedidoimposto", with usuario and empresa taken from App.USR and
        /// App.EMP. A failure returns an empty PedidoImpostoRet rather than an error status, so
        /// callers must inspect its contents.
        /// </summary>
        public async Task<PedidoImpostoRet> Enviar_PedidoImposto(List<PedidoImposto> _pedi)
        {
            PedidoImpostoRet _ret = new PedidoImpostoRet();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(_pedi), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync($"pedidoimposto/?usuario={App.USR.usr_id}&empresa={App.EMP.emp_id}", _content);

                    if (_response.IsSuccessStatusCode)
                    {
                        _ret = JsonConvert.DeserializeObject<PedidoImpostoRet>(await _response.Content.ReadAsStringAsync());
                        return _ret;
                    }
                    else
                        return new PedidoImpostoRet();
                }
            }
            catch (Exception)
            {
                _ret = new PedidoImpostoRet();
            }

            return _ret;
        }
        /// <summary>
        /// Posts the margin request to "pedidomargem" with the same App-based user and company
        /// query string. Any failure gives an empty PedidoMargemRet.
        /// </summary>
        public async Task<PedidoMargemRet> Enviar_PedidoMargem(PedidoMargem _pedm)
        {
            PedidoMargemRet _ret = new PedidoMargemRet();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(_pedm), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync($"pedidomargem/?usuario={App.USR.usr_id}&empresa={App.EMP.emp_id}", _content);

                    if (_response.IsSuccessStatusCode)
                    {
                        _ret = JsonConvert.DeserializeObject<PedidoMargemRet>(await _response.Content.ReadAsStringAsync());
                        return _ret;
                    }
                    else
                        return new PedidoMargemRet();
                }
            }
            catch (Exception)
            {
                _ret = new PedidoMargemRet();
            }

            return _ret;
        }

        /// <summary>
        /// Posts the stock lines to "produtoestoque" with the App user and company. Any failure
        /// gives an empty ProdutoEstoqueRet.
        /// </summary>
        public async Task<ProdutoEstoqueRet> Enviar_ProdutoEstoque(List<ProdutoEstoque> _prod)
        {
            ProdutoEstoqueRet _ret = new ProdutoEstoqueRet();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(_prod), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync($"produtoestoque/?usuario={App.USR.usr_id}&empresa={App.EMP.emp_id}", _content);

                    if (_response.IsSuccessStatusCode)
                    {
                        _ret = JsonConvert.DeserializeObject<ProdutoEstoqueRet>(await _response.Content.ReadAsStringAsync());
                        return _ret;
                    }
                    else
                        return new ProdutoEstoqueRet();
                }
            }
            catch (Exception)
            {
                _ret = new ProdutoEstoqueRet();
            }

            return _ret;
        }

        /// <summary>
        /// Posts the cut lines to "pedidocorte" with the App user and company. Any failure gives an
        /// empty PedidoCorteRet.
        /// </summary>
        public async Task<PedidoCorteRet> Enviar_PedidoCorte(List<PedidoCorte> _payload)
        {
            PedidoCorteRet _ret = new PedidoCorteRet();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(_payload), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync($"pedidocorte/?usuario={App.USR.usr_id}&empresa={App.EMP.emp_id}", _content);

                    if (_response.IsSuccessStatusCode)
                    {
                        _ret = JsonConvert.DeserializeObject<PedidoCorteRet>(await _response.Content.ReadAsStringAsync());
                        return _ret;
                    }
                    else
                        return new PedidoCorteRet();
                }
            }
            catch (Exception)
            {
                _ret = new PedidoCorteRet();
            }

            return _ret;
        }

        /// <summary>
        /// Posts the whole list to "workflowcom" in one request and maps the result with the usual
        /// 2xx and exception rules.
        /// </summary>
        public async Task<StatusService> Enviar_WorkFlowCOM(List<WorkFlowCom> wcom)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(wcom), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("workflowcom", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Serializes the full Cliente object and posts it to "clientegps"; the endpoint decides
        /// which fields it uses.
        /// </summary>
        public async Task<StatusService> Enviar_PosicaoGPS(Cliente cli)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(cli), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("clientegps", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts the same Cliente shape as Enviar_PosicaoGPS, but to "clientecont".
        /// </summary>
        public async Task<StatusService> Enviar_Contato(Cliente cli)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(cli), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("clientecont", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts the ClienteVis object to "clientevis", with the usual mapping to StatusService or
        /// "erro".
        /// </summary>
        public async Task<StatusService> Enviar_ClienteVis(ClienteVis cli)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(cli), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("clientevis", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts the whole list of UsuarioJornada entries to "usuariojornada" in one request.
        /// </summary>
        public async Task<StatusService> Enviar_UsuarioJornada(List<UsuarioJornada> usrj)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(usrj), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("usuariojornada", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts a single ClienteAtividade to "clienteatv", with the usual result mapping.
        /// </summary>
        public async Task<StatusService> Enviar_ClienteAtividade(ClienteAtividade clia)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(clia), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("clienteatv", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts the list of PesqContR answers to "pesqcontr" in one request.
        /// </summary>
        public async Task<StatusService> Enviar_Pesquisa(List<PesqContR> pesr)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(pesr), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("pesqcontr", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts the list of PesqSkuR entries to "pesqskur" in one request.
        /// </summary>
        public async Task<StatusService> Enviar_SKU(List<PesqSkuR> pskur)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(pskur), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("pesqskur", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts the UploadOS object to "uploados", with the usual result mapping.
        /// </summary>
        public async Task<StatusService> Upload_OS(UploadOS ordem_serv)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(ordem_serv), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("uploados", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts the UploadVisita object to "uploadvis", with the usual result mapping.
        /// </summary>
        public async Task<StatusService> Upload_VIS(UploadVisita visita)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(visita), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("uploadvis", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts the UploadCOM object to "uploadcom", with the usual result mapping.
        /// </summary>
        public async Task<StatusService> Upload_COM(UploadCOM comodato)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(comodato), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("uploadcom", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Posts the MovCarga object to "movcarga"; a 2xx answer is parsed, and an exception gives
        /// "erro".
        /// </summary>
        public async Task<StatusService> AcaoCarga(MovCarga _carga)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(_carga), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PostAsync("movcarga", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Sends the bytes to "sendbackup" as one Base64 string in a single unnamed multipart part.
        /// The whole array is encoded in memory at once, and every 3 bytes become 4 characters, so
        /// 3 MB of data becomes about 4 MB of text. A null array throws and returns "erro".
        /// </summary>
        public async Task<StatusService> Send_Backup(string _usr_nome, byte[] _bytes)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    // Converts the full array, from offset 0 for its whole length, into one
                    // string.
                    var base64String = Convert.ToBase64String(_bytes, 0, _bytes.Length);

                    var content = new MultipartFormDataContent();
                    content.Add(new StringContent(base64String));

                    HttpResponseMessage _response = await _client.PostAsync("sendbackup", content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Adds a Hash header, sends the Base64 text of the bytes in one multipart part to
        /// "sendfile", and maps the result as the other senders do.
        /// </summary>
        public async Task<StatusService> Send_File(string _hash, byte[] _bytes)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    _client.DefaultRequestHeaders.Add("Hash", _hash);
                    _client.DefaultRequestHeaders.Add("UsuarioId", App.USR.usr_id);

                    var base64String = Convert.ToBase64String(_bytes, 0, _bytes.Length);

                    var content = new MultipartFormDataContent();
                    content.Add(new StringContent(base64String));

                    HttpResponseMessage _response = await _client.PostAsync("sendfile", content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// Sends the file's Base64 text to "uploadfile" and carries its metadata in the Origem,
        /// Descricao, Tipo and Hash headers. Header values are checked when added, so a value with
        /// a line break throws and returns "erro".
        /// </summary>
        public async Task<StatusService> Send_File(string _origem, string _descr, string _tipo, string _hash, byte[] _bytes)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    _client.DefaultRequestHeaders.Add("Origem", _origem);
                    _client.DefaultRequestHeaders.Add("Descricao", _descr);
                    _client.DefaultRequestHeaders.Add("Tipo", _tipo);
                    _client.DefaultRequestHeaders.Add("Hash", _hash);

                    var base64String = Convert.ToBase64String(_bytes, 0, _bytes.Length);

                    var content = new MultipartFormDataContent();
                    content.Add(new StringContent(base64String));

                    HttpResponseMessage _response = await _client.PostAsync("uploadfile", content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }

        /// <summary>
        /// The only method here that uses PUT; it sends the user object to "uploadpushtoken" and
        /// maps the result as the other senders do.
        /// </summary>
        public async Task<StatusService> Enviar_Push_Token(Usuario _usr)
        {
            StatusService _ret = new StatusService();

            try
            {
                using (HttpClient _client = GetHttp())
                {
                    var _content = new StringContent(JsonConvert.SerializeObject(_usr), Encoding.UTF8, "application/json");

                    HttpResponseMessage _response = await _client.PutAsync("uploadpushtoken", _content);

                    if (_response.IsSuccessStatusCode)
                        _ret = JsonConvert.DeserializeObject<StatusService>(await _response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                _ret = new StatusService() { status = "erro", message = "*** SISTEMA EM MANUTENÇÃO.TENTE MAIS TARDE ***\n" + ex.Message };
            }

            return _ret;
        }
    }
}
