/*
 * Joins position and company with ", " only when both are non-empty; for example, ("Dev", "")
 * gives "Dev".
 */
namespace SelviVio.Runtime.Core.Models.Users.Utils
{
    public static class UserInfoUtil
    {
        public static string GetInfo(string position, string company)
        {
            var symbol = position.Length > 0 && company.Length > 0 ? ", " : string.Empty;
            return position + symbol + company;
        }
    }
}
