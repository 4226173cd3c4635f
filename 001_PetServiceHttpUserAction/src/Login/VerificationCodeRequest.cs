namespace PetService.Http.Login
{
    /// <summary>
    /// 发送验证码: 给手机号/邮箱，或给当前用户绑定的手机/邮箱
    /// </summary>
    public static class VerificationCodeRequest
    {
        /// <summary>
        /// Response here is the empty nested class and not the login Response.
        /// </summary>
        public static Task<HttpBaseResponse<Response>> SendAsync(string phone)
        {
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.SendPhoneCodeAPI, new { phone }, null);
        }

        public static Task<HttpBaseResponse<Response>> SendAsyncEmail(string email)
        {
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.SendEmailCodeAPI, new { email }, null);
        }

        /// <summary>
        /// There is no body, so the code is sent to the phone bound to the current user.
        /// VerifyPhoneCodeByUser checks it.
        /// </summary>
        public static Task<HttpBaseResponse<Response>> SendAsyncPhoneByuser()
        {
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.SendUserPhoneCodeAPI, null, null);
        }

        public static Task<HttpBaseResponse<Response>> SendAsyncEmailByuser()
        {
            return HttpManager.Instance.PostAsync<Response>(LoginHttpUrl.SendUserEmailCodeAPI, null, null);
        }

        public class Response
        {
        }
    }
}
