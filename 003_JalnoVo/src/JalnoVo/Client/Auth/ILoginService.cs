/*
 * Contract for asynchronous login with a token and for logout.
 */
using System.Threading.Tasks;

namespace JalnoVo.Client.Auth
{
    public interface ILoginService
    {
        Task Login(string token);
        Task Logout();
    }
}
