/*
 * Declares two enums whose members take implicit values from zero, in declaration order.
 */
namespace IndustryReferences
{
	public enum InsertSearchType
	{
		Search,
		Save
	}

	public enum ImprintType
	{
		Imprint,
		PrivacyPolicy,
		TermsOfUse,
		OpenSource
	}
}
