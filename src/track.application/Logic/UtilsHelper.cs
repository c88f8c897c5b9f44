using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using track.application.Interfaces;
using track.domain.Entities;
using track.resources.Resources.Localization;

namespace track.application.Logic
{
    public static class UtilsHelper
    {
        /// <summary>
        /// Generates an Excel file from the given data table
        /// </summary>
        /// <param name="pathToSave"></param>
        /// <param name="export"></param>
        public static bool GenerateExcelFile(ILogicContext logicContext, string pathToSave, DataTable export)
        {
            try
            {
                using XLWorkbook wb = new();

                wb.Worksheets.Add(export, Resx.Page);
                wb.Worksheet(1).Columns().AdjustToContents();

                wb.SaveAs(pathToSave);
                return true;
            }
            catch (Exception ex)
            {
                logicContext.LogExceptions("", ex, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Dynamically generates an Excel file based on the properties names of the given Dto list and aligns it with the specified column headers.
        /// </summary>
        /// <typeparam name="T">Dto Type</typeparam>
        /// <param name="logicContext"> Logic Context</param>
        /// <param name="pathToSave">The path to where the file should be saved</param>
        /// <param name="export">The list of Dtos</param>
        /// <param name="columnHeaders">The dictionary of column headers (property name -> header text)</param>
        public static bool GenerateExcelFile<T>(ILogicContext logicContext, string pathToSave, List<T> export, Dictionary<string, string> columnHeaders = null)
        {
            try
            {
                using XLWorkbook wb = new();
                IXLWorksheet ws = wb.Worksheets.Add(Resx.Page);

                // Get all properties of type T
                var propertyInfos = typeof(T).GetProperties().ToDictionary(p => p.Name, p => p);

                // Use the property names as headers when none are given
                columnHeaders ??= propertyInfos.Keys.ToDictionary(k => k, k => k);

                // Prepare data to export, with headers
                int rowIndex = 1;
                int columIndex = 1;

                // Set the header row
                foreach (var header in columnHeaders)
                {
                    ws.Cell(1, columIndex).Value = header.Value;
                    columIndex++;
                }

                rowIndex = 2;

                // Add the actual data rows
                foreach (var item in export)
                {
                    columIndex = 1;
                    foreach (var header in columnHeaders)
                    {
                        var property = propertyInfos[header.Key];
                        var value = property.GetValue(item);
                        ws.Cell(rowIndex, columIndex).Value = value?.ToString() ?? string.Empty;
                        columIndex++;
                    }
                    rowIndex++;
                }

                // Format the columns
                ws.Range(1, 1, rowIndex - 1, columnHeaders.Count).CreateTable();
                ws.Columns().AdjustToContents();

                // Save the workbook
                wb.SaveAs(pathToSave);
                return true;
            }
            catch (Exception ex)
            {
                logicContext.LogExceptions("", ex, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }
    }
}
