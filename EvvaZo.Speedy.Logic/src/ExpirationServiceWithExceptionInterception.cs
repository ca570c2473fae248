/*
 * Decorator for IExpirationService that forwards GetAll by reflection to the same-named method on
 * the wrapped instance through TryInvoke.
 */
namespace EvvaZo.Speedy.Logic
{
    using Extensions;
    using Model.Results;
    using Protocol.Logic;

    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public class ExpirationServiceWithExceptionInterception : IExpirationService
    {
        readonly IExpirationService decorated;

        public ExpirationServiceWithExceptionInterception(IExpirationService decorated)
        {
            this.decorated = decorated;
        }

        public ServiceResult<List<Protocol.Model.Data.Expiration>> GetAll()
        {
            // GetAll takes no parameters, so an empty argument array is passed to the reflected
            // call.
            return decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name)
                .TryInvoke<ServiceResult<List<Protocol.Model.Data.Expiration>>>(decorated, Array.Empty<object>());
        }
    }
}
