/*
 * Stores PropPackNew rows keyed by integer, adding nothing to the base dictionary.
 */
using CSProtocol;

public class MountAttributePackData : TemplateDict<int, PropPackNew>
{

}
