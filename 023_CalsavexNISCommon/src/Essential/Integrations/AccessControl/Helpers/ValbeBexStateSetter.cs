/*
 * Writes controller state frames and reader events into the kernel's state model. Elements are
 * looked up per controller id through ValbeBexAppObjectsManager and matched by their 1-based
 * number, while the frame arrays start at 0, so element number n reads slot n-1. Door states come
 * from ConverterControlToDoorsState. Relays and inputs come from byte arrays in which any nonzero
 * byte means true, and extension I/O always covers four slots. A reader state is set and later
 * reset to false after the parent door's lock delay.
 */
using Calsavex.NIS.Common.Essential.Integrations.AccessControl.Devices.ValbeBex;
using ZENRIREN.Core.Communication;
using ZENRIREN.Entities;
using System.Linq;
using System.Threading.Tasks;

namespace Calsavex.NIS.Common.Essential.Integrations.AccessControl.Helpers
{
    public static class ValbeBexStateSetter
    {
        public static void SetStateFromAlarm(IValbeBexElement myOb, State state, bool stateCond)
        { SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState((AppObject)myOb, state, stateCond); }

        public static void SetReaderState(IValbeBexController cont, int Nb, State state, bool value)
        {
            // Only the first reader with number Nb is used. If no such reader exists, or its
            // parent door is not among this controller's doors, nothing is set.
            var reader = ValbeBexAppObjectsManager.GetElementsOfType<ValbeBexReader>(cont.Id).Where(x => x.Nb == Nb).FirstOrDefault();
            if (reader == null)
                return;
            var door = ValbeBexAppObjectsManager.GetElementsOfType<ValbeBexDoor>(cont.Id).Where(d => d.Id == reader.ParentId).FirstOrDefault();
            if (door == null)
                return;

            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(reader, state, value);
            // The state is set at once, then a background task clears it after DoorLockDelay
            // seconds; a delay of 5 waits 5000 ms. SetReaderState returns without waiting for that
            // reset.
            deleyedStateBack(reader, state, door.DoorLockDelay);
        }

        /// <summary>
        /// Runs on after the caller has returned. The reset always writes false, whatever value was
        /// set first.
        /// </summary>
        private async static void deleyedStateBack(IValbeBexSettableReader elem, State state, int delay)
        {
            await Task.Delay(delay * 1000);
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(elem as AppObject, state, false);
        }

        public static void SetDoorsState(IValbeBexsResponseFrameState stateFrame, IValbeBexController cont)
        {
            // The converter splits the frame's element states by door; input[i] holds the
            // state/value pairs for door i+1.
            var input = new ConverterControlToDoorsState(stateFrame.ControllerElementStates, cont.DoorCount);
            for (int i = 0; i < cont.DoorCount; i++)
            {
                // Doors are numbered from 1, and a position with no configured door is skipped.
                var door = ValbeBexAppObjectsManager.SpecificElement<ValbeBexDoor>(i + 1, cont.Id);
                if (door != null)
                {
                    foreach (var state in input[i])
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(door, state.Key, state.Value);
                }
            }
        }

        public static void SetOutputsStateFromArray(IValbeBexsResponseFrameState stateFrame, IValbeBexController cont)
        {
            byte[] relayStates = stateFrame.ControllerElementStates.RelayStates;
            // The exact-type filter drops any subclasses of ValbeBexOutput that SpecificElements
            // returns.
            var outputs = ValbeBexAppObjectsManager.SpecificElements<ValbeBexOutput>(cont.Id).Where(elem => elem.GetType() == typeof(ValbeBexOutput)).ToList();
            if (relayStates != null && outputs != null)
            {
                // The loop runs up to the controller's OutputCount, so relayStates needs at least
                // that many bytes; output number 3 reads relayStates[2].
                for (int i = 0; i < cont.OutputCount; i++)
                {
                    ValbeBexOutput myOut = outputs.FirstOrDefault(o => o.Nb == i + 1);
                    if (myOut != null)
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(myOut, State.on, relayStates[i] != 0);
                }
            }
        }

        public static void SetInputsStateFromArray(IValbeBexsResponseFrameState stateFrame, IValbeBexController cont)
        {
            byte[] inputState = stateFrame.ControllerElementStates.InputPinStates;
            byte[] inputArmed = stateFrame.ControllerElementStates.IsInputArmed;
            var inputs = ValbeBexAppObjectsManager.SpecificElements<ValbeBexInput>(cont.Id).Where(elem => elem.GetType() == typeof(ValbeBexInput)).ToList();
            if (inputs != null && inputState != null)
            {
                // Each configured input takes two states from the same slot: closed from
                // InputPinStates and armed from IsInputArmed. Both arrays are read for InputCount
                // slots.
                for (int i = 0; i < cont.InputCount; i++)
                {
                    ValbeBexInput input = inputs.FirstOrDefault(x => x.Nb == i + 1);
                    if (input != null)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(input, State.closed, inputState[i] != 0);
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(input, State.armed, inputArmed[i] != 0);
                    }
                }
            }
        }
        public static void SetExOutputsStateFromArray(IValbeBexsResponseFrameState stateFrame, IValbeBexController cont)
        {
            byte[] exOutputState = stateFrame.ControllerElementStates.RelayExtensionStates;
            var outputs = ValbeBexAppObjectsManager.SpecificElements<ValbeBexExtensionOutput>(cont.Id).Where(elem => elem.GetType() == typeof(ValbeBexExtensionOutput)).ToList();
            if (outputs != null && exOutputState != null)
            {
                // Extension ports are fixed at four, whatever the controller's counts, so four
                // bytes of the extension relay array are read.
                for (int i = 0; i < 4; i++)
                {
                    ValbeBexExtensionOutput output = outputs.FirstOrDefault(x => x.Nb == i + 1);
                    if (output != null)
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(output, State.on, exOutputState[i] != 0);
                }
            }
        }
        public static void SetExInputsStateFromArray(IValbeBexsResponseFrameState stateFrame, IValbeBexController cont)
        {
            byte[] exInputState = stateFrame.ControllerElementStates.InputPinExtensionStates;
            byte[] exInputArmed = stateFrame.ControllerElementStates.IsExtensionInputArmed;
            var inputs = ValbeBexAppObjectsManager.SpecificElements<ValbeBexExtensionInput>(cont.Id).Where(elem => elem.GetType() == typeof(ValbeBexExtensionInput)).ToList();
            if (inputs != null && exInputState != null)
            {
                // As with extension outputs, four slots are read, and each gives a closed state
                // and an armed state.
                for (int i = 0; i < 4; i++)
                {
                    ValbeBexExtensionInput exInput = inputs.FirstOrDefault(x => x.Nb == i + 1);
                    if (exInput != null)
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(exInput, State.closed, exInputState[i] != 0);
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(exInput, State.armed, exInputArmed[i] != 0);
                    }
                }
            }

        }
    }
}
