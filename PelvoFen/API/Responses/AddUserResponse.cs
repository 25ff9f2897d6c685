/*
 * Holds a user's id, name and password; IsActive is true unless set to false.
 */
namespace PelvoFen.Api.Responses
{
    public class AddUserResponse
    {
        public int Id { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
