/*
 * Exposes HTTP POST endpoints that validate a card request, build a device-specific card operator
 * from its device type, copy the request's password, port, sector and beep settings onto it, and
 * run one read, write, sendout or clear operation. Every endpoint runs CheckRequest first and
 * returns its message without touching hardware on failure. It then wraps the device call so that
 * any exception becomes an unsuccessful JsonResponse carrying the exception message.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using LocalService.Service.ICCard;
using LocalService.Service.Models;
using LocalService.Service.Models.Card;

namespace LocalService.Service.Controllers
{
    public class CardController : ApiController
    {
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so a request with several bad
        /// fields reports only the earliest one; message is set on every path, empty on success.
        /// </summary>
        private bool CheckRequest(BaseCardRequest request, out string message)
        {
            // Sector must be 1 to 15 inclusive; 0 and 16 are both rejected.
            if (request.CardArea < 1 || request.CardArea > 15)
            {
                message = "扇区必须是[1~15]之间的数字";
                return false;
            }

            // DeviceType is compared as a string, so "07" or " 7" fail even though they look
            // numeric.
            var validTypes = new List<string>() { "1", "2", "3", "4", "5", "6", "7" };
            if (!validTypes.Contains(request.DeviceType))
            {
                message = "未支持的设备类型标识";
                return false;
            }

            // Device type "7" is the only type allowed to omit the password; for types "1" to "6",
            // null or "" is rejected.
            var passType = new List<string>() { "7" };
            if (string.IsNullOrEmpty(request.CardPassword) && !passType.Contains(request.DeviceType))
            {
                message = "密码参数不能为空";
                return false;
            }

            // Port is likewise matched as an exact string from "0" to "4".
            var validPorts = new List<string>() { "0", "1", "2", "3", "4" };
            if (!validPorts.Contains(request.Port))
            {
                message = "错误的端口设置（0~4）";
                return false;
            }

            message = string.Empty;
            return true;
        }

        [HttpPost]
        public JsonResponse Read(ReadCardRequest request)
        {
            JsonResponse result = new JsonResponse();

            string message;
            if (!CheckRequest(request, out message))
            {
                result.IsSuccess = false;
                result.Message = message;
                return result;
            }

            try
            {
                // The operator is configured through properties before the call, so these
                // assignments must precede Read; a failure in Create or in the device call is
                // turned into IsSuccess false by the catch below.
                BaseCardOperator card = CardOperatorFactory.Create(request.DeviceType);
                card.CardPassword = request.CardPassword;
                card.Port = request.Port;
                card.CardArea = request.CardArea;
                card.IsBeep = request.IsBeep;

                // Read fills up to three strings through ref parameters; whatever they hold
                // afterward is returned in Data even when Read reports failure.
                string cardStr1 = null, cardStr2 = null, cardStr3 = null;
                result.IsSuccess = card.Read(ref cardStr1, ref cardStr2, ref cardStr3);
                result.Data = new
                {
                    CardStr1 = cardStr1,
                    CardStr2 = cardStr2,
                    CardStr3 = cardStr3
                };
            }
            catch (Exception e)
            {
                result.IsSuccess = false;
                result.Message = e.Message;
            }

            return result;
        }

        [HttpPost]
        public JsonResponse Write(WriteCardRequest request)
        {
            JsonResponse result = new JsonResponse();

            string message;
            if (!CheckRequest(request, out message))
            {
                result.IsSuccess = false;
                result.Message = message;
                return result;
            }

            try
            {
                BaseCardOperator card = CardOperatorFactory.Create(request.DeviceType);
                card.CardPassword = request.CardPassword;
                card.Port = request.Port;
                card.CardArea = request.CardArea;
                card.IsBeep = request.IsBeep;

                result.IsSuccess = card.Write(request.CardStr1, request.CardStr2, request.CardStr3);
            }
            catch (Exception e)
            {
                result.IsSuccess = false;
                result.Message = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Takes the same request shape as Write and passes the three card strings to the
        /// operator's Sendout instead of Write.
        /// </summary>
        [HttpPost]
        public JsonResponse Sendout(WriteCardRequest request)
        {
            JsonResponse result = new JsonResponse();

            string message;
            if (!CheckRequest(request, out message))
            {
                result.IsSuccess = false;
                result.Message = message;
                return result;
            }

            try
            {
                BaseCardOperator card = CardOperatorFactory.Create(request.DeviceType);
                card.CardPassword = request.CardPassword;
                card.Port = request.Port;
                card.CardArea = request.CardArea;
                card.IsBeep = request.IsBeep;

                result.IsSuccess = card.Sendout(request.CardStr1, request.CardStr2, request.CardStr3);
            }
            catch (Exception e)
            {
                result.IsSuccess = false;
                result.Message = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Clear needs no card strings, only the shared device settings that CheckRequest
        /// validates.
        /// </summary>
        [HttpPost]
        public JsonResponse Clear(ClearCardRequest request)
        {
            JsonResponse result = new JsonResponse();

            string message;
            if (!CheckRequest(request, out message))
            {
                result.IsSuccess = false;
                result.Message = message;
                return result;
            }

            try
            {
                BaseCardOperator card = CardOperatorFactory.Create(request.DeviceType);
                card.CardPassword = request.CardPassword;
                card.Port = request.Port;
                card.CardArea = request.CardArea;
                card.IsBeep = request.IsBeep;

                result.IsSuccess = card.Clear();
            }
            catch (Exception e)
            {
                result.IsSuccess = false;
                result.Message = e.Message;
            }

            return result;
        }
    }
}
