/*
 * Drives the app through a scripted phone, where each Send call takes one or more gestures in
 * order and returns the resulting screen as text, and assertions match fragments of that text.
 * Each test but the tracking one begins from JobTests.Started; the tracking test starts the
 * service and phone itself so it can answer the opening note. Steps within a test depend on the
 * screen left by the one before, so reordering Send calls changes which screen a gesture lands on.
 * Settings tests also read the static Settings class and restart the app to check that values
 * survive.
 */
using System.Linq;
using IndustryReferences;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 5, 6, 9, 10 and 11 driven through the phone, and the settings where the app reads them.</summary>
    public class SearchJobTests
    {
        /// <summary>
        /// Delegates to the shared helper, and every test here compares its Length with the number
        /// of list rows it expects on the current screen.
        /// </summary>
        static string[] Rows(string screen) => JobTests.Rows(screen);

        [Fact]
        public void Job05_NewSearchWithTextLanguagesAndFilterShowsResultsPerLanguage()
        {
            // Both Search and Save stay disabled until a search term is typed, while English is
            // already listed as a language before anything is added.
            var phone = JobTests.Started();
            var screen = phone.Send("tap Search", "tap New search");
            Assert.Contains("[button Search (disabled)]", screen);
            Assert.Contains("[button Save (disabled)]", screen);
            screen = phone.Send("type searchEntry pump");
            Assert.Contains("[button Search]", screen);
            Assert.Contains("[button Save]", screen);

            // Tapping a language in the picker shows its checkbox as on, and Done returns to the
            // search form with each chosen language offering a Delete action.
            Assert.Contains("- German | [image icon_checkbox_on]", phone.Send("tap Add language", "tap German"));
            screen = phone.Send("tap Done");
            Assert.Contains("- English   {actions: Delete}", screen);
            Assert.Contains("- German   {actions: Delete}", screen);
            screen = phone.Send("tap Add filter");
            Assert.Contains("=== Filter ===", screen);
            // Counts beside a category name, here 21 under Industries and 16 under Pumps, come
            // from the filter screen.
            Assert.Contains("- Industries | 21", screen);
            Assert.Contains("- Pumps | 16", phone.Send("tap Industries"));
            Assert.Contains("- Pumps   {actions: Delete}", phone.Send("tap Pumps"));

            Assert.Contains("alert: Note: The search has been saved.", phone.Send("tap Save"));
            // Saving the same search a second time is refused with a different note, so the saved
            // list gets no duplicate; each alert must be answered before the next tap reaches the
            // screen.
            Assert.Contains("alert: Note: This search is already saved.", phone.Send("answer OK", "tap Save"));

            // Results come one page per language with arrows showing which neighbours exist:
            // English is first, so only the right arrow appears.
            screen = phone.Send("answer OK", "tap Search");
            Assert.Contains("=== Search results ===", screen);
            Assert.Contains("English (16)", screen);
            Assert.Contains("[image icon_arrow_right]", screen);
            Assert.DoesNotContain("[image icon_arrow_left]", screen);
            // With the default page length, 15 of the 16 English rows show at first and "(more
            // below)" marks the rest; one scroll brings the 16th.
            Assert.Equal(15, Rows(screen).Length);
            Assert.Contains("(more below)", screen);
            screen = phone.Send("scroll");
            Assert.Equal(16, Rows(screen).Length);
            Assert.DoesNotContain("(more below)", screen);
            // Swiping left moves to German, the last page, so the arrows flip and only the left
            // one remains.
            screen = phone.Send("swipe left");
            Assert.Contains("German (4)", screen);
            Assert.Contains("[image icon_arrow_left]", screen);
            Assert.DoesNotContain("[image icon_arrow_right]", screen);
            screen = phone.Send("tap Pumpwerk spart Strom");
            Assert.Contains("=== Pumpwerk spart Strom mit geregelten Antrieben ===", screen);
            Assert.Contains("[web] Pumpwerk spart Strom", screen);
        }

        [Fact]
        public void NewSearchRemovesLanguagesAndFiltersKeepsTheLastLanguageAndResets()
        {
            var phone = JobTests.Started();
            // English is already chosen, so tapping it in the picker leaves its checkbox on.
            var screen = phone.Send("tap Search", "tap New search", "tap Add language", "tap English");
            Assert.Contains("- English | [image icon_checkbox_on]", screen);
            screen = phone.Send("tap German", "tap Done", "action German Delete");
            Assert.DoesNotContain("German", screen);
            // After German is deleted, English is listed with no Delete action, so the last
            // language cannot be removed.
            Assert.Contains("- English\n", screen);

            // A filter alone enables Search even with an empty term, and deleting that filter
            // disables it again.
            screen = phone.Send("tap Add filter", "tap Technologies", "tap Drives");
            Assert.Contains("- Drives   {actions: Delete}", screen);
            Assert.Contains("[button Search]", screen);
            screen = phone.Send("action Drives Delete");
            Assert.DoesNotContain("Drives", screen);
            Assert.Contains("[button Search (disabled)]", screen);

            // A term of only spaces does not count as text, so Search stays disabled.
            Assert.Contains("[button Search (disabled)]", phone.Send("type searchEntry    "));
            phone.Send("type searchEntry pump", "tap Add language", "tap German", "tap Done", "tap Add filter", "tap Industries", "tap Chemicals");
            // Reset clears the term back to its placeholder, drops added languages back to English
            // alone and disables Save again.
            screen = phone.Send("tap Reset");
            Assert.Contains("[entry searchEntry: (Search term)]", screen);
            Assert.Contains("- English\n", screen);
            Assert.DoesNotContain("German", screen);
            Assert.Contains("[button Save (disabled)]", screen);
        }

        [Fact]
        public void Job06_HistoryAndSavedSearchesRerunAndDeleteFromOneListOnly()
        {
            var phone = JobTests.Started();
            // The results screen offers a save button in its toolbar, and after the save is
            // confirmed the toolbar is gone, so a search saves from there only once.
            var screen = phone.Send("tap Search", "tap New search", "type searchEntry pump", "tap Search");
            Assert.Contains("toolbar: [tb_save_search]", screen);
            screen = phone.Send("tap tb_save_search");
            Assert.Contains("alert: Note: The search has been saved.", screen);
            Assert.DoesNotContain("toolbar:", phone.Send("answer OK"));

            // Two steps back reach the search start, where the run search is listed in the history
            // under its term and language.
            screen = phone.Send("back", "back");
            Assert.Contains("- Search: pump | English", screen);
            // Rerunning from history gives 19 English results, all on one screen as the shared
            // helper reads them.
            Assert.Contains("English (19)", phone.Send("tap Search: pump"));
            Assert.Equal(19, Rows(JobTests.LastRowAppearsTwice(phone)).Length);
            Assert.Contains("- Search: pump | English", phone.Send("back", "tap Saved searches"));

            // Deleting the entry on the history screen empties only that list: the same search
            // still sits under Saved searches and can be rerun from there.
            Assert.Empty(Rows(phone.Send("back", "action pump Delete")));
            screen = phone.Send("tap Saved searches");
            Assert.Contains("- Search: pump | English", screen);
            Assert.Contains("English (19)", phone.Send("tap Search: pump"));
            // Rerunning from the saved list puts the search back into the history.
            Assert.Contains("- Search: pump | English", phone.Send("back", "back"));

            // Deleting from Saved searches likewise leaves the history entry, and only a second
            // Delete on the history screen removes it there.
            Assert.Empty(Rows(phone.Send("tap Saved searches", "action pump Delete")));
            Assert.Contains("- Search: pump | English", phone.Send("back"));
            Assert.Empty(Rows(phone.Send("action pump Delete")));
            Assert.Empty(Rows(phone.Send("tap Saved searches")));
        }

        [Fact]
        public void Job09_SettingsAreKeptAfterQuitAndANewStart()
        {
            var phone = JobTests.Started();
            var screen = phone.Send("menu", "tap Settings");
            // Defaults are 180 days, read news shown and tracking disabled.
            Assert.Contains("[picker newsAgePicker: 180 days]", screen);
            Assert.Contains("[image icon_checkbox_off] (tap)\n  Hide read news", screen);
            Assert.Contains("[image icon_checkbox_on] (tap)\n  Disable tracking", screen);
            // Pickers are set by index, and each tap on a checkbox row flips its value.
            phone.Send("pick newsAgePicker 0", "pick searchLengthPicker 1", "pick videoLengthPicker 2", "pick textSizePicker 2", "tap Hide read news", "tap Disable tracking");
            phone.Send("quit");

            // After quit, a fresh start must keep every changed value, and no alert appears on the
            // way in; index 0 of the age picker reads 30 days and index 2 of the text size reads
            // Large.
            phone = AppHost.StartAgain(out screen);
            Assert.DoesNotContain("alert:", screen);
            screen = phone.Send("menu", "tap Settings");
            Assert.Contains("[picker newsAgePicker: 30 days]", screen);
            Assert.Contains("[picker searchLengthPicker: 25]", screen);
            Assert.Contains("[picker videoLengthPicker: 30]", screen);
            Assert.Contains("[picker textSizePicker: Large]", screen);
            Assert.Contains("[image icon_checkbox_on] (tap)\n  Hide read news", screen);
            Assert.Contains("[image icon_checkbox_off] (tap)\n  Disable tracking", screen);
        }

        [Fact]
        public void NewsAgeAndReadHidingFilterTheNewsList()
        {
            var phone = JobTests.Started();
            // Limiting news to the newest age and hiding read items leaves 9 rows, so an older
            // item no longer shows.
            phone.Send("menu", "tap Settings", "pick newsAgePicker 0", "tap Hide read news");
            var screen = phone.Send("menu", "tap News");
            Assert.Equal(9, Rows(screen).Length);
            Assert.Contains("Conveyor drives for a fruit packing line", screen);
            Assert.DoesNotContain("Heat pump system warms a factory hall", screen);

            // Opening an article marks it read, so on return it drops out of the list and the menu
            // count falls to 8 as well.
            screen = phone.Send("tap Dairy upgrades", "back");
            Assert.Equal(8, Rows(screen).Length);
            Assert.DoesNotContain("Dairy upgrades", screen);
            Assert.Contains("| News | 8", phone.Send("menu"));
        }

        [Fact]
        public void SearchAndVideoLengthSetThePageSizes()
        {
            var phone = JobTests.Started();
            // Index 1 of the search length gives pages long enough for all 19 results, unlike the
            // default in Job05, so no "(more below)" appears.
            phone.Send("menu", "tap Settings", "pick searchLengthPicker 1", "pick videoLengthPicker 1");
            var screen = phone.Send("menu", "tap Search", "tap New search", "type searchEntry pump", "tap Search");
            Assert.Contains("English (19)", screen);
            Assert.Equal(19, Rows(screen).Length);
            Assert.DoesNotContain("(more below)", screen);

            // Videos apply their own length setting after a refresh, showing 13 rows with nothing
            // more below.
            screen = phone.Send("menu", "tap Videos", "refresh");
            Assert.Equal(13, Rows(screen).Length);
            Assert.DoesNotContain("(more below)", screen);
        }

        [Fact]
        public void TextSizePicksTheArticleStylesheetForNewAndOldArticles()
        {
            var phone = JobTests.Started();
            // With the default text size an older article links the default stylesheet.
            var screen = phone.Send("tap All news", "tap Control room for a sugar factory");
            Assert.Contains("link: http://localhost:5080/css/style_default.css", screen);
            // After choosing Large, the newer article links the big variant of its own stylesheet
            // family and the older one the big variant of the plain family, so each article keeps
            // its family and only the size part changes.
            phone.Send("menu", "tap Settings", "pick textSizePicker 2", "menu", "tap News");
            screen = phone.Send("tap Dairy upgrades");
            Assert.Contains("link: http://localhost:5080/css/style_kf_big.css", screen);
            Assert.DoesNotContain("style_kf_default.css", screen);
            screen = phone.Send("back", "tap Control room for a sugar factory");
            Assert.Contains("link: http://localhost:5080/css/style_big.css", screen);
            Assert.DoesNotContain("style_default.css", screen);
        }

        [Fact]
        public void TrackingFollowsTheNoteAnswerAndTheSetting()
        {
            // Starting without JobTests.Started leaves the opening note unanswered; answering Yes
            // turns tracking on in the static Settings.
            AppHost.StartService();
            var phone = AppHost.StartPhone(out _);
            phone.Send("answer Yes");
            Assert.False(Settings.TrackingDisabled);
            Assert.Contains("[analytics] page tracked: News", phone.Send("tap All news"));
            // Ticking Disable tracking stops page events, and ticking it again brings them back
            // for the next page opened.
            var screen = phone.Send("menu", "tap Settings", "tap Disable tracking");
            Assert.Contains("[image icon_checkbox_on] (tap)\n  Disable tracking", screen);
            Assert.DoesNotContain("[analytics]", phone.Send("menu", "tap Videos"));
            Assert.Contains("[analytics] page tracked: Videos", phone.Send("menu", "tap Settings", "tap Disable tracking", "menu", "tap Videos"));
        }

        [Fact]
        public void Job10_ImprintShowsTheVersionAndOpensNoticesAndLinks()
        {
            var phone = JobTests.Started();
            var screen = phone.Send("menu", "tap Imprint");
            Assert.Contains("=== Imprint ===", screen);
            Assert.Contains("Version 3.1.1", screen);
            // Tapping Imprint on this screen opens its web content, and a link inside that content
            // goes to the external browser rather than the app.
            screen = phone.Send("tap Imprint");
            Assert.Contains("[web] Imprint Publisher of this app.", screen);
            Assert.Contains("[browser opens] http://localhost:5080/", phone.Send("link http://localhost:5080/"));
            // Each notice opens as its own screen of web content, and back returns to the version
            // screen between them.
            Assert.Contains("=== Privacy policy ===\n  [web] Privacy policy", phone.Send("back", "tap Privacy policy"));
            Assert.Contains("=== Terms of use ===\n  [web] Terms of use", phone.Send("back", "tap Terms of use"));
            Assert.Contains("=== Open source ===\n  [web] Open source", phone.Send("back", "tap Open source"));
            Assert.Contains("Version 3.1.1", phone.Send("back"));
            // Both web entries hand their address to the external browser.
            Assert.Contains("[browser opens] https://webservices.siemens.com/", phone.Send("tap Automation on the web"));
            Assert.Contains("[browser opens] https://webservices.siemens.com/", phone.Send("tap All references on the web"));
        }

        [Fact]
        public void Job11_InfoOpensFromTheStartToolbarWithThreeSectionsAndDoneCloses()
        {
            var phone = JobTests.Started();
            var screen = phone.Send("tap Info");
            Assert.Contains("=== Info ===", screen);
            // Exactly three lines begin with the bullet, one for each section heading checked
            // below.
            Assert.Equal(3, screen.Split('\n').Count(line => line.StartsWith("  • ")));
            Assert.Contains("  News\n", screen);
            Assert.Contains("  Search\n", screen);
            Assert.Contains("  Favorites and videos\n", screen);
            // Done closes Info and returns to the start screen.
            Assert.Contains("=== Start ===", phone.Send("tap Done"));
        }
    }
}
