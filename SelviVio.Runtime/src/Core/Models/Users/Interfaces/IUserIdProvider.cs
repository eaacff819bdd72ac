/*
 * Read-only contract exposing one integer user id to its consumers.
 */
namespace SelviVio.Runtime.Core.Models.Users.Interfaces {

    public interface IUserIdProvider {
        int UserId { get; }
    }
}
