/*
 * Holds one row of a visitor movement report, with the visitor's company kept encrypted in Company
 * and exposed as plain text through CompanyDecrypt.
 */
using track.domain.Helpers;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace track.application.Dtos.Reports
{
    public sealed class ReportAccessVisitorsMovementsDto
    {
        public int Number { get; set; }
        public Guid IdVisitors { get; set; } = Guid.Empty;
        public string Name { get; set; } = "";
        /// <summary>
        /// Not mapped to the database; each get decrypts Company and each set encrypts into it, so
        /// only Company holds stored data.
        /// </summary>
        [NotMapped]
        public string CompanyDecrypt { get => CryptorEngine.Decrypt(Company); set => Company = CryptorEngine.Encrypt(value); }

        public string Company { get; set; } = "";
        public string MovimentsType { get; set; } = "";
        public string MovimentDirection { get; set; } = "";
        public string InfoString { get; set; } = "";
        public DateTime Date { get; set; } = DateTime.Now;
        public string DeviceName { get; set; } = "";
        public string Location { get; set; } = "";
        public ReportAccessVisitorsMovementsDto() { }
    }
}
