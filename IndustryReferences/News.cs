/*
 * A Reference kept as a news item; it adds nothing of its own.
 */
namespace IndustryReferences
{
    public class News : Reference
    {
		public News() : base(){}
    }
}
