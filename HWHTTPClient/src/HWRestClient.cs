using HWHTTPClient.bean;
using HWHTTPClient.core.rest;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace HWHTTPClient
{
    /// <summary>
    /// The shared IHWRestClient. A server name is host[:port][/path], http unless it names a scheme;
    /// each server name keeps its own client and cookie container, so a sign-in's session cookie
    /// goes with the later calls to that server.
    /// </summary>
    public class HWRestClient : IHWRestClient
    {
        private static HWRestClient _instance = new HWRestClient();

        private Dictionary<string, RestClient> _clients = new Dictionary<string, RestClient>();

        private HWRestClient()
        {
        }

        public static HWRestClient getInstance()
        {
            return _instance;
        }

        public T ExecuteGet4Json<T>(string serverDomainName, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new()
        {
            return Execute<T>(serverDomainName, BuildRequest(Method.GET, null, resource4URI, placeholders4URI));
        }

        public Task<T> ExecuteGet4JsonAsync<T>(string serverDomainName, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new()
        {
            return ExecuteAsync<T>(serverDomainName, BuildRequest(Method.GET, null, resource4URI, placeholders4URI));
        }

        public T ExecuteDelete4Json<T>(string serverDomainName, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new()
        {
            return Execute<T>(serverDomainName, BuildRequest(Method.DELETE, null, resource4URI, placeholders4URI));
        }

        public Task<T> ExecuteDelete4JsonAsync<T>(string serverDomainName, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new()
        {
            return ExecuteAsync<T>(serverDomainName, BuildRequest(Method.DELETE, null, resource4URI, placeholders4URI));
        }

        public T ExecutePost4Json<T>(string serverDomainName, object obj4RequestBody, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new()
        {
            return Execute<T>(serverDomainName, BuildRequest(Method.POST, obj4RequestBody, resource4URI, placeholders4URI));
        }

        public Task<T> ExecutePost4JsonAsync<T>(string serverDomainName, object obj4RequestBody, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new()
        {
            return ExecuteAsync<T>(serverDomainName, BuildRequest(Method.POST, obj4RequestBody, resource4URI, placeholders4URI));
        }

        public T ExecutePut4Json<T>(string serverDomainName,
            object obj4RequestBody, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new()
        {
            return Execute<T>(serverDomainName, BuildRequest(Method.PUT, obj4RequestBody, resource4URI, placeholders4URI));
        }

        public Task<T> ExecutePut4JsonAsync<T>(string serverDomainName,
            object obj4RequestBody, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new()
        {
            return ExecuteAsync<T>(serverDomainName, BuildRequest(Method.PUT, obj4RequestBody, resource4URI, placeholders4URI));
        }

        public T Execute<T>(string serverDomainName, RestRequest request) where T : new()
        {
            return ReadResult<T>(GetClient(serverDomainName).Execute(request));
        }

        public async Task<T> ExecuteAsync<T>(string serverDomainName, RestRequest request) where T : new()
        {
            return ReadResult<T>(await GetClient(serverDomainName).ExecuteAsync(request, CancellationToken.None));
        }

        public void ClearCookieContainer(string serverDomainName)
        {
            GetClient(serverDomainName).CookieContainer = new CookieContainer();
        }

        private RestClient GetClient(string serverDomainName)
        {
            lock (_clients)
            {
                RestClient client;
                if (!_clients.TryGetValue(serverDomainName, out client))
                {
                    client = new RestClient(serverDomainName.Contains("://") ? serverDomainName : "http://" + serverDomainName);
                    client.CookieContainer = new CookieContainer();
                    _clients.Add(serverDomainName, client);
                }
                return client;
            }
        }

        /// <summary>
        /// Fills each {name} of the resource with its URL-escaped value; a body goes as JSON.
        /// </summary>
        private static RestRequest BuildRequest(Method method, object obj4RequestBody, string resource4URI, Placeholder[] placeholders4URI)
        {
            foreach (Placeholder placeholder in placeholders4URI)
            {
                resource4URI = resource4URI.Replace("{" + placeholder.name + "}", Uri.EscapeDataString(placeholder.value));
            }
            RestRequest request = new RestRequest(resource4URI, method);
            if (obj4RequestBody != null)
            {
                request.AddParameter("application/json", JsonConvert.SerializeObject(obj4RequestBody), ParameterType.RequestBody);
            }
            return request;
        }

        /// <summary>
        /// No connection, or a status that is not success, throws.
        /// </summary>
        private static T ReadResult<T>(IRestResponse response)
        {
            if (!response.IsSuccessful)
            {
                throw new WebException(response.ResponseUri + ": " + (response.ErrorMessage ?? response.StatusCode.ToString()), response.ErrorException);
            }
            return JsonConvert.DeserializeObject<T>(response.Content);
        }
    }
}
