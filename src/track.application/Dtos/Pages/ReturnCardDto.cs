/*
 * Carries one visitor card requisition record, with Company stored in encrypted form and read as
 * plain text through CompanyDecrypt.
 */
using track.domain.Helpers;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace track.application.Dtos.Pages
{
    public sealed class ReturnCardDto
    {
        public Guid IdVisitor { get; set; }
        public Guid IdVisitorCardRequisition { get; set; }
        public int Number { get; set; }
        public string? Name { get; set; }
        public string? Company { get; set; }
        /// <summary>
        /// NotMapped keeps this computed pair out of the database mapping; each read decrypts
        /// Company and each write encrypts the value into Company, so only Company holds stored
        /// text.
        /// </summary>
        [NotMapped]
        public string CompanyDecrypt { get => CryptorEngine.Decrypt(Company); set => Company = CryptorEngine.Encrypt(value); }
        public bool AllowMasterAssociation { get; set; }
        public int Master { get; set; }
        public string? CardNumber { get; set; }
        public string? Balance { get; set; }
        public DateTime RequisitionDate { get; set; }
        public DateTime ReturnDate { get; set; }
        public DateTime ExpiringDate { get; set; }
        public ReturnCardDto() { }
    }
}
