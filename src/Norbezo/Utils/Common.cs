/*
 * Small static helpers: two ways to test internet access, a HEAD probe for a remote file, and
 * Unix-time conversion. The ping check depends only on the local network state and an ICMP echo,
 * while CheckInternetConnection needs the configured server to echo back a posted value.
 */
using RestSharp;
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;

namespace Norbezo.Utils
{
    public static class Common
    {
        public static bool CheckForInternetConnectionByPing()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }

            // Pings a fixed public host with a 2000 ms timeout. Any status other than success
            // falls through to false.
            string host = "8.8.8.8";
            Ping ping = new Ping();
            try
            {
                PingReply reply = ping.Send(host, 2000);
                if (reply.Status == IPStatus.Success)
                    return true;
            }

            catch (Exception ex)
            {
                Console.WriteLine("Réseau indisponible " + ex);
                return false;
            }

            return false;
        }

        /// <summary>
        /// timeout is in seconds; the default of 10 becomes 10000 ms. Returns true only when the
        /// response body is exactly the JSON echo of the posted value, so a failed or timed-out
        /// request gives false.
        /// </summary>
        public static bool CheckInternetConnection(int timeout = 10)
        {
            var client = new RestClient(ConfigurationManager.AppSettings["InternetCheckUrl"] ?? "http://licences.bellabex.example/api");
            var request = new RestRequest()
            {
                Resource ="test"
            };
            Console.WriteLine("timeout " + timeout);
            request.Timeout = timeout*1000;

            request.Method = Method.POST;
            request.AddParameter("value", "Bellabex");
            IRestResponse response = client.Execute(request);
            Console.WriteLine(response.Content == "{\"value\":\"Bellabex\"}");
            return response.Content== "{\"value\":\"Bellabex\"}" ;
            
        }

        public static bool FileExistOnUrl(string url)
        {
            bool result = false;
            HttpWebResponse  response = null;
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "HEAD";
            try
            {
                response = (HttpWebResponse)request.GetResponse();
             }
            catch (WebException)
            {
                result = false;
                /* A WebException will be thrown if the status of the response is not `200 OK` */
            }
            finally
            {
                // Any response object, whatever its status, sets the result to true. A
                // WebException leaves response null, so the result stays false.
                if (response != null)
                {
                    result = true;
                    response.Close();
                }

            }

            return result;
        }

        public static long UnixTimeNow()
        {
            // The cast to long truncates to whole seconds.
            return (long)DateTime.UtcNow.ToUnixTime().TotalSeconds;
        }

        public static TimeSpan ToUnixTime(this DateTime date)
        {
            return date - new DateTime(1970, 1, 1, 0, 0, 0);
        }
    }
}
