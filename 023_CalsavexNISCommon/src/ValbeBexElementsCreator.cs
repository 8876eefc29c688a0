/*
 * Builds the child objects of a controller: doors with their readers, an input group with its
 * inputs, an extension input group with four extension inputs, an output group with its outputs,
 * and an extension output group with four extension outputs. Counts come from the controller's
 * DoorCount, ReaderCount, InputCount and OutputCount. Names come from the translation dictionary
 * plus a 1-based number. Outputs are built last because their lists of associable inputs and
 * readers are copied from the objects already created. The objects are only returned; none is
 * added to AppObjects here.
 */
using Calsavex.NIS.Common;
using ZENRIREN.Entities;
using System.Collections.Generic;
using System.Linq;
using Utilities.Lists;

namespace Calsavex.NIS.Common
{
    public static class ValbeBexElementsCreator
    {
        /// <summary>
        /// Step order matters: the two output steps read currCreatedAppObs, so the readers and
        /// inputs must already be in it, or the outputs' association lists come out empty.
        /// </summary>
        public static List<AppObject> AddElements(IValbeBexController cont)
        {
            List<AppObject> currCreatedAppObs = new List<AppObject>();

            currCreatedAppObs.AddRange(AddDoorsAndReaders(cont));
            currCreatedAppObs.AddRange(AddInputGroupAndChildrens(cont));
            currCreatedAppObs.AddRange(AddExInputGroupAndChilds(cont));
            currCreatedAppObs.AddRange(AddOutputGroupAndChildrens(cont, currCreatedAppObs));
            // By now the list also holds the output group and outputs. CloneInputs and
            // CloneReaders pick only inputs and readers, so these extra objects do not change the
            // result.
            currCreatedAppObs.AddRange(AddExOutputGroupAndChilds(cont, currCreatedAppObs));

            return currCreatedAppObs;
        }

        private static List<AppObject> AddExOutputGroupAndChilds(IValbeBexController cont, List<AppObject> currCreatedAppObs)
        {
            List<AppObject> createdAppObs = new List<AppObject>();
            var exInputGr = MakeExOutputElementGroup(Translation.dictionary.Instance["ExtensionOutputGroup"], cont) as ValbeBexExOutputElementGroup;
            createdAppObs.Add(exInputGr);
            createdAppObs.AddRange(AddExOutputs(exInputGr, cont, currCreatedAppObs));
            return createdAppObs;
        }

        private static List<AppObject> AddExInputGroupAndChilds(IValbeBexController cont)
        {
            List<AppObject> createdAppObs = new List<AppObject>();
            var exInputGr = MakeExInputElementGroup(Translation.dictionary.Instance["ExtensionInputGroup"], cont) as ValbeBexExInputElementGroup;
            createdAppObs.Add(exInputGr);
            createdAppObs.AddRange(AddExInputs(exInputGr, cont));
            return createdAppObs;
        }

        private static List<AppObject> AddExOutputs(ElementGroup exOutputG, IValbeBexController cont, List<AppObject> appObjects)
        {
            List<AppObject> outputExs = new List<AppObject>();

            // The extension output count is fixed at four, whatever the controller's OutputCount
            // is.
            for (int i = 1; i <= 4; i++)
            {
                AppObject exOutput = new ValbeBexExtensionOutput(Translation.dictionary.Instance["ExtensionOutput"] + " " + i, exOutputG.Id, cont.ContID, i);
                outputExs.Add(exOutput);
            }

            // OfType skips any extension output that is not a ValbeBexOutput. Each output gets
            // its own fresh lists, so ticking an item on one output does not change another.
            foreach (var exOut in outputExs.AsEnumerable().OfType<ValbeBexOutput>())
            {
                exOut.AssociatedInputs = CloneInputs(appObjects);
                exOut.AssocietedDoorMagnetInputs = CloneDoorMagnets(cont);
                exOut.AssocietedExitButtons = CloneExitButtons(cont);
                // The three reader lists come from separate calls, so a reader can be ticked on
                // the valid list while staying unticked on the invalid and ThreatenCode lists.
                exOut.AssociatedReadersInvalid = CloneReaders(appObjects);
                exOut.AssociatedReadersThreatenCode = CloneReaders(appObjects);
                exOut.AssociatedReadersValid = CloneReaders(appObjects);
            }

            return outputExs;
        }

