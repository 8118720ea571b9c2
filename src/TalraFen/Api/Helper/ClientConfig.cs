namespace TalraFen.Api.Helper
{
    /// <summary>
    /// Classe responsável por criar as configurações base para comunicação com a WEB API,
    /// podendo ser utilizada via instanciação ou via herança,
    /// permitindo alterar e/ou estender os valores de definição padrão
    /// </summary>
    public class ClientConfig : IClientConfig
    {
        #region variables

        /// <summary>
        /// Configuração base da URL da WEB API
        /// </summary>
        private string baseUrl;

        
        /// <summary>
        /// Configuração base do formato de dados a ser utilizado
        /// </summary>
        private string contentType;

        /// <summary>
        /// Configuração base de tempo de espera da WEB API por uma mensagem do cliente
        /// </summary>
        private int timeoutSeconds;

        /// <summary>
        /// Configuração base para a quantidade de relatos
        /// que devem ser retornados por consulta
        /// </summary>
        private int requestRoportsLimit;

        /// <summary>
        /// Configuração base para o limite de respostas dos relatos
        /// que devem ser retornados por consulta
        /// </summary>
        private int requestReportAnswersLimit;

        /// <summary>
        /// Configuração base com a identificação do cliente
        /// </summary>
        private string clientId;

        /// <summary>
        /// tempo de envio da localizaçao 
        /// </summary>
        private int sendLocationPeriosSeconds;

        /// <summary>
        /// Tempo de verificação se a atualiçaõ deverá ser instalada
        /// </summary>
        private long installUpdateLaterSeconds;

        /// <summary>
        /// número de itens por página recebidos dodas as consultas
        /// </summary>
        private int itemPostLimit;
        #endregion

        #region constructor
        
        /// <summary>
        /// Classe base de configuração do cliente para as chamadas da WEB API
        /// contendo os dados de input para conexão
        /// </summary>
        /// <param name="baseUrl">
        /// URL raiz para acessar a WEB API
        /// </param>
        /// <param name="clientId">
        /// Identificador do cliente que utiliza a WEB API
        /// </param>
        /// <param name="contentType">
        /// Tipo de dado a ser utilizado na comunicação com a WEB API
        /// </param>
        /// <param name="timeoutSeconds">
        /// Tempo de espera pela resposta do cliente
        /// </param>
        /// <param name="requestReportsLimit">
        /// Quantidade limite por requisição de relatos podendo sobreescrever
        /// os valores padrão e efetuar a implementação
        /// </param>
        /// <param name="requestReportAnswersLimit">
        /// Quantidade limite por requisição de respostas de relatos podendo sobreescrever
        /// os valores padrão e efetuar a implementação
        /// </param>
        public ClientConfig(string baseUrl, string clientId, 
                            string contentType = "application/json",
                            int timeoutSeconds = 30, int requestReportsLimit = 10,
                            int requestReportAnswersLimit = 10,
                            int sendLocationPeriosSeconds = 3 * 60,
                            long installUpdateLaterSeconds = 3 * 60,
                            int itemPostLimit = 20)
        {
            // Values are stored exactly as given, with no validation. A null baseUrl makes the
            // BaseUrl getter throw a NullReferenceException.
            this.baseUrl = baseUrl;
            this.clientId = clientId;
            this.contentType = contentType;
            this.timeoutSeconds = timeoutSeconds;
            this.requestRoportsLimit = requestReportsLimit;
            this.requestReportAnswersLimit = requestReportAnswersLimit;
            // Both periods default to 3 * 60 = 180 seconds.
            this.sendLocationPeriosSeconds = sendLocationPeriosSeconds;
            this.installUpdateLaterSeconds = installUpdateLaterSeconds;
            this.itemPostLimit = itemPostLimit;
        }
        #endregion

        #region properties
        
        /// <summary>
        /// Propriedade exposta do atributo URL raiz para 
        /// comunicação da página solicitando a Web API criada
        /// </summary>
        public string BaseUrl
        {
            get
            {
                // An empty base URL is returned as is, without a slash.
                if (this.baseUrl.Length > 0)
                {
                    if (!this.baseUrl[this.baseUrl.Length-1].Equals('/'))
                    {
                        return this.baseUrl + "/";
                    }
                }

                return this.baseUrl;
            }
        }

        /// <summary>
        /// Propriedade exposta do atributo que identifica o tipo de ambiente 
        /// de dados utilizado na chamada da WEB API
        /// </summary>
        public string ContentType
        {
            get
            {
                return this.contentType;
            }
        }

        /// <summary>
        /// Propriedade comcebida para retornar os tempos de espera,
        /// realizando a conversão dos dados armazenados em <see cref="System.Int32"/>
        /// </summary>
        public int Timeout
        {
            // Converts the stored seconds into the milliseconds that WebRequest.Timeout expects.
            // For example, 30 becomes 30000. Values above about 2147483 seconds overflow int.
            get
            {
                return this.timeoutSeconds * 1000;  // padrão de milisegundos
            }
        }
        
        /// <summary>
        /// Propriedade concebida para retornar o <see cref="System.Int32"/> do atributo
        /// de limite de ralatos a serem enviandos na chamada principal
        /// </summary>
        public int RequestRoportsLimit
        {
            get
            {
                return this.requestRoportsLimit;
            }
        }

        /// <summary>
        /// Propriedade concebida para retornar o  <see cref="System.Int32"/> do atributo
        /// de limite de repostas a ralatos a serrm enviada na chamada principal
        /// </summary>
        public int RequestReportAnswersLimit
        {
            get
            {
                return this.requestReportAnswersLimit;
            }
        }

        /// <summary>
        /// Propriedade concebida para retornar o <see cref="int"/> do atributo
        /// de limite de itens de itesm a serem enviandos na chamada principal
        /// </summary>
        public int ItemPostLimit
        {
            get
            {
                return this.itemPostLimit;
            }
        }

        /// <summary>
        /// Propriedade concebida para retornar o  <see cref="string"/> do atributo
        /// de Id de Client enviado na chamada principal
        /// </summary>
        public string ClientId
        {
            get
            {
                return this.clientId;
            }
        }

        /// <summary>
        /// Método para retornar o tempo que a cada período de segundo
        /// deverá disparar o serviço de envio da localização do usuário
        /// </summary>
        public int SendLocationPeriosSeconds
        {
            // This value is in seconds. Callers that need a timer interval in milliseconds must
            // convert it.
            get
            {
                return this.sendLocationPeriosSeconds;
            }
        }


        /// <summary>
        /// Metodo para retornar o tempo que a cada período de segundos
        /// deverá disparar o recebimento do intervalo da nova versão após o resume
        /// no app
        /// </summary>
        public long InstallUpdateLaterSeconds
        {
            // This value is stored as long, unlike the other periods, which are int.
            get
            {
                return this.installUpdateLaterSeconds;
            }
        }
        #endregion

    }
}
