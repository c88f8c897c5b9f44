using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using track.infrastructure.logging;

namespace track.application.Helpers
{
  /// <summary>
  /// Helpers for preparing output folders and turning semicolon-separated text files into untyped
  /// tables.
  /// </summary>
  public static class FileHelper
  {
    public static void EnsureDirectoryExists(string path)
    {
      if (string.IsNullOrWhiteSpace(path))
      {
        AppLog.Log.Debug("Path is null or empty");
        return;
      }

      // In case the path is a file and not a directory
      if (Path.HasExtension(path))
      {
        path = Path.GetDirectoryName(path);
      }

      try
      {
        if (!Directory.Exists(path))
        {
          Directory.CreateDirectory(path);
        }
      }
      catch (Exception ex)
      {
        AppLog.Log.Error("", ex);
      }
    }

    /// <summary>
    /// Method to read a csv file to an array list.
    /// </summary>
    /// <param name="filePath">file path.</param>
    /// <returns>array list with the lines.</returns>
    public static ArrayList ReadCSVText(string filePath)
    {
      ArrayList arrReadArray = new ArrayList();
      StreamReader stream = null;

      try
      {
        // Encoding.Default depends on the runtime and system settings, so the same file can decode
        // differently on different hosts.
        stream = new StreamReader(filePath, Encoding.Default);
        string sNextLine;

        while ((sNextLine = stream.ReadLine()) != null)
        {
          arrReadArray.Add(sNextLine);
        }

        stream.Close();
      }
      catch (Exception e)
      {
        if (stream != null)
        {
          stream.Close();
        }

        AppLog.Log.Error("FileREWR (readCSVText) - error reading data.", e);
      }

      return arrReadArray;
    }

    /// <summary>
    /// Method to get data from CSV.
    /// </summary>
    /// <param name="readedLines">the array list that as the read lines.</param>
    /// <param name="columnHeaderCount">backup columns header count.</param>
    /// <returns>data table with the data.</returns>
    public static DataTable GetCsvData(ArrayList readedLines, int columnHeaderCount)
    {
      DataTable dt = new DataTable();
      int count = 0;
      string[] columnHeaders = new string[0];

      // The first columnHeaderCount lines are merged into column names by position. For example,
      // "A;B" then "x;y" with a count of 2 give columns "Ax" and "By".
      foreach (string line in readedLines)
      {
        // StringSplitOptions.None keeps empty fields, so values stay aligned with their header
        // positions.
        string[] splitLine = line.Split(new[] { ";" }, StringSplitOptions.None);
        if (count != columnHeaderCount)
        {
          if (columnHeaders.Length == 0)
          {
            columnHeaders = splitLine;
          }
          else
          {
            for (int i = 0; i < columnHeaders.Length; i++)
            {
              columnHeaders[i] = columnHeaders[i] + splitLine[i];
            }
          }

          count++;

          if (count == columnHeaderCount)
          {
            for (int i = 0; i < columnHeaders.Length; i++)
            {
              // Spaces are removed, so headers that differ only by spaces become duplicate names
              // and Columns.Add throws.
              string s = columnHeaders[i].Replace(" ", "");
              dt.Columns.Add(s, typeof(string));
            }
          }
        }
        else
        {
          dt.Rows.Add(splitLine);
        }
      }

      return dt;
    }
  }
}
