/*
 * Splits date-based schedule ranges that run past midnight into pieces that each stay within one
 * calendar day. It then merges overlapping or touching ranges that start on the same date;
 * week-day ranges are never split or merged. PerformUpdate walks each schedule and sends crossing
 * ranges through SplitDays. When a schedule had any crossing range, its list is rebuilt with
 * Merge, which pairs ranges through Intersects and Union. The schedules file is saved only if some
 * schedule changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    /// <summary>
    /// Do podziału schedules (ranges), które są ponad granicą doby
    /// </summary>
    internal class SchedulesUpdater : ConfigurationUpdaterBase
    {
        public SchedulesUpdater(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version("1.10.0.35"))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            Schedules schedules = Load<Schedules>();
            if (schedules == null || schedules.Items == null)
                return true;

            bool elementChanged = false;
            // One buffer is reused for every schedule and cleared at the start of each. Merge
            // hands back a fresh list, so a schedule's new ListRanges does not share this buffer
            // and is not emptied by the next Clear.
            List<TimeRange> newRanges = new List<TimeRange>();
            foreach (Schedule schedule in schedules.Items)
            {
                bool rangeChanged = false;
                newRanges.Clear();
                foreach (var range in schedule.ListRanges)
                {
                    if (!SpanDays(range))
                    {
                        newRanges.Add(range);
                    }
                    else
                    {
                        rangeChanged = true;
                        var separated = SplitDays(range);
                        newRanges.AddRange(separated);
                    }
                }
                // A schedule with no crossing range keeps its original list and is not merged,
                // even if its ranges overlap.
                if (rangeChanged)
                {
                    schedule.ListRanges = Merge(newRanges);
                    elementChanged = true;
                }
            }
            return elementChanged ? schedules.Save(ConfigurationDirectory) : true;
        }

        private List<TimeRange> Merge(List<TimeRange> ranges)
        {
            ///wszystkie ranges w zastosowaniu datowym separujemy od ranges na dniach tygodnia i dzielimy wg daty ich początku
            var dailyRangesSplitted = ranges.Where(r => !r.is_week_day).GroupBy(r => r.time_point.Date, dayGroup => dayGroup);
            List<TimeRange> RangesToRemove = new List<TimeRange>(); ///ranges, które (w grupie tego samego dnia, do usunięcia po grupowaniu po dniach)
            List<TimeRange> NewRanges = new List<TimeRange>(); ///sporządzone ranges (do dodania, po grupowaniu po dniach)

            ///porównujemy ze sobą wszystkie, w grupie tego samego dnia
            foreach (var dayGroup in dailyRangesSplitted)
            {
                ///grupa jednego dnia
                List<TimeRange> currDayRanges = new List<TimeRange>(dayGroup);
                ///nowe ranges powstałe wewnątrz grupy
                List<TimeRange> localNewRanges = new List<TimeRange>();
                ///czy powstanie nowe rozszerzenie któregokolwiek range
                bool changed = false;
                for (var i = 0; i < currDayRanges.Count; i++)
                {
                    if (currDayRanges[i] != null)
                    {
                        var startRange = currDayRanges[i]; ///ten, który begdziemy wydłużać o przecięcia z innymi
                        for (var j = i + 1; j < currDayRanges.Count; j++)
                        {
                            // startRange grows as it absorbs ranges, so each later j is tested
                            // against the widened range rather than the original one.
                            if (currDayRanges[j] != null && Intersects(startRange, currDayRanges[j]))
                            {
                                startRange = Union(startRange, currDayRanges[j]);
                                if (currDayRanges[i] != null)
                                {
                                    RangesToRemove.Add(currDayRanges[i]);
                                    currDayRanges[i] = null;///teraz nie moga być użyte 
                                }
                                RangesToRemove.Add(currDayRanges[j]);
                                currDayRanges[j] = null;///teraz nie moga być użyte 
                                changed = true;
                            }
                        }
                        // A null slot at i means range i took part in a merge, so the widened
                        // range is kept as its replacement.
                        if (currDayRanges[i] == null)
                            localNewRanges.Add(startRange);

                    }
                }
                if (changed)
                    NewRanges.AddRange(localNewRanges);

            }
            // Nothing is removed or added unless some merge happened, so an unmerged list comes
            // back in its original order.
            if (RangesToRemove.Count > 0)
            {
                foreach (var r in RangesToRemove)
                {
                    ranges.Remove(r);
                }
                ranges.AddRange(NewRanges);
            }
            return ranges.ToList();
        }

        private bool SpanDays(TimeRange range)
        {
            if (range.is_week_day)
                return false;

            DateTime startDate = range.time_point.Date;
            // A range ending exactly at midnight still counts as crossing: 22:00 plus 2 hours ends
            // on the next date, although SplitDays then yields a single 22:00 to 24:00 piece.
            DateTime endDate = (range.time_point + range.Interval).Date;
            return startDate < endDate;
        }

        private bool Intersects(TimeRange range0, TimeRange range1)
        {
            ///czy się przecinają, wliczając ewentualny wspólny punkt lub gdy są obok siebie naliczając wspólny krawędź
            var start0 = range0.time_point;
            var end0 = range0.time_point + range0.Interval;
            var start1 = range1.time_point;
            var end1 = range1.time_point + range1.Interval;
            // Bounds are inclusive, so 10:00-12:00 and 12:00-14:00 intersect, and Union turns them
            // into 10:00-14:00.
            return start0 <= end1 && start1 <= end0;

        }

        private TimeRange Union(TimeRange range0, TimeRange range1)
        {
            var start0 = range0.time_point;
            var end0 = range0.time_point + range0.Interval;
            var start1 = range1.time_point;
            var end1 = range1.time_point + range1.Interval;
            var startNew = start0 < start1 ? start0 : start1;
            var endNew = end1 > end0 ? end1 : end0;
            // The merged range takes its week-day flag and yearly repetition from the first range.
            return new TimeRange(range0.is_week_day, startNew, endNew - startNew, range0.IsRepeatedEveryYear);
        }

        private List<TimeRange> SplitDays(TimeRange range)
        {
            List<TimeRange> ranges = new List<TimeRange>();
            DateTime start = range.time_point;
            DateTime pStart = start;
            TimeSpan remainingInterval = range.Interval;
            do
            {
                DateTime pRangeStartDay = pStart.Date;
                DateTime pRangeNextDay = pRangeStartDay.AddDays(1);
                TimeSpan timeSpanTillNextDay = pRangeNextDay - pStart;
                // Each piece ends at the next midnight or at the end of the time left. For
                // example, 22:00 with 5 hours gives 22:00 for 2 hours, then 00:00 of the next day
                // for 3 hours.
                TimeSpan newIntervalPart = timeSpanTillNextDay < remainingInterval ? timeSpanTillNextDay : remainingInterval;

                TimeRange pRange = new TimeRange(range.is_week_day, pStart, newIntervalPart, range.IsRepeatedEveryYear);
                ranges.Add(pRange);
                pStart = pRangeNextDay;
                remainingInterval -= newIntervalPart;

            } while (remainingInterval > new TimeSpan());
            return ranges;
        }
    }
}
