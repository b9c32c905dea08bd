/*
 * Shake modes: none, position only, rotation only, or both.
 */
namespace JaltaVan.Shared
{
	public enum ShakeType
	{
		None,
		Position,
		Rotation,
		Both,
	}
}
