/*
 * Two-method contract: one call starts threads, the other stops them.
 */
namespace TrackIS.SharedMethods.Interfaces
{
    public interface IThreadController
    {
        void StartThreads();
        void StopThreads();
    }
}
