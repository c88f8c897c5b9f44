/*
 * Compares an original and a current list of scale service schedules or rules and sorts the items
 * into inserts, updates and deletes. DiffSchedules and DiffRules replace null lists with empty
 * ones and call the generic DiffBy with the row's own id as key and a comparer that checks only
 * content fields. DiffBy indexes both lists by key, so keys must be unique within each list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.domain.Entities;

namespace track.application.Dtos.Helpers;

public static class ScaleServiceDiffUtils
{
    public sealed class DiffResult<T>
    {
        public List<T> ToInsert { get; } = new List<T>();
        public List<T> ToUpdate { get; } = new List<T>();
        public List<T> ToDelete { get; } = new List<T>();
    }

    /// <summary>
    /// Treats two schedule rows as equal when Id_ScalesServices, IdSchedules, the fields Seg
    /// through AFer and both number fields match; the row's own id is not compared, because DiffBy
    /// already pairs rows by that id.
    /// </summary>
    private sealed class ScaleServiceScheduleContentComparer : IEqualityComparer<ScaleServiceScheduleDto>
    {
        public bool Equals(ScaleServiceScheduleDto x, ScaleServiceScheduleDto y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;

            return x.Id_ScalesServices == y.Id_ScalesServices
                   && x.IdSchedules == y.IdSchedules
                   && x.Seg == y.Seg
                   && x.Ter == y.Ter
                   && x.Qua == y.Qua
                   && x.Qui == y.Qui
                   && x.Sex == y.Sex
                   && x.Sab == y.Sab
                   && x.Dom == y.Dom
                   && x.Fer == y.Fer
                   && x.VFer == y.VFer
                   && x.AFer == y.AFer
                   && x.NumberOfEmpl == y.NumberOfEmpl
                   && x.NumberOfHoursCompensation == y.NumberOfHoursCompensation;
        }

        public int GetHashCode(ScaleServiceScheduleDto obj)
        {
            // Combines exactly the fields Equals compares using the 17/23 multiply-add scheme;
            // unchecked lets the arithmetic wrap on overflow instead of throwing, and hashing only
            // compared fields keeps equal rows on equal hashes.
            unchecked
            {
                var hash = 17;
                hash = hash * 23 + obj.Id_ScalesServices.GetHashCode();
                hash = hash * 23 + obj.IdSchedules.GetHashCode();
                hash = hash * 23 + obj.Seg.GetHashCode();
                hash = hash * 23 + obj.Ter.GetHashCode();
                hash = hash * 23 + obj.Qua.GetHashCode();
                hash = hash * 23 + obj.Qui.GetHashCode();
                hash = hash * 23 + obj.Sex.GetHashCode();
                hash = hash * 23 + obj.Sab.GetHashCode();
                hash = hash * 23 + obj.Dom.GetHashCode();
                hash = hash * 23 + obj.Fer.GetHashCode();
                hash = hash * 23 + obj.VFer.GetHashCode();
                hash = hash * 23 + obj.AFer.GetHashCode();
                hash = hash * 23 + obj.NumberOfEmpl.GetHashCode();
                hash = hash * 23 + obj.NumberOfHoursCompensation.GetHashCode();
                return hash;
            }
        }
    }

    private sealed class ScaleServiceRuleContentComparer : IEqualityComparer<ScaleServiceRuleDto>
    {
        public bool Equals(ScaleServiceRuleDto x, ScaleServiceRuleDto y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;

            // Null and empty strings count as equal for Restrictions, TextColor and BackColor, and
            // comparison is ordinal, so case matters: Restrictions null against "" is equal,
            // TextColor "Red" against "red" is not.
            return x.IdScalesServices == y.IdScalesServices
                   && x.IdScalesRules == y.IdScalesRules
                   && string.Equals(x.Restrictions ?? string.Empty, y.Restrictions ?? string.Empty, StringComparison.Ordinal)
                   && string.Equals(x.TextColor ?? string.Empty, y.TextColor ?? string.Empty, StringComparison.Ordinal)
                   && string.Equals(x.BackColor ?? string.Empty, y.BackColor ?? string.Empty, StringComparison.Ordinal);
        }

        public int GetHashCode(ScaleServiceRuleDto obj)
        {
            unchecked
            {
                var hash = 17;
                hash = hash * 23 + obj.IdScalesServices.GetHashCode();
                hash = hash * 23 + obj.IdScalesRules.GetHashCode();
                // Nulls become empty strings here too, so values that Equals treats as equal also
                // hash alike.
                hash = hash * 23 + (obj.Restrictions ?? string.Empty).GetHashCode();
                hash = hash * 23 + (obj.TextColor ?? string.Empty).GetHashCode();
                hash = hash * 23 + (obj.BackColor ?? string.Empty).GetHashCode();
                return hash;
            }
        }
    }

    /// <summary>
    /// Both inputs must be non-null and give unique keys within each list, since ToDictionary
    /// throws on a duplicate or null key. Items only in current are inserts, items only in original
    /// are deletes, and items in both that contentComparer finds unequal are updates.
    /// </summary>
    public static DiffResult<T> DiffBy<T, TKey>(
        IEnumerable<T> original,
        IEnumerable<T> current,
        Func<T, TKey> keySelector,
        IEqualityComparer<T> contentComparer)
        where TKey : notnull
    {
        var originalByKey = original.ToDictionary(keySelector);
        var currentByKey = current.ToDictionary(keySelector);

        var result = new DiffResult<T>();

        foreach (var kvp in currentByKey)
        {
            if (!originalByKey.ContainsKey(kvp.Key))
            {
                result.ToInsert.Add(kvp.Value);
            }
        }

        foreach (var kvp in originalByKey)
        {
            if (!currentByKey.ContainsKey(kvp.Key))
            {
                result.ToDelete.Add(kvp.Value);
            }
        }

        // Updates carry the current version, not the original: original {A, B} and current {B', C}
        // with B' edited give insert C, delete A and update B'. Pairs that compare equal go in no
        // bucket.
        foreach (var kvp in currentByKey)
        {
            if (originalByKey.TryGetValue(kvp.Key, out var existing))
            {
                var updated = kvp.Value;
                if (!contentComparer.Equals(existing, updated))
                {
                    result.ToUpdate.Add(updated);
                }
            }
        }

        return result;
    }

    public static DiffResult<ScaleServiceScheduleDto> DiffSchedules(
        List<ScaleServiceScheduleDto> original,
        List<ScaleServiceScheduleDto> current)
    {
        // Rows are paired by IdScalesServicesSchedules, which the content comparer ignores, so a
        // row keeping its id but with edited fields lands in ToUpdate.
        return DiffBy(
            original ?? new List<ScaleServiceScheduleDto>(),
            current ?? new List<ScaleServiceScheduleDto>(),
            x => x.IdScalesServicesSchedules,
            new ScaleServiceScheduleContentComparer());
    }

    public static DiffResult<ScaleServiceRuleDto> DiffRules(
        List<ScaleServiceRuleDto> original,
        List<ScaleServiceRuleDto> current)
    {
        return DiffBy(
            original ?? new List<ScaleServiceRuleDto>(),
            current ?? new List<ScaleServiceRuleDto>(),
            x => x.IdScalesServicesRules,
            new ScaleServiceRuleContentComparer());
    }
}
