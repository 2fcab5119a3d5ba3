/*
 * A user keyed by Id; only Active users are listed for login.
 */
namespace RalnoRa.Entities
{
    public class UserBE
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public int PictureId { get; set; }

        public bool Active { get; set; }
    }
}
