/*
 * Exports attendance rows to an Excel file as part of the SAP partial class.
 * GenerateFileDralariaMovements copies each source row into a new table with ten Portuguese-headed
 * columns: number, name, date, four movement times, state, absence and access place. It then
 * passes that table and the shared _logic instance to UtilsHelper.GenerateExcelFile.
 */
using System;
using System.Data;
using track.application.Dtos;
using track.application.Helpers;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.Logic.ImportExport
{
  public partial class SAP
  {
    public void GenerateFileDralariaMovements(string fileName, DataTable dtData)
    {
      DataTable dt = new DataTable();
      dt.Columns.Add("ID do Trabalhador", typeof(string));
      dt.Columns.Add("Nome", typeof(string));
      // Data is the only DateTime column; every other column holds strings.
      dt.Columns.Add("Data", typeof(DateTime));
      dt.Columns.Add("Hora de Entrada", typeof(string));
      dt.Columns.Add("Saída para Almoço", typeof(string));
      dt.Columns.Add("Retorno do Almoço", typeof(string));
      dt.Columns.Add("Hora de Saída", typeof(string));
      dt.Columns.Add("Estado", typeof(string));
      dt.Columns.Add("Motivo da Ausência", typeof(string));
      dt.Columns.Add("Local de Acesso", typeof(string));

      for (int i = 0; i < dtData.Rows.Count; i++)
      {
        // Values are positional and must follow the column order above. The date is parsed from
        // its string form with Convert.ToDateTime under the current culture, so an unparsable or
        // empty date throws.
        dt.Rows.Add(new Object[]{dtData.Rows[i]["number"].ToString(),
                                                 dtData.Rows[i]["name"].ToString(),
                                                 Convert.ToDateTime(dtData.Rows[i]["date"].ToString()),
                                                 dtData.Rows[i]["mov1"].ToString(),
                                                 dtData.Rows[i]["mov2"].ToString(),
                                                 dtData.Rows[i]["mov3"].ToString(),
                                                 dtData.Rows[i]["mov4"].ToString(),
                                                 dtData.Rows[i]["state"].ToString(),
                                                 dtData.Rows[i]["absence"].ToString(),
                                                 dtData.Rows[i]["accessPlace"].ToString()});
      }

      UtilsHelper.GenerateExcelFile(_logic, fileName, dt);
    }
  }
}
