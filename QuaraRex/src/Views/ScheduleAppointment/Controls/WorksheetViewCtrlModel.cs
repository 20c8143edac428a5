/*
 * Holds a DistinctBy extension for sequences and a minimal worksheet control view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DatabaseInterface;
using QuaraRex.Model;
using TallaRio;
using Color = System.Windows.Media.Color;

namespace QuaraRex.Views.ScheduleAppointment.Controls
{
    public static class LinqExtension
    {
        /// <summary>
        /// Yields elements lazily in source order, keeping the first for each key, since
        /// HashSet.Add returns false for a key already seen. For keys 1, 2, 1, 3 it yields the
        /// first, second and fourth elements.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<TSource> DistinctBy<TSource, TKey>(this System.Collections.Generic.IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            System.Collections.Generic.HashSet<TKey> seenKeys = new System.Collections.Generic.HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
    }

    public class WorksheetViewCtrlModel : ViewModel
    {
        public WorksheetViewCtrlModel()
        {
        }

        /// <summary>
        /// PageWidth and PageHeight are get-only and never assigned here, so both stay 0.
        /// </summary>
        public double PageWidth { get; }
        public double PageHeight { get; }
    }
}
