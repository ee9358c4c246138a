/*
 * Declares an integer badge count that can be both set and read back.
 */
namespace IndustryReferences
{
    public interface INotification
    {
        void UpdateBadge(int count);

        int GetBadge();
    }
}
