/*
 * Models for the content JSON that AppConfig.Content deserializes from the content manager: the
 * signed-in client, the client modules, the main menu and the last update value. Each JsonProperty
 * attribute ties a property to its JSON key. Renaming a property therefore leaves deserialization
 * unchanged, but changing an attribute string stops that field from loading. Image holds an id,
 * name and path; Url holds a mask and a link.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Core.BackendModels
{
    public class Content
    {
        public Content()
        {
        }

        [JsonProperty("client_info")]
        public ClientInfo ClientInfo { get; set; }

        [JsonProperty("client_modules")]
        public IList<ClientModule> ClientModules { get; set; }

        [JsonProperty("main_menu")]
        public IList<MainMenu> MainMenu { get; set; }

        [JsonProperty("lastUpdate")]
        public int LastUpdate { get; set; }
    }

    public class ClientInfo
    {
        public ClientInfo()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
    }

    public class Image
    {
        public Image()
        {
        }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }
    }

    public class Url
    {
        public Url()
        {
        }

        [JsonProperty("mask")]
        public string Mask { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }
    }
}
