/*
 * Password recovery input (a code and a password) and its result; the result is built through Fail
 * or Success, and only Success sets Email and sets isSuccess to true.
 */
namespace QuabeZo.Shared.Models
{
    public class RecoverPasswordDto
    {
        public string Code { get; set; }
        public string Password { get; set; }
    }

    public class RecoverPasswordResultDto
    {
        public string Email { get; set; }
        public bool isSuccess { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Email stays null on failure.
        /// </summary>
        public static RecoverPasswordResultDto Fail(string msg)
        {
            return new RecoverPasswordResultDto() { isSuccess = false, Message = msg };
        }

        public static RecoverPasswordResultDto Success(string email, string msg)
        {
            return new RecoverPasswordResultDto() { Email = email, isSuccess = true, Message = msg };
        }
    }
}
