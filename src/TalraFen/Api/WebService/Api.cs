using Newtonsoft.Json.Linq;
using System;
using TalraFen.Api.Helper;

namespace TalraFen.Api.WebService
{
    /// <summary>
    /// API implementação generica da fachada local comum do uso das chamadas HTTP da WEB API personalizada,
    /// podendo sobrescrever seus comportamentos e métodos e efetuar o aprimoramento conforme necessário
    /// </summary>
    public class Api
    {
        #region variables

        /// <summary>
        /// Instâcia da classe de gerenciamento das chamadas da WEB API
        /// <see cref="FacadeApi"/>
        /// </summary>
        private FacadeApi facadeApi;

        #endregion

        #region ctor

        /// <summary>
        /// Construtor do objeto de APi generica da camada Facadei
        /// </summary>
        /// <param name="configuration">
        /// Configuração padrão do app
        /// </param>
        public Api(ClientConfig configuration)
        {
            // This check is always true inside the constructor, so each Api always creates its own
            // FacadeApi.
            if (this.facadeApi == null)
            {
                // Every call made through this Api shares that one FacadeApi. Its URL, body and
                // headers live on that instance, so concurrent calls on the same Api can overwrite
                // one another.
                this.facadeApi = new FacadeApi(configuration);
            }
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
            // The wrapper passes the call through to the facade. The PIN travels as a request
            // header, not in the URL.
            try
            {
                return this.facadeApi.getContentLoaderAgentAuth(pin, userId);
            }
            catch (Exception exError)
            {
                // The exception is rethrown unchanged in type, so callers still see WebException
                // for HTTP errors and JsonReaderException for bodies that cannot be parsed.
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
            // The result is null when the server answers with a success status other than 200.
            try
            {
                return this.facadeApi.getCustomLabels(clientId);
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
            // This is a GET, so the pending JsonData is not sent.
            try
            {

                return this.facadeApi.getClientSettings(clientId);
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
        public JObject getClientModules(string clientId)
        {
            // Same route as the overload below, but without the user segment.
            try
            {
                return this.facadeApi.getClientModules(clientId);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Unlike the other wrappers, this one has no try/catch. Exceptions from the facade reach
        /// the caller directly either way.
        /// </summary>
        public JObject GetClientModules(string clientId, int userId)
        {
            return this.facadeApi.getClientModules(clientId, userId);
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
            // The module id is inserted into the path without escaping, so it must not contain '/'
            // or '?'.
            try
            {
                return this.facadeApi.getRequestAndReportCategories(requestReportModuleId);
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
            // Posts the order to a URL with an empty id segment. The update path differs only by
            // carrying the order id.
            try
            {
                return this.facadeApi.createOrder(jsonContent);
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
            // Uses the same POST route as createOrder, with orderId filling the last segment.
            try
            {
                return this.facadeApi.updateOrder(orderId, jsonContent);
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
            // This request takes no parameters; the route is fixed.
            try
            {
                return this.facadeApi.getContentLoaderAvailableModules();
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
            // The JSON content is sent as the POST body, and userId becomes the last path segment.
            try
            {
                return this.facadeApi.contentLoaderUpload(userId, jsonContent);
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
            // Both ids become path segments, in the order event then user.
            try
            {
                return this.facadeApi.confirmEvent(eventId, userId, jsonContent);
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
        [Obsolete("ContentService class instead")]
        public JObject getUser(string userId)
        {
            // The attribute's message text differs from the one on the facade method it calls, but
            // both methods are marked Obsolete.
            try
            {
                return this.facadeApi.getUser(userId);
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
            // Posts to the fixed "api/user" route, with no id in the path.
            try
            {
                return this.facadeApi.createUser(jsonContent);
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
            // Posts to the same route as getUser, distinguished only by the HTTP method.
            try
            {
                return this.facadeApi.updateUser(userId, jsonContent);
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
            // The report body is sent as JSON, and userId becomes the path segment.
            try
            {
                return this.facadeApi.newRequestReport(userId, jsonContent);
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
            // A listing call that uses POST so that the JSON filter can travel in the body.
            try
            {
                return this.facadeApi.getRequestsReports(moduleId, jsonContent);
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
            // The listing of answers is also done by POST, for the same reason.
            try
            {
                return this.facadeApi.getRequestsReportsAnswers(requestReportItemId, jsonContent);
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
            // Posts the answer, with userId as the path segment.
            try
            {
                return this.facadeApi.sendRequestReportAnswer(userId, jsonContent);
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
            // Deletion also goes through POST, to a "delete" route.
            try
            {
                return this.facadeApi.deleteRequestReportAnswer(userId, jsonContent);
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
            // Posts to the "update-status" route.
            try
            {
                return this.facadeApi.updateRequestReportAnswer(userId, jsonContent);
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
            // This is a GET with no body.
            try
            {
                return this.facadeApi.hideRequestReport(moduleId);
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
            // notificationId becomes the path segment, and the new state travels in the body.
            try
            {
                return this.facadeApi.updateNotification(notificationId, jsonContent);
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
        public JObject getUpdates(string clientId, string jsonContent)
        {
            // The facade method behind this wrapper is marked Obsolete.
            try
            {
                return this.facadeApi.getUpdates(clientId, jsonContent);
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
            // A location update is posted to the client's route.
            try
            {
                return this.facadeApi.sendUserLocation(clientId, jsonContent);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// A paged listing posted with its JSON body. The page size itself is not read from
        /// configuration here.
        /// </summary>
        public JObject getItemPosts(string clientId, string jsonContent)
        {
            try
            {
                return this.facadeApi.getItemPosts(clientId, jsonContent);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// Posts a new item, with userId as the path segment.
        /// </summary>
        public JObject addItemPost(string userId, string jsonContent)
        {
            try
            {
                return this.facadeApi.addItemPost(userId, jsonContent);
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
            // Posts the cart contents for the client.
            try
            {
                return this.facadeApi.addSimpleOrder(clientId, jsonContent);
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
            // This is a GET with no body.
            try
            {
                return this.facadeApi.getTotalLikesPostsNumber(clientId);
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
            // The same call both marks and unmarks a like; the body decides which.
            try
            {
                return this.facadeApi.likeUnlikeItem(userId, jsonContent);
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
            // The path takes the user first and then the module.
            try
            {
                return this.facadeApi.getLikedItems(userId, moduleId);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }

        /// <summary>
        /// The JSON passes through unchanged as the POST body.
        /// </summary>
        public JObject addProduct(string moduleId, string clientId, string json)
        {
            try
            {
                return this.facadeApi.addProduct(moduleId, clientId, json);
            }
            catch (Exception exError)
            {
                throw exError;
            }
        }


        #endregion
    }
}
