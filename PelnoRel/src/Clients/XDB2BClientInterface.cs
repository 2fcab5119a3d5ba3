/*
 * Contract for asynchronously fetching the current SharedConfig list with a username and password.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelnoRel.Models;

namespace PelnoRel.Clients
{
    public interface XDB2BClientInterface
    {
       Task<List<SharedConfig>> GetCurrentSharedConfigs(string username, string password);
    }
}
