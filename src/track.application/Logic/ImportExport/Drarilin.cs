/*
 * Builds fixed-width clock-movement records and writes them to a text file. GetMovements loads
 * aggregated movements for a filter and looks up one RFID card for each distinct employee. It then
 * maps each movement to a view model holding an entry/exit code, zero-padded device and card
 * numbers, and date and time strings. GenerateFileDrarilin takes such a list and writes one line
 * per record by joining its fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using track.application.Logic.ImportExport;
using track.application.Models;
using track.application.ViewModels;
using track.domain;
using track.infrastructure.logging;

namespace track.application.Logic.ImportExport
{
    public class Drarilin
    {
        private readonly Interfaces.ILogicContext _logic;
        public Drarilin(Interfaces.ILogicContext logic)
        {
            _logic = logic;
        }

        public List<DrarilinMovementViewModel> GetMovements(MovementAggregateFilter filter, bool convertCard = false)
        {
            var optMovements = _logic.MovementRepository.GetAggregateList(filter);
            var optMovement = new List<DrarilinMovementViewModel>();

            // Recupera todos os RFID Cards dos funcionários envolvidos (uma consulta por funcionário único)
            var employeeIds = optMovements.Select(m => m.Movement.IdEmployee).Distinct().ToList();
            // Caching cards per employee means the repository is queried once per distinct
            // employee, not once per movement.
            var employeeCards = new Dictionary<Guid, track.domain.Entities.RfidCardDto>();
            foreach (var empId in employeeIds)
            {
                var cards = _logic.BiometricRepository.GetRfidCardDtoByEmployee(empId);
                if (cards != null && cards.Count > 0)
                {
                    // Only the first returned card is kept; employees with no cards get no entry
                    // and end up with a card of twelve zeros.
                    employeeCards[empId] = cards.FirstOrDefault();
                }
            }

            foreach (var optMovement_item in optMovements)
            {
                //45 - Inicio - entendentrda m0 de extra e trabalho
                //53 - Fim - saida m2

                var drarilinMovement = new DrarilinMovementViewModel();
                // Movement types that are neither an entry nor an exit keep this default entry
                // code.
                string optEntryExit = "45";
                
                if (optMovement_item.Movement.MovimentType == AppIdentifiers.idMovimentsTypeEntryExtraHours ||
                    optMovement_item.Movement.MovimentType == AppIdentifiers.idMovimentsTypeEntryWork ||
                    optMovement_item.Movement.MovimentType == AppIdentifiers.idMovimentsTypeEntryAfterBreak)
                {
                    optEntryExit = "45";
                }
                else if(optMovement_item.Movement.MovimentType == AppIdentifiers.idMovimentsTypeExitExtraHours ||
                    optMovement_item.Movement.MovimentType == AppIdentifiers.idMovimentsTypeExitWork ||
                    optMovement_item.Movement.MovimentType == AppIdentifiers.idMovimentsTypeExitForBreak)
                {
                    optEntryExit = "53";
                }

                drarilinMovement.EntryExit = optEntryExit;
                // A missing device gives an empty string, which the padding loop turns into twelve
                // zeros; longer numbers are not truncated.
                var numDevice = optMovement_item.Device?.Number.ToString() ?? "";
                while (numDevice.Length < 12) numDevice = "0" + numDevice;
                drarilinMovement.Device = numDevice;

                // Pega o cartão do funcionário através do dicionário dos cartões recuperados
                string valCard = "";
                if (employeeCards.TryGetValue(optMovement_item.Movement.IdEmployee, out var cardDto) && cardDto != null)
                {
                    valCard = cardDto.Number;
                }

                // Reverses the byte order of the card number: decimal 4660 is hex "1234", which is
                // read two digits at a time from the right as "34" then "12", giving "3412", or
                // 13330.
                if (!string.IsNullOrEmpty(valCard) && convertCard)
                {
                    try
                    {
                        var lnumber = long.Parse(valCard);
                        var valCardHex = lnumber.ToString("x");
                        string valCardConvert = "";

                        while (valCardHex.Length > 0)
                        {
                            // An odd-length hex string gets a leading zero so that its last pair
                            // is complete, e.g. "abc" becomes "bc" plus "0a".
                            if (valCardHex.Length == 1)
                                valCardHex = "0" + valCardHex;

                            valCardConvert = valCardConvert + valCardHex.Substring(valCardHex.Length - 2, 2);
                            valCardHex = valCardHex.Substring(0, valCardHex.Length - 2);
                        }

                        valCard = long.Parse(valCardConvert, System.Globalization.NumberStyles.HexNumber).ToString();
                    }
                    catch
                    {
                        // mantém o número do cartão sem conversão
                    }
                }

                while (valCard.Length < 12)
                    valCard = "0" + valCard;

                drarilinMovement.Card = valCard;
                // The two-digit year and the 24-hour time produce six-character fields, e.g.
                // 14:05:09 becomes "140509".
                drarilinMovement.Date = optMovement_item.Movement.Date.ToString("yyMMdd");
                drarilinMovement.Time = optMovement_item.Movement.Date.ToString("HHmmss");
                optMovement.Add(drarilinMovement);
            }

            return optMovement;
        }

        public void GenerateFileDrarilin(string fileName, List<DrarilinMovementViewModel> source)
        {
            try
            {
                // CreateText replaces any existing file with the same name.
                using (StreamWriter sw = File.CreateText(fileName))
                {
                    foreach (DrarilinMovementViewModel item in source)
                    {
                        StringBuilder valRow = new StringBuilder();
                        // Fields are joined with no separator, so the record layout depends on
                        // each field's length; device and card are padded to at least twelve
                        // characters.
                        valRow.Append(item.Device);
                        valRow.Append(item.Card);
                        valRow.Append(item.EntryExit);
                        valRow.Append(item.Date);
                        valRow.Append(item.Time);
                        sw.WriteLine(valRow.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only logged, so the caller is not told, and the file may be left
                // partly written.
                AppLog.Log.Error("GenerateFileDrarilin", ex);
            }
        }


    }
}
