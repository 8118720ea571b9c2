namespace TalraFen.Api.WebService
{
    /// <summary>
    /// Classe base para uso com a classe <see cref="System.Net.WebRequest"/> do dotnet,
    /// sendo o fluxo das ações desenvolvidas com base na classe
    /// <seealso cref="System.Net.HttpWebRequest"/>
    /// </summary>
    public class BaseRequest : IRequest
    {
        #region variables
        
        /// <summary>
        /// Objeto de proteção contra concorrência do acesso à chamada de request
        /// da web
        /// </summary>
        private static object lockRequest = new object();

        /// <summary>
        /// Configuração base do cliente
        /// </summary>
        private TalraFen.Api.Helper.ClientConfig _configuration;

        /// <summary>
        /// URL a ser acessada
        /// </summary>
        private string _requestUrl;

        /// <summary>
        /// Contéudo acessado via serialização da classe <see cref="Newtonsoft.Json.Linq.JObject"/>
        /// </summary>
        private string _jsonData;

        /// <summary>
        /// Coloecão de dados para enviar como parte do request HTTP
        /// </summary>
        private System.Collections.Generic.Dictionary<string,string> _headersCollection;                
        
        #endregion

        #region constructor        
        /// <summary>
        /// Classe base para métodos HTTP Get e Post perimitindo alteração e 
        /// redefinição de valores e de comportamento sendo essa, passível de herança
        /// </summary>
        public BaseRequest()
        {
                        
        }
        #endregion

        #region methods

        /// <summary>
        /// Método padrão o qual efetua a chamada para a Web API solicitada utilizando o 
        /// método Get
        /// </summary>
        /// <returns>Retorna o objeto criado com o conteúdo do json recebido ou a mensagem
        /// de erro solicitada pelo backend</returns>
        public Newtonsoft.Json.Linq.JObject HttpGet()
        {
            // Runs one HTTP GET against Configuration.BaseUrl + RequestUrl and sends every entry
            // of HeadersCollection as a request header. Returns the parsed body only for status
            // 200. For other statuses that do not raise a WebException, such as 201 or 204, it
            // returns null.
            try
            {
                // chamada dentro da thread para utilização em
                // ambientes assyncronos
                // evitando conflito no uso das instâncias
                System.Net.WebRequest request;
                // The lock is static, so it is shared by every BaseRequest and FacadeApi instance
                // in the process. Only building the request happens under it; waiting for and
                // reading the response happens outside it.
                lock (lockRequest)
                {
                    request = System.Net.WebRequest.Create(
                        this.Configuration.BaseUrl + this.RequestUrl);
                    request.ContentType = this.Configuration.ContentType;
                    // Configuration.Timeout is already in milliseconds, the unit
                    // WebRequest.Timeout expects. The default of 30 seconds becomes 30000.
                    request.Timeout = this.Configuration.Timeout;
                    request.Method = "GET";
                    // The collection is read here and emptied in the finally block below. Any
                    // header set by a facade method therefore goes out with this one request only.
                    foreach (var item in this.HeadersCollection)
                    {
                        request.Headers.Add(item.Key, item.Value);
                    }
                }
                // For 4xx and 5xx statuses, GetResponse throws a WebException instead of
                // returning. Those errors reach the caller through the catch below.
                using (System.Net.HttpWebResponse responseData
                       = request.GetResponse() as System.Net.HttpWebResponse)
                {
                    if (responseData != null && responseData.StatusCode ==
                        System.Net.HttpStatusCode.OK)
                    {
                        // The body is read entirely into memory before parsing.
                        string jsonFormat = string.Empty;
                        using (System.IO.Stream stream = 
                               responseData.GetResponseStream())
                        {
                            using (System.IO.StreamReader reader = 
                                   new System.IO.StreamReader(stream,
                                                              System.Text.Encoding.UTF8))
                            {
                                jsonFormat = reader.ReadToEnd();
                            }
                        }
                        try
                        {
                            // This parse succeeds only when the body is a JSON object.
                            return Newtonsoft.Json.Linq.JObject.Parse(jsonFormat);
                        }
                        catch (System.Exception)
                        {
                            // When the body is an array or a scalar, it is wrapped under a
                            // "result" key. For example, "[1,2]" becomes {"result":[1,2]}. An
                            // empty or non-JSON body still fails here, and that parse exception
                            // propagates to the caller.
                            string jsonParseTmp = "{\"result\":" + jsonFormat + "}";
                            return Newtonsoft.Json.Linq.JObject.Parse(jsonParseTmp);
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                throw error;
            }
            finally
            {
                // This runs on success and on failure, so no header left from a failed call is
                // added to the next one.
                this.HeadersCollection.Clear();
            }
            return null;
        }
        
        /// <summary>
        /// Método padrão o qual efetua a chamada para a Web API solicitada utilizando o 
        /// método Post
        /// </summary>
        /// <remarks>Este método poderá ser utilizado passando envelopes de mensagens 
        /// com ou sem dados na chamada</remarks>
        /// <returns>Retorna o objeto criado com o conteúdo do json recebido ou a mensagem
        /// de erro solicitada pelo backend</returns>
        public Newtonsoft.Json.Linq.JObject HttpPost()
        {
            // Same flow as HttpGet, but it writes JsonData as the request body before reading the
            // response. The return rules are the same: the parsed object for 200, otherwise null
            // or an exception.
            try
            {
                // chamada dentro da thread para utilização em
                // ambientes assyncronos
                // evitando conflito no uso das instâncias
                System.Net.WebRequest request;
                // Unlike HttpGet, the request body is also written while the shared static lock is
                // held. A slow upload therefore blocks every other request from being built in the
                // meantime.
                lock (lockRequest)
                {
                    request = System.Net.WebRequest.Create(
                        this.Configuration.BaseUrl + this.RequestUrl);
                    request.ContentType = this.Configuration.ContentType;
                    request.Timeout = this.Configuration.Timeout;
                    request.Method = "POST";
                    foreach (var item in this.HeadersCollection)
                    {
                        request.Headers.Add(item.Key, item.Value);
                    }
                    // StreamWriter without an explicit encoding writes UTF-8 with no byte order
                    // mark. If JsonData is null, the body is sent empty.
                    using (System.IO.StreamWriter writer = 
                            new System.IO.StreamWriter(request.GetRequestStream()))
                    {
                        // JsonData is not cleared after the call. It stays on the instance until
                        // the next POST method overwrites it.
                        writer.Write(this.JsonData);
                        writer.Flush();
                        writer.Close();
                    }
                }
                using (System.Net.HttpWebResponse responseData = 
                       request.GetResponse() as System.Net.HttpWebResponse)
                {
                    if (responseData != null && 
                        responseData.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // No encoding is given, so the reader defaults to UTF-8 and detects a byte
                        // order mark if one is present.
                        using (System.IO.StreamReader reader = 
                               new System.IO.StreamReader(
                                    responseData.GetResponseStream()))
                        {
                            string jsonFormat = reader.ReadToEnd();
                            try
                            {
                                return Newtonsoft.Json.Linq.JObject.Parse(jsonFormat);
                            }
                            catch (System.Exception)
                            {
                                // When the body is not a JSON object, it is wrapped under
                                // "result", as in HttpGet. For example, "true" becomes
                                // {"result":true}.
                                string jsonParseTmp = "{\"result\":" + jsonFormat + "}";
                                return Newtonsoft.Json.Linq.JObject.Parse(
                                    jsonParseTmp);
                            }
                        }
                    }
                }
            }
            catch (System.Exception error)
            {
                throw error;
            }
            finally
            {
                // Headers are cleared after every POST, whether it succeeds or fails.
                this.HeadersCollection.Clear();
            }
            return null;
        }

        /// <summary>
        /// Método responsável por efetuar a chamada da Web API através do tipo de método 
        /// HTTP requisitado
        /// </summary>
        /// <param name="type">
        /// Tipo de método a ser utilizado
        /// </param>
        /// <returns>
        /// Retorna o <see cref="Newtonsoft.Json.Linq.JObject"/> com os dados convertidos a partir do 
        /// json recebido como retorno da chamada da Web API ou uma mensagem
        /// de erro solicitada
        /// retorrnada pelo backend ou pelo operador da rede
        /// </returns>
        public Newtonsoft.Json.Linq.JObject Proxy(TalraFen.Api.Helper.RequestType type)
        {
            // Dispatches on the request type. Any value other than Get or Post returns null
            // without calling the network.
            switch (type)
            {
                case TalraFen.Api.Helper.RequestType.Get:
                    return this.HttpGet();                    
                case TalraFen.Api.Helper.RequestType.Post:
                    return this.HttpPost();                    
                default:
                    return null;
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Propriedade acessível
        /// </summary>
        public TalraFen.Api.Helper.ClientConfig Configuration
        {
            get
            {
                return this._configuration;
            }
            // Setters take the same static lock that request building uses. This keeps a
            // concurrent call from seeing a half-built request. Getters do not take the lock.
            set
            {
                lock (lockRequest)
                {
                    this._configuration = value;
                }
            }
        }

        /// <summary>
        /// Propriedade acessível
        /// </summary>
        public string RequestUrl
        {
            get
            {
                return this._requestUrl;
            }
            // RequestUrl is a single field per instance. Two calls running at the same time on the
            // same instance can overwrite each other's URL before the request is built.
            set
            {
                lock (lockRequest)
                {
                    this._requestUrl = value;
                }
            }
        }

        /// <summary>
        /// Propriedade acessível
        /// </summary>
        public string JsonData
        {
            get
            {
                return this._jsonData;
            }
            // JsonData is shared per instance in the same way as RequestUrl.
            set
            {
                lock (lockRequest)
                {
                    this._jsonData = value;
                }
            }
        }

        /// <summary>
        /// Propriedade acessível
        /// </summary>
        public System.Collections.Generic.Dictionary<string,string> HeadersCollection
        {
            get
            {
                return this._headersCollection;
            }
            // Replacing the dictionary does not clear headers that are already queued; the new
            // dictionary is used from the next request on.
            set
            {
                lock (lockRequest)
                {
                    this._headersCollection = value;
                }
            }
        }

        #endregion
    }
}