        private static List<AppObject> AddExInputs(ElementGroup ExinputG, IValbeBexController cont)
        {
            List<AppObject> inputExs = new List<AppObject>();

            // There are always four extension inputs, numbered 1 to 4, whatever InputCount is.
            for (int i = 1; i <= 4; i++)
            {
                AppObject exInput = new ValbeBexExtensionInput(Translation.dictionary.Instance["ExtensionInput"] + " " + i, ExinputG.Id, cont.ContID, i);
                inputExs.Add(exInput);
            }

            return inputExs;
        }

        private static List<AppObject> AddInputGroupAndChildrens(IValbeBexController cont)
        {
            List<AppObject> createdAppObs = new List<AppObject>();
            ValbeBexInputElementGroup inputGr = MakeInputGroup(Translation.dictionary.Instance["InputGroup"], cont) as ValbeBexInputElementGroup;
            createdAppObs.Add(inputGr);
            createdAppObs.AddRange(AddInputs(inputGr, cont));
            return createdAppObs;
        }

        private static List<AppObject> AddInputs(ElementGroup inputG, IValbeBexController cont)
        {
            List<AppObject> inputs = new List<AppObject>();

            // An InputCount of zero or less leaves this loop empty, but the caller still creates
            // the input group.
            for (int i = 1; i <= cont.InputCount; i++)
            {
                AppObject input = new ValbeBexInput(Translation.dictionary.Instance["Input"] + " " + i, cont.ContID, inputG.Id, i);
                inputs.Add(input);
            }

            return inputs;
        }

        private static List<AppObject> AddOutputGroupAndChildrens(IValbeBexController cont, List<AppObject> currObs)
        {
            List<AppObject> createdAppObs = new List<AppObject>();
            ElementGroup outputG = MakeOutputGroup(Translation.dictionary.Instance["OutputGroup"], cont) as ElementGroup;
            createdAppObs.Add(outputG);
            createdAppObs.AddRange(AddOutputs(outputG, cont, currObs));
            return createdAppObs;
        }

        private static List<AppObject> AddOutputs(ElementGroup outputG, IValbeBexController cont, List<AppObject> appObjects)
        {
            List<AppObject> outputs = new List<AppObject>();

            for (int i = 1; i <= cont.OutputCount; i++)
            {
                AppObject output = new ValbeBexOutput(Translation.dictionary.Instance["Output"] + " " + i, outputG.Id, cont.ContID, i);
                outputs.Add(output);
            }

            // Each output gets its own association lists, with every item unticked. They are built
            // from the inputs and readers in appObjects and from the controller's door magnet
            // count.
            foreach (var out1 in outputs.AsEnumerable().OfType<ValbeBexOutput>())
            {
                out1.AssociatedInputs = CloneInputs(appObjects);
                out1.AssocietedDoorMagnetInputs = CloneDoorMagnets(cont);
                out1.AssocietedExitButtons = CloneExitButtons(cont);
                out1.AssociatedReadersInvalid = CloneReaders(appObjects);
                out1.AssociatedReadersThreatenCode = CloneReaders(appObjects);
                out1.AssociatedReadersValid = CloneReaders(appObjects);
            }

            return outputs;
        }

        private static List<CheckedListItem<ZENRIREN.Core.Public.Entities.AssociatedExitButton>> CloneExitButtons(IValbeBexController cont)
        {
            var list = new List<CheckedListItem<ZENRIREN.Core.Public.Entities.AssociatedExitButton>>();

            // The loop bound is DoorMagnetInputCount, so a count of 2 gives two unticked exit
            // button items numbered 1 and 2.
            for (int i = 1; i <= cont.DoorMagnetInputCount; i++)
            {
                var ite = new ZENRIREN.Core.Public.Entities.AssociatedExitButton
                {
                    Name = Translation.dictionary.Instance["ExitButton"] + " " + i,
                    Nb = i
                };
                list.Add(new CheckedListItem<ZENRIREN.Core.Public.Entities.AssociatedExitButton>(ite, false));
            }

            return list;
        }

        private static List<CheckedListItem<ZENRIREN.Core.Public.Entities.AssociatedDoorMagnet>> CloneDoorMagnets(IValbeBexController cont)
        {
            var list = new List<CheckedListItem<ZENRIREN.Core.Public.Entities.AssociatedDoorMagnet>>();

            // Adds one unticked item per door magnet input, numbered from 1; a count of 0 gives an
            // empty list.
            for (int i = 1; i <= cont.DoorMagnetInputCount; i++)
            {
                var ite = new ZENRIREN.Core.Public.Entities.AssociatedDoorMagnet
                {
                    Name = Translation.dictionary.Instance["DoorMagnetInput"] + " " + i,
                    Nb = i
                };
                list.Add(new CheckedListItem<ZENRIREN.Core.Public.Entities.AssociatedDoorMagnet>(ite, false));
            }

            return list;
        }

