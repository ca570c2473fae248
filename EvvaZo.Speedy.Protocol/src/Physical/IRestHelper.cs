/*
 * Wraps RestSharp with one call per HTTP verb: GET, POST, PATCH and DELETE. Each call takes a
 * resource path and returns the IRestResponse; POST and PATCH also send a body object.
 */
using RestSharp;

namespace EvvaZo.Speedy.Protocol.Physical
{
    public interface IRestHelper
    {
        IRestResponse Get(string resource);

        IRestResponse Post(string resource, object body);

        IRestResponse Patch(string resource, object body);

        IRestResponse Delete(string resource);
    }
}
