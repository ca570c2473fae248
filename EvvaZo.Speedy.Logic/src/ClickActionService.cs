/*
 * Exposes the click-action value as ServiceResult strings, forwarding GetValue to
 * IClickActionValue.Get and PeekValue to Peek and always reporting success.
 */
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Logic;
using EvvaZo.Speedy.Protocol.Physical;

namespace EvvaZo.Speedy.Logic
{
    public class ClickActionService : IClickActionService
    {
        readonly IClickActionValue clickActionValue;

        public ClickActionService(IClickActionValue clickActionValue)
        {
            this.clickActionValue = clickActionValue;
        }

        public ServiceResult<string> GetValue()
        {
            return ServiceResult<string>.Success(clickActionValue.Get());
        }

        public ServiceResult<string> PeekValue()
        {
            return ServiceResult<string>.Success(clickActionValue.Peek());
        }
    }
}
