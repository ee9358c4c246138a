/*
 * Declares two enums whose members are numbered implicitly from zero, so reordering changes their
 * values.
 */
namespace IndustryReferences
{
	public enum ReferenceType
	{
		Old,
		New
	}

	public enum SearchAction
	{
		None,
		New,
		Text,
		Filter,
		Error
	}
}
