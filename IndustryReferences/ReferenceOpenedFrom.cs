/*
 * Declares one enum whose four members take implicit values zero through three.
 */
namespace IndustryReferences
{
	public enum ReferenceOpenedFrom
	{
		Start,
		News,
		Search,
		Favorites
	}
}
