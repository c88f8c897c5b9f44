using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Linq;
using static track.application.Logic.Parameters;
using track.domain;
using track.infrastructure.logging;

namespace track.application.Helpers
{
  public static class DataTableHelper
  {
    /// <summary>
    /// Method to filter data by
    /// </summary>
    /// <param name="dt">data to filter.</param>
    /// <param name="filterString">filter string.</param>
    /// <returns>return filtered data.</returns>
    public static DataTable FilterTable(DataTable dt, string filterString)
    {
      try
      {
        DataRow[] rowsearch = dt.Select(filterString);
        // CopyToDataTable throws on an empty sequence, so no match or an invalid filter returns an
        // empty clone with the same columns.
        return rowsearch.Any() ? rowsearch.CopyToDataTable() : dt.Clone();
      }
      catch
      {
        return dt.Clone();
      }
    }

    /// <summary>
    /// Method to order a data table
    /// </summary>
    /// <param name="dt">datatable order by.</param>
    /// <param name="order">string to order.</param>
    /// <returns>order data table.</returns>
    public static DataTable OrderDataTable(DataTable dt, string order)
    {
      try
      {
        DataView dv = dt.DefaultView;
        // Setting Sort changes the source table's DefaultView; a bad sort expression is logged and
        // the table is returned unsorted.
        dv.Sort = order;

        return dv.ToTable();
      }
      catch (Exception ex)
      {
        AppLog.Log.Error("", ex);
      }

      return dt;
    }

    /// <summary>
    /// Method to get back the Color for the absence/ etc
    /// </summary>
    /// <param name="weekInfo"></param>
    /// <param name="weekDay"></param>
    /// <returns></returns>
    public static Color GetColorForCell(Hashtable weekInfo, DayOfWeek weekDay)
    {
      // Days missing from weekInfo, or holding another OutsTypes value, get black.
      if (weekInfo.ContainsKey(weekDay))
      {
        switch ((OutsTypes)weekInfo[weekDay])
        {
          case OutsTypes.HOLIDAY:
            return Color.FromArgb(234, 132, 62);
          case OutsTypes.VACATION:
            return Color.FromArgb(234, 216, 79);
          case OutsTypes.ABSENCE:
            return Color.FromArgb(124, 146, 202);
        }
      }

      return Color.Black;
    }
  }
}