        private static List<CheckedListItem<ZENRIREN.Core.Public.Entities.AssociatedInput>> CloneInputs(List<AppObject> appObjects)
        {
            var list = new List<CheckedListItem<ZENRIREN.Core.Public.Entities.AssociatedInput>>();

            // Only Name and Nb are copied into a new AssociatedInput, so later changes to the
            // input object do not show in the list.
            foreach (var item in appObjects.AsEnumerable().OfType<ValbeBexInput>())
            {
                var ite = new ZENRIREN.Core.Public.Entities.AssociatedInput
                {
                    Name = item.Name,
                    Nb = item.Nb
                };
                // Extension inputs are left out. With InputCount 4 the list holds the four main
                // inputs, even though four extension inputs are also in appObjects.
                if (!(item is ValbeBexExtensionInput))
                    list.Add(new CheckedListItem<ZENRIREN.Core.Public.Entities.AssociatedInput>(ite, false));

            }

            return list;
        }

        private static List<CheckedListItem<ZENRIREN.Core.Public.Entities.AssociatedReader>> CloneReaders(List<AppObject> appObjects)
        {
            var list = new List<CheckedListItem<ZENRIREN.Core.Public.Entities.AssociatedReader>>();

            // Takes every reader in appObjects across all doors. With 2 doors of two readers each,
            // the list has 4 items: two with Nb 1 and two with Nb 2.
            foreach (var item in appObjects.AsEnumerable().OfType<ValbeBexReader>())
            {
                var ite = new ZENRIREN.Core.Public.Entities.AssociatedReader
                {
                    Name = item.Name,
                    Nb = item.Nb
                };
                list.Add(new CheckedListItem<ZENRIREN.Core.Public.Entities.AssociatedReader>(ite, false));
            }

            return list;
        }

        private static ElementGroup MakeExOutputElementGroup(string name, IValbeBexController cont)
        {
            // The controller's ContID is passed as both the controller id and the parent id, so
            // the group's parent is the controller object itself.
            return new ValbeBexExOutputElementGroup(name, cont.ContID, cont.ContID);
        }

        private static ElementGroup MakeExInputElementGroup(string name, IValbeBexController cont)
        {
            return new ValbeBexExInputElementGroup(name, cont.ContID, cont.ContID);
        }

        private static AppObject MakeInputGroup(string name, IValbeBexController cont)
        {
            return new ValbeBexInputElementGroup(name, cont.ContID, cont.ContID);
        }

        private static AppObject MakeOutputGroup(string name, IValbeBexController cont)
        {
            return new ValbeBexOutputElementGroup(name, cont.ContID, cont.ContID);
        }

        /// <summary>
        /// When ReaderCount equals DoorCount, each door gets one reader carrying the door's number.
        /// Otherwise each door gets exactly two readers, numbered 1 and 2. For example, DoorCount 2
        /// with ReaderCount 4 gives Door 1, its readers 1 and 2, Door 2, and its readers 1 and 2.
        /// DoorCount 2 with ReaderCount 2 gives Door 1 with reader 1 and Door 2 with reader 2.
        /// </summary>
        private static List<AppObject> AddDoorsAndReaders(IValbeBexController cont)
        {
            List<AppObject> createdAppObs = new List<AppObject>();
            for (int i = 1; i <= cont.DoorCount; i++)
            {
                // A door's contId and parentId are both the ContID, which places doors directly
                // under the controller.
                AppObject door = new ValbeBexDoor(Translation.dictionary.Instance["Door"] + " " + i, cont.ContID, cont.ContID, i);
                createdAppObs.Add(door);
                if (cont.ReaderCount == cont.DoorCount)
                {
                    AppObject reader = new ValbeBexReader(door.Name + " " + Translation.dictionary.Instance["Reader"] + " " + i, cont.ContID, door.Id, i);
                    createdAppObs.Add(reader);
                }
                else
                {
                    for (int j = 1; j <= 2; j++)
                    {
                        AppObject reader = new ValbeBexReader(door.Name + " " + Translation.dictionary.Instance["Reader"] + " " + j, cont.ContID, door.Id, j);
                        createdAppObs.Add(reader);
                    }
                }
            }
            return createdAppObs;
        }

        private static void AddIntoAppObjects(AppObject ob)
        {
            AppObjects.Instance.AddAppObject(ob);
            CommonSystem.SendNewDeviceToClients(ob);
        }


    }
}
