/*
 * A search filter stored through SQLite with an auto-numbered ID and tied to a search by SearchId.
 * HasSubkey and Count exist only in memory and are not stored.
 */
using SQLite;

namespace IndustryReferences
{
    public class FilterItem
	{
        [PrimaryKey, AutoIncrement]
		public int ID { get; set; }

		public string Name { get; set; }
		public string Key { get; set; }
		public int SearchId { get; set; }

        [Ignore]
        public bool HasSubkey { get; set; }
        [Ignore]
        public int Count { get; set; }
        [Ignore]
        public bool ShowCount 
        { 
            get
            {
                // Any non-zero Count, negative values included, shows the count.
                if (Count != 0)
                {
                    return true;
                }
                return false;
            }
        }

		public FilterItem() { }

		public FilterItem(string name, string key, int searchId)
		{
			Name = name;
			Key = key;
			SearchId = searchId;
		}

        /// <summary>
        /// Builds a display item: HasSubkey defaults to true and Count to 0, which hides the count.
        /// </summary>
        public FilterItem(string name, string key, bool hasSubkey = true, int count = 0)
		{
			Name = name;
			Key = key;
			HasSubkey = hasSubkey;
            Count = count;
		}
    }
}
