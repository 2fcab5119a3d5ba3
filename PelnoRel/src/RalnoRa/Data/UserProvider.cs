/*
 * Stores users keyed by Id; lists the active ones, finds one by name and proposes the next Id.
 */
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class UserProvider : SimpleObjectProvider<UserBE>
    {
        public UserProvider() : base(user => user.Id)
        {
        }

        public List<UserBE> GetAllForLogin()
        {
            return GetAll().Where(user => user.Active).ToList();
        }

        /// <summary>
        /// A string argument picks this exact-name match, not the key lookup; to find a user by Id,
        /// pass an int.
        /// </summary>
        public UserBE Get(string name)
        {
            return GetAll().FirstOrDefault(user => user.Name == name);
        }

        public int GetNextFreeUserIdInt()
        {
            return NextId(user => user.Id);
        }
    }
}
