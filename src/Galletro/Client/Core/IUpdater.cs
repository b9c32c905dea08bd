/*
 * Declares a single Update call that takes an int tick.
 */
namespace Galletro.Client.Core
{
    public interface IUpdater
    {
        void Update(int nTick);
    }
}
