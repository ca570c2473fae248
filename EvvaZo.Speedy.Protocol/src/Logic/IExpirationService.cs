/*
 * Contract that returns every Expiration entry, each with a name, avatar, optional date, URL and
 * product id.
 */
using System.Collections.Generic;
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Model.Data;

namespace EvvaZo.Speedy.Protocol.Logic
{
    public interface IExpirationService
    {
        ServiceResult<List<Expiration>> GetAll();
    }
}
