/*
 * Declares ITemplate<T>, an empty generic class with no members in this namespace.
 */
namespace Assets.Scripts.Launch.Template
{
    class ITemplate<T>
    {
    }
}
