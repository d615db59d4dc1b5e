/*
 * Stores and reads the request's RequestSettings in HttpContext.Items under one shared key, so
 * later code in the same request sees them.
 */
using Microsoft.AspNetCore.Http;
using GalmeRo.Common.Filters;

namespace GalmeRo.BusinessLogic.Services.Extensions
{
    public static class HttpContextExtensions
    {
        public static RequestSettings GetRequestSettings(
            this HttpContext context)
        {
            return (RequestSettings)(context?.Items["RequestSettings"]!);
        }

        public static void SetRequestSettings(
            this HttpContext context,
            RequestSettings requestSettings)
        {
            // Replaces any settings already stored for this request.
            context.Items["RequestSettings"] = requestSettings;
        }
    }
}
