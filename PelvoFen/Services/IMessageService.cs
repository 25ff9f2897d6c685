/*
 * Contract for showing a text message; it returns a Task so callers can await it.
 */
using System.Threading.Tasks;

namespace PelvoFen.Services
{
    public interface IMessageService
    {
        Task ShowAsync(string message);
    }
}
