/*
 * Holds a username and password pair, both as plain strings.
 */
namespace PelnoRel.Models
{
    public class Login
    {
        public string Username { get; set; }

        public string Password { get; set; }
    }
}
