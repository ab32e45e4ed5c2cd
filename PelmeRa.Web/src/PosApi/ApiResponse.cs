/*
 * Holds a result code, message and dynamically typed payload for responses.
 */
using System.Web;

namespace PelmeRa.Web.PosApi
{
    public class ApiResponse
    {
        public ApiResponseCode Code { get; set; }
        public string Message { get; set; }
        public dynamic  Data { get; set; }
    }
}
