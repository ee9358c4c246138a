// The Android head's resource ids, as the Android build generates them from Resources/.
namespace IndustryReferences.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int app_icon = 0x7f020000;
        }

        public partial class Id
        {
            public const int sliding_tabs = 0x7f050000;
            public const int toolbar = 0x7f050001;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }

        public partial class Style
        {
            public const int MyTheme = 0x7f040000;
        }
    }
}
