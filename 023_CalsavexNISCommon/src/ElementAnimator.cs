/*
 * Runs periodic animation for a set of registered elements on a thread-pool timer. Callers queue
 * starts and stops under a shared lock. Each timer tick applies the queued additions, then the
 * queued removals, then calls AnimateElement on every registered element. The timer stops once
 * nothing is registered or waiting to be added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Calsavex.NIS.Common
{
  internal sealed class ElementAnimator : IElementAnimator
  {
    private readonly object _syncRoot;
    private IList<IAnimatableElement> _addList;
    private IList<IAnimatableElement> _removeList;
    private HashSet<IAnimatableElement> _elements;
    private Timer _timer;
    /// <summary>
    /// Counts how many timer callbacks are currently inside Animate, so that only the first of any
    /// overlapping ticks does work.
    /// </summary>
    private int _reentry;
    private bool _isRunning;

    public ElementAnimator()
    {
      _syncRoot = new object();
      _addList = new List<IAnimatableElement>();
      _removeList = new List<IAnimatableElement>();
      _elements = new HashSet<IAnimatableElement>();
      _timer = new Timer(Animate);
    }

    public void StartElementAnimation(IAnimatableElement element)
    {
      lock (_syncRoot)
      {
        // Loops because the same element can be queued for removal more than once; clearing every
        // entry keeps an earlier stop from cancelling this start.
        while (_removeList.Remove(element)) { }
        _addList.Add(element);
        if (!_isRunning)
        {
          _isRunning = true;
          // Fires the first tick at once and then every 500 ms.
          _timer.Change(TimeSpan.Zero, TimeSpan.FromMilliseconds(500));
        }
      }
    }

    public void StopElementAnimation(IAnimatableElement element)
    {
      lock (_syncRoot)
      {
        // When the timer is stopped, the registered set and the add queue are both empty, so there
        // is nothing to remove.
        if (_isRunning)
          _removeList.Add(element);
      }
    }

    private void AddElements()
    {
      while (true)
      {
        lock (_syncRoot)
        {
          if (_addList.Count == 0)
            break;
          // Takes items from the end so RemoveAt does not shift the list, and takes the lock once
          // per item.
          int index = _addList.Count - 1;
          IAnimatableElement element = _addList[index];
          _addList.RemoveAt(index);
          if (!_elements.Contains(element))
              _elements.Add(element);
        }
      }
    }

    private void RemoveElements()
    {
      while (true)
      {
        lock (_syncRoot)
        {
          if (_removeList.Count == 0)
            break;
          int index = _removeList.Count - 1;
          IAnimatableElement element = _removeList[index];
          _removeList.RemoveAt(index);
          _elements.Remove(element);
        }
      }
    }

    private void AnimateElements()
    {
      foreach (IAnimatableElement element in _elements)
        element.AnimateElement();
    }

    private void Animate(object state)
    {
      int currentReentry = Interlocked.Increment(ref _reentry);
      try
      {
        // A tick that overlaps a running one does nothing except decrement the counter in finally.
        if (currentReentry == 1)
        {
          AddElements();
          // Removals run after additions, so an element that is started and then stopped before a
          // tick is not left registered.
          RemoveElements();
          AnimateElements();
          lock (_syncRoot)
          {
            if (_addList.Count != 0 || _elements.Count != 0)
              return;
            // A value of -1 ms disables both the due time and the period, which stops the timer
            // until the next start.
            _timer.Change(TimeSpan.FromMilliseconds(-1),
              TimeSpan.FromMilliseconds(-1));
            _isRunning = false;
          }
        }
      }
      finally
      {
        Interlocked.Decrement(ref _reentry);
      }
    }
  }
}
