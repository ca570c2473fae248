/*
 * Decorator for ILoginService that sends every call through reflection to the wrapped service.
 * Each method packs its parameters into an object array in declaration order. It then finds the
 * wrapped type's public method with the current method's name and passes both to the TryInvoke
 * extension. Adding an overload with one of these names to the wrapped type would make the
 * GetMethod lookup ambiguous.
 */
namespace EvvaZo.Speedy.Logic
{
    using Extensions;
    using Model.Results;
    using Protocol.Logic;

    using System;
    using System.Reflection;

    public class LoginServiceWithExceptionInterception : ILoginService
    {
        readonly ILoginService decorated;

        public LoginServiceWithExceptionInterception(ILoginService decorated)
        {
            this.decorated = decorated;
        }

        public ServiceResult<int, string> Login(string username, string password, string token, string deviceId)
        {
            #region 傳入參數
            // Order must match Login's parameters, because the reflected call binds arguments by
            // position.
            var inArgs = new object[] { username, password, token, deviceId };
            #endregion

            return decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name)
                .TryInvoke<ServiceResult<int, string>>(decorated, inArgs);
        }

        public ServiceResult<int, string> FbLogin(string accessToken, string firebaseToken, string deviceId)
        {
            #region 傳入參數
            var inArgs = new object[] { accessToken, firebaseToken, deviceId };
            #endregion

            return decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name)
                .TryInvoke<ServiceResult<int, string>>(decorated, inArgs);
        }

        public ServiceResult<int, string> GoogleLogin(string accessToken, string firebaseToken, string deviceId)
        {
            #region 傳入參數
            var inArgs = new object[] { accessToken, firebaseToken, deviceId };
            #endregion

            return decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name)
                .TryInvoke<ServiceResult<int, string>>(decorated, inArgs);
        }

        public ServiceResult Logout(bool forcibly = false)
        {
            #region 傳入參數
            // The forcibly value is passed explicitly, so the wrapped method's default is not
            // relied on through reflection.
            var inArgs = new object[] { forcibly };
            #endregion

            return decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name)
                .TryInvoke<ServiceResult>(decorated, inArgs);
        }

        public ServiceResult Authorize()
        {
            // Authorize has no parameters, hence the empty argument array.
            return decorated.GetType().GetMethod(MethodBase.GetCurrentMethod().Name)
                .TryInvoke<ServiceResult>(decorated, Array.Empty<object>());
        }
    }
}
