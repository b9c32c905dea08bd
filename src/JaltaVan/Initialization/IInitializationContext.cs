/*
 * Declares a single query for whether the initialization context is fully set up.
 */
namespace JaltaVan.Initialization
{
    public interface IInitializationContext
    {
        bool IsContextSetupComplete();
    }
}
