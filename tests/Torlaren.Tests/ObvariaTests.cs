using Obvaria.States;
using Xunit;

namespace Torlaren.Tests
{
    public class ObvariaTests
    {
        [Fact]
        public void StatusIntegersDecodeIntoStateFlags()
        {
            var flm = new ObvariaFLMState(0x208);
            Assert.True(flm.Unsynchronized && flm.Overvoltage);
            Assert.False(flm.IrTamper || flm.AccTamper || flm.Undervoltage || flm.RfJamm);
            Assert.True(new ObvariaFLMState(0x801).RfJamm && new ObvariaFLMState(0x801).IrTamper);

            var fle = new ObvariaFLEState(0x81);
            Assert.True(fle.AccTamper && fle.SNNotOk);
            Assert.False(fle.IrTamper || fle.Overvoltage || fle.Undervoltage);

            var flu = new ObvariaFLUState(0x132);
            Assert.True(flu.IrTamper && flu.FLEsNotOk && flu.FLMsNotOk);
            Assert.False(flu.AccTamper || flu.SNNotOk);

            var general = new ObvariaFLUGeneralState(0x9F);
            Assert.True(general.Desynch && general.Alarm);
            Assert.False(general.Failure || general.Sabotage);

            var mode = new ObvariaFLMMode(0xC0);
            Assert.True(mode.Dual && mode.Receive && mode.Transmit);
            Assert.False(new ObvariaFLMMode(0x40).Dual || new ObvariaFLMMode(0x20).Transmit);
            Assert.True(new ObvariaFLMMode(0x20).Guard);

            var area = new ObvariaAreaState(0x81);
            Assert.True(area.FLFAlarm && area.Armed);
            Assert.False(area.GateOpened || area.Movement || area.InputSabotage);
            Assert.True(new ObvariaAreaState(0x800).InputSabotage);
        }

        [Fact]
        public void DetectorAlarmNeedsArmedAndMovementAndRadioPowerBothBits()
        {
            Assert.True(new ObvariaFLAState(0x48).Alarm);
            Assert.False(new ObvariaFLAState(0x40).Alarm);
            Assert.False(new ObvariaFLAState(0x08).Alarm);
            Assert.True(new ObvariaFLAState(0x3000).RadioPower);
            Assert.False(new ObvariaFLAState(0x1000).RadioPower);
            var fla = new ObvariaFLAState(0xCC02);
            Assert.True(fla.SelfTest && fla.Tamper && fla.State2Received && fla.Lost && fla.OutOfRange);
            Assert.False(fla.Wind || fla.Armed || fla.MagnetOpened);
        }
    }
}
