using System;
using System.Collections.Generic;
using TalraFen.Api.Helper;
using Newtonsoft.Json.Linq;

namespace TalraFen.Api.WebService
{
    /// <summary>
    /// Classe responsável pela musculatura das requisições
    /// contendo o tratamento de <see cref="BaseRequest"/> com overwrite
    /// permitindo que possa ser gerado uma camada FacadeApi proprietária,
    /// e assim, gerar métodos públicos para chamadas personalizadas 
    /// da WEB API, utilizando os métodos de persistência de comunicação 
    /// Get e Post 
    /// </summary>
    /// <remarks>
    /// Usuário essa implementação para a lógica das chamadas HTTP, 
    /// efetuando a herança
    /// somente quando necessário havendo a necessidade de editar e sobrescrever o método
    /// </remarks>
    public class FacadeApi : BaseRequest
    {
        #region constructor
        
        /// <summary>
        /// Construtor do FacadeApi, efetuando a inicialização das propriedades
        /// da configuração do cliente antes de enviar solicitar a chamada da WEB API
        /// </summary>
        /// <param name="configuration">
        /// Configurações básicas chamada do app da WEB API
        /// </param>
        public FacadeApi(ClientConfig configuration)
        {
            // A null configuration is accepted here and fails only when a request is built.
            this.Configuration = configuration;
            // The collection starts empty and is cleared after every request, so headers never
            // carry over between calls.
            this.HeadersCollection = new Dictionary<string, string>();
        }

        #endregion

        #region methods

