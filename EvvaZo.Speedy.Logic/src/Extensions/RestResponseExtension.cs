/*
 * Uses the response body as the error text, or the transport error message when the body is empty.
 */
using RestSharp;

namespace EvvaZo.Speedy.Logic.Extensions
{
    internal static class RestResponseExtension
    {
        public static string GetErrorMessage(this IRestResponse me) => string.IsNullOrEmpty(me.Content) ? me.ErrorMessage : me.Content;
    }
}
