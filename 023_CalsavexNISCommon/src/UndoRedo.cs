/*
 * Two stacks of states built on linked lists whose last element is the top: a bounded one for undo
 * and an unbounded one for redo. Undo and Redo only pop and return; neither pushes onto the other
 * list, so moving states between them is the caller's job.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Calsavex.NIS.Common
{
    public class UndoRedo<T>
    {
        private readonly LinkedList<T> statesToUndo;
        private readonly LinkedList<T> statesToRedo;
        private int limitOfElements;
        public UndoRedo(int elementsLimit)
        {
            limitOfElements = elementsLimit;
            statesToUndo = new LinkedList<T>();
            statesToRedo = new LinkedList<T>();
        }

        public bool CanUndo => statesToUndo.Count > 0;

        public bool CanRedo => statesToRedo.Count > 0;

        public void AddStateForUndo(T state)
        {
            // Drops the oldest states until ElementsCount is below the limit. When T has a Count
            // property, the limit applies to the summed counts: with limit 10 and three stored
            // lists of 4 items, the first is dropped, leaving 8. A limit of zero or less reaches
            // RemoveFirst on an empty list, which throws InvalidOperationException.
            while (ElementsCount >= limitOfElements)
            {
                statesToUndo.RemoveFirst();
            }
            statesToUndo.AddLast(state);
        }

        public void AddStateForRedo(T state)
        {
            statesToRedo.AddLast(state);
        }

        /// <summary>
        /// On an empty list Last is null and this throws NullReferenceException, so check CanUndo
        /// first; Redo behaves the same with CanRedo.
        /// </summary>
        public T Undo()
        {
                var finalState = statesToUndo.Last.Value;
                statesToUndo.RemoveLast();
                return finalState;
        }

        public T Redo()
        {
                var finalState = statesToRedo.Last.Value;
                statesToRedo.RemoveLast();
                return finalState;
        }

        public void ClearStatesToRedo()
        {
            statesToRedo.Clear();
        }

        public void ClearStatesToUndo()
        {
            statesToUndo.Clear();
        }

        private int ElementsCount
        {
            get
            {
                // Reflection finds a public Count property on T. Each stored state's Count is
                // converted with Convert.ToInt32 and summed, and a null state makes GetValue
                // throw. Without such a property, states are simply counted.
                if (typeof(T).GetProperty("Count") != null)
                {
                    var c = 0;
                    foreach (var elem in this.statesToUndo)
                    {
                        c = c + System.Convert.ToInt32(typeof(T).GetProperty("Count").GetValue(elem, null));
                    }

                    return c;
                }
                return statesToUndo.Count;
            }
        }
    }
}
