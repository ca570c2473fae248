/*
 * Wraps another token service and forwards Modify through reflection, so any exception it throws
 * is returned as a failed result instead of propagating.
 */
using System.Reflection;
using EvvaZo.Speedy.Logic.Extensions;
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Logic;

namespace EvvaZo.Speedy.Logic
{
    public class TokenServiceWithExceptionInterception : ITokenService
    {
        private readonly ITokenService decorated;

        public TokenServiceWithExceptionInterception(ITokenService decorated)
        {
            this.decorated = decorated;
        }

        /// <summary>
        /// Arguments are passed by position and must follow the wrapped declaration's order.
        /// </summary>
        public ServiceResult Modify(string token, string deviceId, string key) => this.decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name).TryInvoke<ServiceResult>(this.decorated, token, deviceId, key);
    }
}
