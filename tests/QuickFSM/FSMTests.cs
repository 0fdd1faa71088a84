using System;
using System.Collections.Generic;
using QuickFSM;
using Xunit;

namespace Tests.QuickFSM {
    public class FSMTests {
        public enum S { A, B, C }

        private readonly List<string> _log = new List<string>();
        private string Log => string.Join(" ", _log);
        private string Only(string kinds) => string.Join(" ", _log.FindAll(l => kinds.IndexOf(l[0]) >= 0));

        // Logs e/u/x + state for entry, update and exit, and s + both states for each switch.
        private UncleanFSM<S> Make() {
            var fsm = new UncleanFSM<S>(S.A);
            foreach (S a in Enum.GetValues(typeof(S))) {
                var s = a;
                fsm.OnEntry(s, () => _log.Add("e" + s)).OnUpdate(s, () => _log.Add("u" + s)).OnExit(s, () => _log.Add("x" + s));
                foreach (S b in Enum.GetValues(typeof(S))) {
                    var t = b;
                    fsm.OnSwitch(s, t, () => _log.Add("s" + s + t));
                }
            }
            return fsm;
        }

        [Fact]
        public void Update_SwitchesOnCondition_RunningExitSwitchEntryThenUpdate() {
            var fsm = Make();
            var go = false;
            fsm.CheckSwitch(S.A, S.B, () => go);
            fsm.Update();
            go = true;
            fsm.Update();
            Assert.Equal("eA uA xA sAB eB uB", Log);
            Assert.Equal(S.B, fsm.CurrentState);
        }

        [Fact]
        public void StartUpdateStop_EntryOnceOnStart_UpdateStartsItself_StopRunsExit() {
            var fsm = Make();
            fsm.Stop();
            fsm.Update();
            fsm.Start();
            fsm.Stop();
            fsm.Stop();
            Assert.Equal("eA uA xA", Log);
            fsm.Start();
            Assert.Equal("eA uA xA eA", Log);
        }

        // A->B becomes true once any update ran; B->C and C->A are always true; one switch per pass.
        [Theory]
        [InlineData(FSMSwitchTiming.BeforeUpdate, "uA sAB uB")]
        [InlineData(FSMSwitchTiming.AfterUpdate, "uA sAB uB sBC")]
        [InlineData(FSMSwitchTiming.BeforeAndAfterUpdate, "uA sAB sBC uC sCA")]
        [InlineData(FSMSwitchTiming.BeforeOrAfterUpdate, "uA sAB sBC uC")]
        public void SwitchTiming_DecidesWhenConditionsAreChecked(FSMSwitchTiming timing, string expected) {
            var fsm = Make();
            fsm.switchTiming = timing;
            fsm.allowMultipleSwitchesPerUpdate = false;
            fsm.CheckSwitch(S.A, S.B, () => _log.Contains("uA"))
                .CheckSwitch(S.B, S.C, () => true)
                .CheckSwitch(S.C, S.A, () => true);
            fsm.Update();
            fsm.Update();
            Assert.Equal(expected, Only("us"));
        }

        [Theory]
        [InlineData(FSMSwitchTiming.BeforeUpdate, false, false, "sAB uB")]
        [InlineData(FSMSwitchTiming.BeforeUpdate, true, false, "sAB sBC uC")]
        [InlineData(FSMSwitchTiming.BeforeUpdate, true, true, "uA sAB uB sBC uC")]
        [InlineData(FSMSwitchTiming.AfterUpdate, true, true, "uA sAB uB sBC")]
        [InlineData(FSMSwitchTiming.AfterUpdate, true, false, "uA sAB sBC")]
        public void MultipleSwitchesPerUpdate_WithAndWithoutForcedUpdates(FSMSwitchTiming timing, bool multiple, bool force, string expected) {
            var fsm = Make();
            fsm.switchTiming = timing;
            fsm.allowMultipleSwitchesPerUpdate = multiple;
            fsm.forceUpdateBetweenMultipleSwitches = force;
            fsm.CheckSwitch(S.A, S.B, () => true).CheckSwitch(S.B, S.C, () => true);
            fsm.Update();
            Assert.Equal(expected, Only("us"));
        }

        [Fact]
        public void OnlyFirstTrueConditionIsActedOnPerPass() {
            var fsm = Make();
            fsm.allowMultipleSwitchesPerUpdate = false;
            fsm.CheckSwitch(S.A, S.B, () => true).CheckSwitch(S.A, S.C, () => true);
            fsm.Update();
            Assert.Equal(S.B, fsm.CurrentState);
        }

        [Fact]
        public void Unclean_SwitchStateAndAttemptStateSwitch() {
            var fsm = Make();
            fsm.Start();
            fsm.SwitchState(S.C);
            fsm.CheckSwitch(S.C, S.B, () => true);
            fsm.AttemptStateSwitch();
            Assert.Equal("eA xA sAC eC xC sCB eB", Log);
            Assert.Equal(S.B, fsm.CurrentState);
        }

        [Fact]
        public void Unclean_CurrentStateThrowsUnlessStarted_AndIsReadableInStartEntry() {
            var fsm = new UncleanFSM<S>(S.B);
            var seen = new List<S>();
            fsm.OnEntry(S.B, () => seen.Add(fsm.CurrentState)).OnExit(S.B, () => seen.Add(fsm.CurrentState));
            Assert.Throws<InvalidOperationException>(() => fsm.CurrentState);
            fsm.Start();
            fsm.Stop();
            Assert.Throws<InvalidOperationException>(() => fsm.CurrentState);
            Assert.Equal(new[] { S.B, S.B }, seen);
        }
    }
}