        /// <summary>
        /// Método responsável autenticar os dados de login e senha do funcionário
        /// personalizador de conteúdo
        /// </summary>
        /// <param name="pin">
        /// Senha de acesso ao sistema
        /// </param>
        /// <param name="userId">
        /// Id do Personalizadr de Conteúdo que fará Login
        /// </param>
        /// <returns>
        /// Obtendo com sucesso os dados de funcionário, retorna do login,
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject getContentLoaderAgentAuth(string pin, String userId)
        {
            // The PIN is added as the "Pin" header for this one GET and then cleared.
            // Dictionary.Add would throw ArgumentException if "Pin" were still present, for
            // example from another call in progress on the same instance.
            try
            {
                // assinando objeto para validar a palavra passe
                this.HeadersCollection.Add("Pin", pin);
                // The header is set before RequestUrl and before Proxy, so it is already in the
                // collection when the request is built.
                this.RequestUrl = string.Format("api/content-loader/auth-agent/{0}", userId);

                return this.Proxy(Helper.RequestType.Get);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pelo recebimento da customização do aplicativo
        /// por exemplo, descrição do menu item
        /// </summary>
        /// <param name="clientId">
        /// Identificador do cliente que faz a requisição
        /// </param>
        /// <returns>
        /// Obtendo com sucesso os dados de configuração retorna,
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject getCustomLabels(string clientId)
        {
            try
            {
                // The URL is built as, for example, "api/custom-labels/7". That value persists on
                // the instance until the next call.
                this.RequestUrl = string.Format("api/custom-labels/{0}", clientId);
                return this.Proxy(Helper.RequestType.Get);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pelo recebimento da lista de módulos disponíveis 
        /// dentro das configurações do cliente solicitado
        /// </summary>
        /// <param name="clientId">
        /// Identificador do cliente que faz a requisição
        /// </param>
        /// <returns>
        /// Obtendo com sucesso os dados de configuração retorna lista de módulos do app,
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject getClientSettings(string clientId)
        {
            try
            {
                // The route is the client resource itself, without any sub-path.
                this.RequestUrl = string.Format("api/client/{0}", clientId);
                return this.Proxy(Helper.RequestType.Get);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }


        /// <summary>
        /// Método responsável pelo recebimento da lista de módulos disponívei 
        /// dentro das configurações do cliente solicitado
        /// </summary>
        /// <param name="clientId">
        /// Identificador do cliente que faz a requisição
        /// </param>
        /// <returns>
        /// Obtendo com sucesso os dados de configuração retorna lista de módulos do app,
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject getClientModules(string clientId)
        {
            try
            {
                // With clientId "7", the URL is "api/client/7/modules".
                this.RequestUrl = string.Format("api/client/{0}/modules", clientId);
                return this.Proxy(Helper.RequestType.Get);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Same route as the overload above, with userId appended as one more segment. For example,
        /// clientId "7" and userId 12 give "api/client/7/modules/12".
        /// </summary>
        public JObject getClientModules(string clientId, int userId)
        {
            // userId is an int, so string concatenation formats it in culture-invariant digits.
            RequestUrl = string.Format("api/client/{0}/modules", clientId) + "/" + userId;
            return this.Proxy(RequestType.Get);

        }


        /// <summary>
        /// Método responsável pelo recebimento da lista de módulos disponíveis 
        /// dentro das configurações do cliente solicitado
        /// </summary>
        /// <param name="requestReportModuleId">
        /// Identificador da lista de Categorias do módulo de Relato
        /// </param>
        /// <returns>
        /// Obtendo com sucesso os dados o JObject com a lista de categorias de
        /// eventos, ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject getRequestAndReportCategories(string requestReportModuleId)
        {
            try
            {
                // The id is not escaped before being inserted into the path.
                this.RequestUrl = 
                    string.Format("api/request-report/request-categories/{0}", 
                    requestReportModuleId);
                return this.Proxy(Helper.RequestType.Get);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pelo recebimento da confirmação de criação do 
        /// relato iniciado pelo cliente ou incluindo as imagens ao evento inserido
        /// </summary>
        /// <param name="jsonContent">
        /// Identificador da lista de Categorias do módulo de Relato
        /// </param>
        /// <returns>
        /// Obtendo com sucesso os dados o JObject com a lista de categorias de
        /// eventos, ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject createOrder(string jsonContent)
        {
            try
            {
                // For every POST method, the body is set before the URL. Both must be in place
                // before Proxy, because HttpPost reads them at that point.
                this.JsonData = jsonContent;
                // Formatting with string.Empty leaves a trailing slash:
                // "api/order-catalog/order/".
                this.RequestUrl = string.Format("api/order-catalog/order/{0}", string.Empty);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pelo recebimento da confirmação de de alteração do 
        /// relato iniciado pelo cliente ou incluindo as imagens ao evento inserido
        /// </summary>
        /// <param name="orderId">
        /// Identificador do Resultado Eelto Inserido do módulo de Relato
        /// </param>
        /// <param name="jsonContent">
        /// Identificador da lista de Categorias do módulo de Relato
        /// </param>
        /// <returns>
        /// Obtendo com sucesso os dados o JObject com a lista de categorias de
        /// eventos, ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject updateOrder(string orderId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // With orderId "42", the URL is "api/order-catalog/order/42". An empty orderId
                // gives the same URL as createOrder.
                this.RequestUrl = string.Format("api/order-catalog/order/{0}", orderId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pelo recebimento da lota de módulos
        /// que pode ser criado conteúdo pelo Personalizador de conteúdo
        /// </summary>
        /// <returns>
        /// Obtendo com sucesso os dados o JObject com a lista de modules,
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject getContentLoaderAvailableModules()
        {
            try
            {
                // This route is fixed and takes no parameters.
                this.RequestUrl = "api/content-loader/available-modules";
                return this.Proxy(Helper.RequestType.Get);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método para fazer o enviar um conteúdo para Publicação no servidor
        /// </summary>
        /// <param name="userId">
        /// Identificador do usuário Perssonlizador de Conteúdo
        /// </param>
        /// <param name="jsonContent">
        /// Conteúdo do Objeto a ser Submetido (Conversão do Objeto para JSON)
        /// </param>
        /// <returns>
        /// JObject com o retorno do Envio do Conteúdo a ser Publicado
        /// </returns>
        public JObject contentLoaderUpload(string userId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // With userId "5", the URL is "api/content-loader/content/save/5".
                this.RequestUrl = string.Format("api/content-loader/content/save/{0}", userId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pelo recebimento da confirmação de criação do 
        /// relato iniciado pelo cliente ou incluindo as imagens ao evento inserido
        /// </summary>
        /// <param name="eventId">
        /// Identificador do evento.
        /// </param>
        /// <param name="userId">
        /// Identificador do usuário que registra a leitura do evento
        /// </param>
        /// <param name="jsonContent">
        /// Identificador da lista de Categorias do módulo de Relato
        /// </param>
        /// <returns>
        /// Obtendo com sucesso os dados o JObject com a lista de categorias de
        /// eventos, ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject confirmEvent(string eventId, string userId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // With eventId "3" and userId "5", the URL is "api/event-confirm/3/5".
                this.RequestUrl = string.Format("api/event-confirm/{0}/{1}", eventId, userId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// >Método responsável pelo recebimento da lista de módulos disponibilizados 
        /// pelo usuário que solicitou dentro do app de acordo as suas permissões de 
        /// acesso e aos grupos aos quais faz parte dentro do app.
        /// Deve retornar os módulos de acordo o cliente selecionado irá chamar outros métodos
        /// </summary>
        /// <param name="userId">
        /// Identificador do usuário do app
        /// </param>
        /// <returns>
        /// Obtendo com sucesso os dados de configurações do usuário retornados deve retornar,
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        [Obsolete("UserService class instead")]
        public JObject getUser(string userId)
        {
            try
            {
                // This is a GET, so any JsonData left from an earlier POST is ignored.
                this.RequestUrl = string.Format("api/user/{0}", userId);
                return this.Proxy(Helper.RequestType.Get);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável por efetuar o cadastro do usuário selecionado
        /// na chamada após a solicitação para cadastro
        /// </summary>
        /// <param name="jsonContent">
        /// conteúdo em formato Json de um objeto UserAccountFormat representando o
        /// usuário a ser efetuado o cadastro da conta no App
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor
        /// de acordo com a classe UserAccountFormat
        /// retorna o status do registro da confirmação do usuário cadastrado
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        [Obsolete("UserService class instead")]
        public JObject createUser(string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // The route has no id; the user data travels only in the body.
                this.RequestUrl = "api/user";
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável por efetuar a alteração do cadastro do usuário conectado
        /// na chamada após a solicitação de atualização do perfil /registro
        /// </summary>
        /// <param name="jsonContent">
        /// conteúdo em formato Json de um objeto UserAccountFormat representando o
        /// usuário a ser efetuado a alteração do cadastro da conta no App
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor
        /// de acordo com a classe UserAccountFormat
        /// retorna o status do registro da confirmação do usuário alterado
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        [Obsolete("UserService class instead")]
        public JObject updateUser(string userId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // Same path as getUser. The POST method is what makes this an update.
                this.RequestUrl = string.Format("api/user/{0}", userId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável por efetuar a reportagem que será enviada por meio
        /// de objeto requestReportCommit
        /// </summary>
        /// <param name="jsonContent">
        /// conteúdo em formato Json de um objeto RequestReportObjFormat representando o
        /// relato a a ser enviado
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidorde acordo a
        /// com RequestReportObjFormat
        /// retorna o status do registro da confirmação do relato enviado
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject newRequestReport(string userId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // With userId "5", the URL is "api/request-report/new/5".
                this.RequestUrl = string.Format("api/request-report/new/{0}", userId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pelo recebimento da listagem de request-report criados 
        /// para o módulo selecionado de RequestReportObjFormat em json
        /// </summary>
        /// <param name="jsonContent">
        /// conteúdo em formato Json de um objeto RequestReportObjFormat em json 
        /// contendo o RequestReportObjFormat representando o
        /// relato a a ser enviado do módulo
        /// </param>
        /// <param name="moduleId">
        /// Identificador do módulo requisitado
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor andendo a requisição 
        /// da lista de relatos deo moduleId efetuando a chamada RequestReportObjFormat
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject getRequestsReports(string moduleId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // A listing done by POST so the filter JSON can travel in the body.
                this.RequestUrl = string.Format("api/request-report/all/{0}", moduleId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pelo recebimento da listagem de de respostas de request-report 
        /// do módulo selecionado de RequestReportObjFormat em json
        /// </summary>
        /// <param name="requestReportItemId">
        /// Identificador do item do relato criado no módulo
        /// </param>
        /// <param name="jsonContent">
        /// conteúdo em formato Json de um objeto RequestReportObjFormat em json 
        /// contendo o RequestReportObjFormat representando o
        /// relato a a ser enviado do módulo
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor andendo a requisição 
        /// da lista de relatos do moduleId efetuando a chamada RequestReportObjFormat
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject getRequestsReportsAnswers(string requestReportItemId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // The path segment is the report item id, not a module id.
                this.RequestUrl = string.Format("api/request-report/request-get-answers/{0}", requestReportItemId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pela confirmação da criação da resposta efetuada pelo usuário
        /// no resposta do relato criado no módulo selecionado de RequestReportObjFormat em json
        /// </summary>
        /// <param name="userId">
        /// Identificador do usuário do app
        /// </param>
        /// <param name="jsonContent">
        /// conteúdo em formato Json de um objeto RequestReportObjFormat em json 
        /// contendo o RequestReportObjFormat representando o
        /// relato a a ser enviado do módulo
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor andendo a requisição 
        /// da lista de relatos do moduleId efetuando a chamada RequestReportObjFormat
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject sendRequestReportAnswer(string userId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // The path carries the user id; the answer data travels in the body.
                this.RequestUrl = string.Format("api/request-report/answer/{0}", userId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }


        /// <summary>
        /// Método responsável pela confirmação da exclusão do relato pelo usuário que o criou
        /// no módulo selecionado de RequestReportObjFormat em json
        /// </summary>
        /// <param name="userId">
        /// Identificador do usuário do app
        /// </param>
        /// <param name="jsonContent">
        /// conteúdo em formato Json de um objeto RequestReportObjFormat em json 
        /// contendo o RequestReportObjFormat representando o
        /// relato a a ser enviado do módulo
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor andendo a requisição 
        /// da lista de relatos do moduleId efetuando a chamada RequestReportObjFormat
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject deleteRequestReportAnswer(string userId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // Deletion is sent as a POST to a "delete" route.
                this.RequestUrl = string.Format("api/request-report/delete/{0}", userId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }


        /// <summary>
        /// Método responsável pela confirmação da alteração do relato pelo usuário que o criou
        /// (Fechar o relato) 
        /// no módulo selecionado de RequestReportObjFormat em json
        /// </summary>
        /// <param name="userId">
        /// Identificador do usuário do app
        /// </param>
        /// <param name="jsonContent">
        /// conteúdo em formato Json de um objeto RequestReportObjFormat em json 
        /// contendo o RequestReportObjFormat representando o
        /// relato a a ser enviado do módulo
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor andendo a requisição 
        /// da lista de relatos do moduleId efetuando a chamada RequestReportObjFormat
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject updateRequestReportAnswer(string userId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // The status change travels in the body.
                this.RequestUrl = string.Format("api/request-report/update-status/{0}", userId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        ///  Método responsável pela confirmação das visibilidades do navigationDrawer 
        /// </summary>
        /// <param name="moduleId">
        /// Identificador do usuário do app do relato
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor viibilidade ou não do item no 
        /// navigation Drawer
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject hideRequestReport(string moduleId)
        {
            try
            {
                // This is a GET; the module id is the only input.
                this.RequestUrl = string.Format("api/request-report/hide-request/{0}", moduleId);
                return this.Proxy(Helper.RequestType.Get);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pela confirmação da alteração da notificação para 
        /// tornar a mesma lida ou excluída
        /// o relato pelo usuário que o criou no módulo selecionado de RequestReportObjFormat em json
        /// </summary>
        /// <param name="notificationId">
        /// Identificador da notificação
        /// </param>
        /// <param name="jsonContent">
        /// conteúdo em formato Json de um objeto RequestReportObjFormat em json 
        /// contendo o RequestReportObjFormat representando o
        /// relato a a ser enviado do módulo
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor andendo a requisição 
        /// da lista de relatos do moduleId efetuando a chamada RequestReportObjFormat
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject updateNotification(string notificationId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // With notificationId "9", the URL is "api/notification/edit/9".
                this.RequestUrl = string.Format("api/notification/edit/{0}", notificationId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pela confirmação da carga de atualizações
        /// referente ao módulo solicitado
        /// </summary>
        /// <param name="clientId">
        /// Identificador do cliente que solicitou
        /// </param>
        /// <param name="jsonContent">
        /// conteúdo em formato Json de um objeto ReturnDatasForApplyUpdates em json 
        /// contendo o ReturnDatasForApplyUpdates representando a
        /// lista de itens a seram atualizados dos módulos
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor andendo a requisição 
        /// da lista de relatos do moduleId efetuando a chamada ReturnDatasForApplyUpdates
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        [Obsolete("ContentService class instead")]
        public JObject getUpdates(string clientId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // With clientId "7", the URL is "api/get-updates/7".
                this.RequestUrl = string.Format("api/get-updates/{0}", clientId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pelo envio da localização atual do usuário
        /// referente ao módulo solicitado
        /// </summary>
        /// <param name="clientId">
        /// Identificador do cliente que solicitou
        /// </param>
        /// <param name="jsonContent">
        /// conteúdo em formato Json de um objeto UserLocationFormat em json 
        /// contendo o UserLocationFormat representando a
        /// localização atual do usuário
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor andendo a requisição 
        /// efetuando a chamada UserLocationFormat
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject sendUserLocation(string clientId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // Locations are posted to the "geo-marketing" route for each client.
                this.RequestUrl = string.Format("api/geo-marketing/{0}", clientId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        public JObject getItemPosts(string clientId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // The paging data, if any, must be in jsonContent. No limit from ClientConfig is
                // added here.
                this.RequestUrl = string.Format("api/item-posts/all/{0}", clientId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        public JObject addItemPost(string userId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // This route has no "item-posts" prefix, unlike the listing route.
                this.RequestUrl = string.Format("api/add-post/{0}", userId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável pelo envio das informações do carrinho para o backend
        /// referente ao módulo solicitado
        /// </summary>
        /// <param name="clientId">
        /// Identificador do cliente que solicitou
        /// </param>
        /// <param name="jsonContent">
        /// conteúdo em formato Json com as informações do carrinho
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor andendo a requisição 
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject addSimpleOrder(string clientId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // With clientId "7", the URL is "api/add-simple-order/7".
                this.RequestUrl = string.Format("api/add-simple-order/{0}", clientId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }



        /// <summary>
        /// Método responsável pelo recebimento da numero de total de itens de 
        /// POSTS recebidos pelo modulo ItemPost
        /// </summary>
        /// <param name="clientId">
        /// Identificador do cliente
        /// </param>
        /// <returns>
        /// Obtendo com sucesso os dados para a chamada o numero total de itens recebidos
        /// para montagem do evento para buscar mais itens no scroll down
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject getTotalLikesPostsNumber(string clientId)
        {
            try
            {
                // This is a GET with the client id as the only segment.
                this.RequestUrl = string.Format("api/get-like-post-numbers/{0}", clientId);
                return this.Proxy(Helper.RequestType.Get);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Método responsável por marcar ou desmarcar o like de um item
        /// </summary>
        /// <param name="userId">
        /// Identificador do usuário
        /// </param>
        /// <param name="jsonContent">
        /// conteúdo em formato Json do item
        /// </param>
        /// <returns>
        /// Objeto Jobject recebeu o retorno do servidor
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject likeUnlikeItem(string userId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // One route both marks and unmarks a like; the body decides which.
                this.RequestUrl = string.Format("api/like-item/{0}", userId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }


        /// <summary>
        /// Método responsável pelo recebimento dos itens marcados com like
        /// pelo usuário no módulo
        /// </summary>
        /// <param name="userId">
        /// Identificador do usuário
        /// </param>
        /// <param name="moduleId">
        /// Identificador do Módulo
        /// </param>
        /// <returns>
        /// Obtendo com sucesso os dados a lista de itens marcados
        /// ou uma mensagem de erro solicitada pelo 
        /// backend ou pelo operador da rede
        /// </returns>
        public JObject getLikedItems(string userId, string moduleId)
        {
            try
            {
                // The order of the two segments is user first, then module.
                this.RequestUrl = string.Format("api/get-liked-items/{0}/{1}", userId, moduleId);
                return this.Proxy(Helper.RequestType.Get);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        public JObject addProduct(string moduleId, string clientId, string jsonContent)
        {
            try
            {
                this.JsonData = jsonContent;
                // The order of the two segments is module first, then client. This is the reverse
                // of the order of the Api wrapper's first two parameters only in name; the values
                // are passed straight through.
                this.RequestUrl = string.Format("api/add-simple-product/{0}/{1}", moduleId, clientId);
                return this.Proxy(Helper.RequestType.Post);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }


        #endregion

    }
}
