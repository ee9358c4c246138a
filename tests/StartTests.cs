using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsStartPageAndAsksTheTrackingNoteOnce()
        {
            AppHost.StartService();
            var phone = AppHost.StartPhone(out var screen);
            Assert.Contains("=== Start ===", screen);
            Assert.Contains("alert: Note", screen);
            screen = phone.Send("answer No");
            Assert.DoesNotContain("alert:", screen);
            Assert.False(IndustryReferences.Settings.TrackingNoteShown == false);
        }
    }
}
