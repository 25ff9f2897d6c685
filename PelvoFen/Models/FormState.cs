namespace PelvoFen.Models
{
    /// <summary>
    /// How a form was closed.
    /// </summary>
    public class FormState
    {
        public enum State
        {
            Cancel,
            Save
        }
    }
}
