using MediaCUB;
using Xunit;

namespace MediaCUB.Tests
{
    /// <summary>
    /// Checks which HD address WatObject keeps from the WAT hdurl field and how it formats the
    /// duration.
    /// </summary>
    public class WatObjectTests
    {
        [Theory]
        [InlineData("rtmp://wat.tv/ondemand,http://wat.tv/video/hd.mp4?token=1", "http://wat.tv/video/hd.mp4")]
        [InlineData("http://wat.tv/video/hd.mp4", "http://wat.tv/video/hd.mp4")]
        [InlineData("rtmp://wat.tv/ondemand/hd.mp4", null)]
        [InlineData("", null)]
        public void HDUrlAndDurationComeFromTheWatRecord(string hdurl, string expectedHDUrl)
        {
            WatObject w = new WatObject(1, "Titre", 0, false, "", "", "", "", "", "", hdurl, "http://wat.tv/video/sd.mp4", 3725, 640, 360);

            Assert.Equal(expectedHDUrl, w.HDUrl);
            Assert.Equal("http://wat.tv/video/sd.mp4", w.Url);
            // 3725 seconds is 62 minutes and 5 seconds; the minutes are not turned into hours.
            Assert.Equal("62:05", w.Duration);
        }
    }
}
