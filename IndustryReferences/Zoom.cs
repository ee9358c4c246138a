/*
 * Declares one enum whose three members take implicit values zero through two.
 */
namespace IndustryReferences
{
	public enum Zoom
	{
		Small,
		Default,
		Big
	}
}
