/*
 * Declares HTTP endpoints as a Refit interface, so Refit generates the client at runtime. Each
 * method sends one GET query or POST body and returns an ApiResponse wrapping the status and typed
 * content.
 */
using TELVAREN.BravaFen.Runner.Types;
using Refit;
using System.Threading.Tasks;

namespace TELVAREN.BravaFen.Runner.Api
{
    public interface ApiInterface
    {
        [Get("/v1/device/isExist")]
        Task<ApiResponse<DeviceExistsResponse>> getDeviceExists([Query("id")] string id);

        [Get("/v1/socket/generateToken")]
        Task<ApiResponse<TokenData>> getGenerateToken([Query("deviceId")] string deviceId);

        [Post("/v1/device/register")]
        Task<ApiResponse<RegisterDeviceResponse>> postDeviceRegisterRequest([Body] RegisterDeviceRequestBody registerDeviceRequestBody);

        /// <summary>
        /// Whatever serializer Refit is configured with turns the body into the request payload.
        /// </summary>
        [Post("/v1/analysis/save")]
        Task<ApiResponse<AnalysisResultPostResponse>> postAnalysisResult([Body] AnalysisResultBody analysisResultBody);

    };
}
