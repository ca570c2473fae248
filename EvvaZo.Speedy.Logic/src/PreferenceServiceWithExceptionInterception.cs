/*
 * Wraps another preference service so that exceptions from its calls come back as failed results
 * instead of propagating.
 */
using System.Collections.Generic;
using System.Reflection;
using EvvaZo.Speedy.Logic.Extensions;
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Logic;
using EvvaZo.Speedy.Protocol.Model.Data;

namespace EvvaZo.Speedy.Logic
{
    public class PreferenceServiceWithExceptionInterception : IPreferenceService
    {
        private readonly IPreferenceService decorated;

        public PreferenceServiceWithExceptionInterception(IPreferenceService decorated)
        {
            this.decorated = decorated;
        }

        /// <summary>
        /// Looks up a method with this method's own name on the wrapped object's runtime type and
        /// invokes it there. The arguments are passed by position, so their order must match the
        /// wrapped declaration.
        /// </summary>
        public ServiceResult<List<NoticePreference>> GetBy(bool localOnly = false) => this.decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name) .TryInvoke<ServiceResult<List<NoticePreference>>>(this.decorated, localOnly);

        public ServiceResult Switch(ChannelType channelType, bool isActive) => this.decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name) .TryInvoke<ServiceResult>(this.decorated, channelType, isActive);
    }
}
