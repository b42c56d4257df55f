/*
 * Wraps RestSharp calls so that a transport error becomes an ApplicationException that keeps the
 * original as its inner exception. A call without an error yields the response's deserialized
 * Data.
 */
using RestSharp;
using System;
using System.Threading.Tasks;

namespace Norbezo.Utils
{
    public class RestRequestUtils
    {
        public static T Execute<T>(RestClient client, RestRequest request) where T : new()
        {
            IRestResponse<T> response = client.Execute<T>(request);

            if (response.ErrorException != null)
            {
                throw new ApplicationException("Error retrieving response.  Check inner details for more info.", response.ErrorException);
            }
            return response.Data;
        }

        public static Task<T> ExecuteAsync<T>(RestClient client, RestRequest request) where T : new()
        {
            var taskCompletionSource = new TaskCompletionSource<T>();
            // Turns RestSharp's callback into a Task through the TaskCompletionSource. The
            // callback completes it once, either with the data or with the wrapped error.
            client.ExecuteAsync<T>(request, response =>
            {
                if (response.ErrorException != null)
                {
                    // The error ends the caller's task.
                    taskCompletionSource.SetException(new ApplicationException("Error retrieving response.  Check inner details for more info.", response.ErrorException));
                    return;
                }
                taskCompletionSource.SetResult(response.Data);
            });

            return taskCompletionSource.Task;
        }


    }
}
