/*
 * Wraps another IChannelService and forwards GetBy by looking up the same-named public method on
 * the wrapped object's runtime type. It then hands that method, the wrapped instance and the
 * argument array to the TryInvoke extension.
 */
namespace EvvaZo.Speedy.Logic
{
    using Extensions;
    using Model.Results;
    using Protocol.Logic;

    using System.Collections.Generic;
    using System.Reflection;

    public class ChannelServiceWithExceptionInterception : IChannelService
    {
        readonly IChannelService decorated;

        public ChannelServiceWithExceptionInterception(IChannelService decorated)
        {
            this.decorated = decorated;
        }

        public ServiceResult<List<Protocol.Model.Data.NoticeChannel>> GetBy(bool localOnly)
        {
            #region 傳入參數
            // The array is the reflected call's argument list, so its order and count must match
            // GetBy's parameters.
            var inArgs = new object[] { localOnly };
            #endregion

            return decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name)
                .TryInvoke<ServiceResult<List<Protocol.Model.Data.NoticeChannel>>>(decorated, inArgs);
        }
    }
}
