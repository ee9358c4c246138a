/*
 * Declares eight action values, covering showing pages, searching and opening references.
 */
namespace IndustryReferences
{
    public enum DoAction
    {
        ShowNews, ShowNewSearch, ShowFavorites, ShowVideos, SearchText, SearchFilter, SearchError, OpenReference
    }
}
