/*
 * A Reference kept as a favorite. The copy constructor turns any Reference into a Favorite by
 * copying each of its stored properties, including the read state.
 */
namespace IndustryReferences
{
    public class Favorite : Reference
    {
        public Favorite() : base() { }

        public Favorite(Reference item) : base()
		{
			ArticleID = item.ArticleID;
			Abstract = item.Abstract;
			Language = item.Language;
			LinkFilename = item.LinkFilename;
			NewsTitle = item.NewsTitle;
			OnlineDate = item.OnlineDate;
			Thumbnail = item.Thumbnail;
            IsRead = item.IsRead;
		}
    }
}
