using System;
using System.Threading;
using SimpleJSON;
using Xunit;

namespace Game.Tests.Rules
{
    public class TimeRulesTests : IDisposable
    {
        readonly RuleScene scene = new RuleScene();

        public void Dispose()
        {
            scene.Dispose();
        }

        // Hire, build and league timers: "hh:mm:ss", days in front with the locale's "L_Day", never negative;
        // the quest point timer (full = false) counts minutes past the hour.
        [Fact]
        public void SecondsToTimer_formats_hire_and_build_timers()
        {
            // "d" is the day word the timers put in front.
            TextController.Instance.ParseLanguageFile(JSONNode.Parse(RuleScene.J("{'L_Day':'d'}")));

            // 3725 s = 1 h 2 min 5 s.
            Assert.Equal("01:02:05", MainController.SecondsToTimer(3725));
            // 90061 s = 1 day + 3661 s, which is 01:01:01.
            Assert.Equal("1 d 01:01:01", MainController.SecondsToTimer(90061, true));
            Assert.Equal("00:00:00", MainController.SecondsToTimer(-30, true));
            // With full = false, 3725 s counts as 62 min 5 s.
            Assert.Equal("62:05", MainController.SecondsToTimer(3725, false));
        }

        // Shop stock and rush timers (Interface.GetTimeSpan) clamp a past end to zero; the expedition and daily
        // chest timers (TSToString) count hours beyond a day and show a past end as zero.
        [Fact]
        public void TimeSpans_of_the_windows_clamp_and_count_full_hours()
        {
            Assert.Equal(TimeSpan.Zero, Interface.GetTimeSpan(-5));
            Assert.Equal(new TimeSpan(1, 1, 1, 1), Interface.GetTimeSpan(90061));
            Assert.Equal(new TimeSpan(1, 1, 1, 1), MainController.GetTimeSpan(90061));
            // 90061 s = 25 h 1 min 1 s; the day is not split out.
            Assert.Equal("25:01:01", TimeController.TSToString(TimeSpan.FromSeconds(90061), TimeController.TimeFormat.HOURS));
            Assert.Equal("00:00:00", TimeController.TSToString(TimeSpan.FromSeconds(-10), TimeController.TimeFormat.HOURS));
        }

        // Every timer compares against the server time: the answer's timestamp, running on with the clock until the next one.
        [Fact]
        public void ServerTime_runs_on_between_answers()
        {
            ServerController.Instance.PingOk("{\"timestamp\":1000000}");
            // Sleeping just over a second lets the clock move on. The range allows for scheduling
            // delay.
            Thread.Sleep(1100);
            Assert.InRange(TimeController.ServerTime, 1000001, 1000003);
            // An earlier timestamp replaces the server time outright, even though it goes
            // backwards.
            ServerController.Instance.PingOk("{\"timestamp\":500}");
            Assert.InRange(TimeController.ServerTime, 500, 501);
        }
    }
}
