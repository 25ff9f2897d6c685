/*
 * Platform contract for background timers keyed by name: each starts with a millisecond period and
 * is stopped or reset by the same name.
 */
namespace PelvoFen.Interfaces
{
    public interface IBackgroundTimerPlatform
    {
        void StartTimer(string name, int periodMs);
        void StopTimer(string name);
        void Reset(string name);
    }
}
