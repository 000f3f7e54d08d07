/*
 * Tests SuperTimer's keyed coroutines, message waits, world time, formatting and error reporting,
 * and NetTime's error end; EnergyTests checks the energy refill by world time. Coroutines are
 * started under string keys with CoroutineStart and stopped by the same key. The test coroutines
 * write into arrays passed in, so a test can read what they did after stepping frames with Engine.
 */
using System;
using System.Collections;
using UnityEngine;
using Xunit;

namespace DungeonChess.Tests
{
    public class TimerTests
    {
        [Fact]
        public void NetTimeEndsWithAnErrorAndItsTimeoutDoesNotOverwriteIt()
        {
            NetTime.StartGetTime(0, 0.5f);
            Engine.Frames(2);
            // An IsDone of 3 is the end the test name calls an error; it must still be 3 after the
            // timeout would have passed.
            Assert.Equal(3, NetTime.IsDone);
            Engine.Frames(30);
            Assert.Equal(3, NetTime.IsDone);
        }

        /// <summary>
        /// Adds one to counter[0] on each frame, with no end until its key is stopped.
        /// </summary>
        private static IEnumerator Count(int[] counter)
        {
            while (true)
            {
                counter[0]++;
                yield return SuperTimer.WaitFrame(1);
            }
        }

        [Fact]
        public void StoppingAKeyStopsOnlyItsCoroutines()
        {
            int[] a = { 0 }, b = { 0 };
            SuperTimer.CoroutineStart(Count(a), "TimerTests.a");
            SuperTimer.CoroutineStart(Count(b), "TimerTests.b");
            Engine.Frames(3);
            SuperTimer.CoroutineStop("TimerTests.a");
            int stoppedAt = a[0];
            Engine.Frames(3);
            SuperTimer.CoroutineStop("TimerTests.b");
            // a stays where it was stopped, and b, started in the same frame, counted three more
            // frames: stopped at 3, a stays 3 and b reaches 6.
            Assert.Equal(stoppedAt, a[0]);
            Assert.Equal(stoppedAt + 3, b[0]);
        }

        private static IEnumerator WaitTarget(object[] got)
        {
            // The wait ends only when the filter returns true. The filter accepts strings only and
            // stores the accepted one in got[0].
            yield return SuperTimer.WaitMsg(MSG_SelectMark.Select, o =>
            {
                if (o is string)
                {
                    got[0] = o;
                    return true;
                }
                return false;
            });
            // Reached only after the wait ends, so got[1] shows whether the filter accepted a
            // message.
            got[1] = "done";
        }

        [Fact]
        public void WaitMsgEndsOnlyOnAMessageItsFilterTakes()
        {
            var got = new object[2];
            SuperTimer.CoroutineStart(WaitTarget(got), "TimerTests.msg");
            // An int on the awaited message and a string on a different message must both leave
            // the wait running.
            SuperTimer.PostMsg(MSG_SelectMark.Select, 5);
            SuperTimer.PostMsg(MSG_Home.ItemClick, "other message");
            Engine.Frames(2);
            Assert.Null(got[1]);
            SuperTimer.PostMsg(MSG_SelectMark.Select, "grid");
            Engine.Frames(2);
            Assert.Equal("grid", got[0]);
            Assert.Equal("done", got[1]);
        }

        [Fact]
        public void AStoppedWaitNoLongerHearsItsMessage()
        {
            var got = new object[2];
            SuperTimer.CoroutineStart(WaitTarget(got), "TimerTests.stopped");
            Engine.Frame();
            SuperTimer.CoroutineStop("TimerTests.stopped");
            Engine.Frame();
            // Posted after the stop, and the filter must never see it.
            SuperTimer.PostMsg(MSG_SelectMark.Select, "grid");
            Assert.Null(got[0]);
        }

        [Fact]
        public void WorldTimeMovesOnFromTheSyncAndTimePassCountsInItsUnit()
        {
            var start = new DateTime(2020, 1, 1, 12, 0, 0);
            SuperTimer.SynWorldTime(start);
            Engine.Frames(60);
            // 60 frames move world time by 2 seconds: 2 in unit 0 (seconds) and 2/60 in unit 1
            // (minutes).
            Assert.Equal(2, SuperTimer.TimePass(start, 0), 3);
            Assert.Equal(2 / 60.0, SuperTimer.TimePass(start, 1), 3);
            Assert.Equal(start, SuperTimer.Parse("2020-01-01 12:00:00"));
            // 3665 seconds are 1 hour, 1 minute and 5 seconds; a negative count formats as zero.
            Assert.Equal("01:01:05", SuperTimer.GameTimeFormat(3665));
            Assert.Equal("00:00:00", SuperTimer.GameTimeFormat(-4));
        }

        [Fact]
        public void AnErrorInACoroutineReachesOnError()
        {
            string message = null;
            Action<SuperTimer.ErrorLog> onError = log => message = log.message;
            SuperTimer.OnError += onError;
            SuperTimer.CoroutineStart(Throw(), "TimerTests.error");
            Engine.Frames(2);
            SuperTimer.OnError -= onError;
            // The exception's message reaches OnError; the handler is removed before the assert,
            // so other tests are not affected.
            Assert.Equal("broken", message);
        }

        private static IEnumerator Throw()
        {
            yield return SuperTimer.WaitFrame(1);
            throw new InvalidOperationException("broken");
        }
    }
}

namespace DungeonChess.Tests
{
    /// <summary>
    /// Checks that CheckEnergy adds energy for the world time passed since recordTime, caps it at
    /// the maximum energy, and moves recordTime so that leftover seconds are banked.
    /// </summary>
    public class EnergyTests
    {
        [Fact]
        public void EnergyRefillsByWorldTimeAndBanksTheRemainder()
        {
            Game.Ready();
            SuperTimer.SynWorldTime(new DateTime(2021, 5, 1, 8, 0, 0));
            // 圣骑士: energy 3, one point every 5 minutes.
            var hero = HeroData.Creat(ConfigDataBase.GetData<HeroConfig>("圣骑士"));
            hero.actProperty[GameProperty.nenergy] = 1;
            // 760 seconds at one point per 300 gives two points, which brings 1 to 3; the 160
            // seconds left over stay banked in recordTime.
            hero.saver.recordTime = SuperTimer.Now.AddSeconds(-760);
            hero.CheckEnergy();
            Assert.Equal(3, hero.actProperty[GameProperty.nenergy]);
            Assert.Equal(160, SuperTimer.TimePass(hero.saver.recordTime, 0), 1);

            hero.actProperty[GameProperty.nenergy] = 0;
            // 20 minutes would give four points, but energy stops at 3 and a full bar banks
            // nothing, so 0 seconds are left passed.
            hero.saver.recordTime = SuperTimer.Now.AddMinutes(-20);
            hero.CheckEnergy();
            Assert.Equal(3, hero.actProperty[GameProperty.nenergy]);
            Assert.Equal(0, SuperTimer.TimePass(hero.saver.recordTime, 0), 1);
        }
    }
}
