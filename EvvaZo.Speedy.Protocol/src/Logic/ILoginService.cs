/*
 * Login contract with three sign-in routes: password, Facebook and Google. Each route takes a push
 * token and a device id and returns a two-value result of an int and a string.
 */
using EvvaZo.Speedy.Model.Results;

namespace EvvaZo.Speedy.Protocol.Logic
{
    /// <summary>
    /// 處理與會員認證相關的工作
    /// </summary>
    public interface ILoginService
    {
        ServiceResult<int, string> Login(string username, string password, string token, string deviceId);

        ServiceResult<int, string> FbLogin(string accessToken, string firebaseToken, string deviceId);

        ServiceResult<int, string> GoogleLogin(string accessToken, string firebaseToken, string deviceId);

        /// <summary>
        /// forcibly defaults to false, so a plain Logout() call takes the non-forced path.
        /// </summary>
        ServiceResult Logout(bool forcibly = false);

        ServiceResult Authorize();
    }
}
