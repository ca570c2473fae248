/*
 * Decorator for INoticeService that forwards each call by reflection to the wrapped service. Every
 * method builds an object array of its parameters in declaration order. It then looks up the
 * same-named public method on the wrapped object's runtime type and passes both to the TryInvoke
 * extension. Optional parameters such as localOnly are always passed explicitly, since the
 * reflected call does not fill in defaults.
 */
namespace EvvaZo.Speedy.Logic
{
    using Extensions;
    using Model.Results;
    using Protocol.Logic;

    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public class NoticeServiceWithExceptionInterception : INoticeService
    {
        readonly INoticeService decorated;

        public NoticeServiceWithExceptionInterception(INoticeService decorated)
        {
            this.decorated = decorated;
        }

        public ServiceResult<List<Protocol.Model.Data.NoticeDetail>> GetBy(Protocol.Model.Data.ChannelType channelType, DateTime? before, DateTime? after, bool localOnly = false)
        {
            #region 傳入參數
            // Nullable DateTime values are boxed here; a null before or after stays null in the
            // array and binds to the DateTime? parameter.
            var inArgs = new object[] { channelType, before, after, localOnly };
            #endregion

            // GetMethod by name alone needs GetBy to have exactly one public method of that name
            // on the wrapped type.
            return decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name)
                .TryInvoke<ServiceResult<List<Protocol.Model.Data.NoticeDetail>>>(decorated, inArgs);
        }

        public ServiceResult<List<Protocol.Model.Data.NoticeDetail>> GetUnreadsBy(Protocol.Model.Data.ChannelType channelType)
        {
            #region 傳入參數
            var inArgs = new object[] { channelType };
            #endregion

            return decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name)
                .TryInvoke<ServiceResult<List<Protocol.Model.Data.NoticeDetail>>>(decorated, inArgs);
        }

        public ServiceResult<int> CountBy(Protocol.Model.Data.ChannelType channelType, bool localOnly = false)
        {
            #region 傳入參數
            // Two elements in the same order as CountBy's parameters: the channel, then localOnly.
            var inArgs = new object[] { channelType, localOnly };
            #endregion

            return decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name)
                .TryInvoke<ServiceResult<int>>(decorated, inArgs);
        }

        public ServiceResult<Protocol.Model.Data.NoticeDetail> GetLastBy(Protocol.Model.Data.ChannelType channelType)
        {
            #region 傳入參數
            var inArgs = new object[] { channelType };
            #endregion

            return decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name)
                .TryInvoke<ServiceResult<Protocol.Model.Data.NoticeDetail>>(decorated, inArgs);
        }
    }
}
