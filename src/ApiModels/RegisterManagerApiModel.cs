using System;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using TELVAREN.BravaFen.Runner.Api;
using TELVAREN.BravaFen.Runner.Types;
using TELVAREN.BravaFen.Runner.Utils;

namespace TELVAREN.BravaFen.Runner.ApiModels
{
    /// <summary>
    /// The device's calls to the server, through one Refit client. A call that fails, for want of
    /// a server or with an error status, answers IsSuccessStatusCode false instead of throwing.
    /// </summary>
    public static class RegisterManagerApiModel
    {
        private static ApiInterface _client;
        private static string _clientBaseUrl;

        /// <summary>
        /// Made anew only when the server setting changes.
        /// </summary>
        internal static ApiInterface Client
        {
            get
            {
                string baseUrl = UrlUtils.ApiBaseUrl;
                if (_client == null || _clientBaseUrl != baseUrl)
                {
                    _client = RestService.For<ApiInterface>(baseUrl);
                    _clientBaseUrl = baseUrl;
                }
                return _client;
            }
        }

        public static Task<ExtendedAPIResponse> DeviceExists(string id)
        {
            return Call(Client.getDeviceExists(id));
        }

        public static Task<ExtendedAPIResponse> GenerateToken(string deviceId)
        {
            return Call(Client.getGenerateToken(deviceId));
        }

        public static Task<ExtendedAPIResponse> DeviceRegisterRequest(string email, string deviceId, string deviceName)
        {
            return Call(Client.postDeviceRegisterRequest(new RegisterDeviceRequestBody() { email = email, deviceId = deviceId, deviceName = deviceName }));
        }

        internal static async Task<ExtendedAPIResponse> Call<T>(Task<ApiResponse<T>> request)
        {
            try
            {
                using (ApiResponse<T> response = await request)
                {
                    return new ExtendedAPIResponse() { IsSuccessStatusCode = response.IsSuccessStatusCode, Content = response.Content };
                }
            }
            catch (HttpRequestException ex)
            {
                Console.WriteLine("RegisterManagerApiModel: " + ex.Message);
                return new ExtendedAPIResponse() { IsSuccessStatusCode = false };
            }
        }
    }
}
