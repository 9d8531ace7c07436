/*
 * Declares a REST client contract where GET, DELETE, POST and PUT each have a blocking method and
 * a Task-returning twin, addressed by a server domain name, a resource path and optional
 * Placeholder values. The new() constraint means every result type T needs a public parameterless
 * constructor. Execute and ExecuteAsync take a ready-built RestSharp RestRequest instead.
 */
using HWHTTPClient.bean;
using RestSharp;
using System.Net;
using System.Threading.Tasks;

namespace HWHTTPClient.core.rest
{
    public interface IHWRestClient
    {
        /// <summary>
        /// placeholders4URI is a params array, so callers may pass no Placeholder, several, or an
        /// existing array.
        /// </summary>
        T ExecuteGet4Json<T>(string serverDomainName, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new();

        Task<T> ExecuteGet4JsonAsync<T>(string serverDomainName, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new();

        T ExecuteDelete4Json<T>(string serverDomainName, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new();

        Task<T> ExecuteDelete4JsonAsync<T>(string serverDomainName, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new();

        /// <summary>
        /// POST and PUT differ from GET and DELETE only by obj4RequestBody, typed as object so any
        /// value fits.
        /// </summary>
        T ExecutePost4Json<T>(string serverDomainName, object obj4RequestBody, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new();

        /// <summary>异步 Post4Json 请求</summary>
        Task<T> ExecutePost4JsonAsync<T>(string serverDomainName, object obj4RequestBody, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new();

        T ExecutePut4Json<T>(string serverDomainName, 
            object obj4RequestBody, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new();

        Task<T> ExecutePut4JsonAsync<T>(string serverDomainName,
            object obj4RequestBody, string resource4URI,
            params Placeholder[] placeholders4URI) where T : new();

        T Execute<T>(string serverDomainName, RestRequest request) where T : new();

        Task<T> ExecuteAsync<T>(string serverDomainName, RestRequest request) where T : new();

        /// <summary>清除 某域里 的 Cookie</summary>
        /// <param name="serverDomainName"></param>
        void ClearCookieContainer(string serverDomainName);
    }
}
