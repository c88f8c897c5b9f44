using System;

namespace track.application.ViewModels
{
    /// <summary>
    /// ViewModel para consulta de solicitações de tracking com informações resolvidas de funcionários.
    /// Contém apenas os dados necessários para exibição.
    /// </summary>
    public class TrackingRequestConsultViewModel
    {
        /// <summary>
        /// Nothing here is initialised, so string properties stay null until filled, unlike the
        /// view models that default to string.Empty.
        /// </summary>
        public Guid IdTrackingRequests { get; set; }
        public string TypeOfTrackingCode { get; set; }
        public string TypeOfTrackingText { get; set; }
        public Guid IdGeneral { get; set; }
        public Guid IdEmployeesRequest { get; set; }
        public Guid IdEmployeesWhoMadeTheRequest { get; set; }
        public DateTime DateRequest { get; set; }
        public string ApprovedRejected { get; set; }
        /// <summary>
        /// The Raw strings are kept as received. The Display names further down are separate
        /// properties and are not derived from them here.
        /// </summary>
        public string IdEmployeesApprovedRejectedRaw { get; set; }
        public DateTime? DateApprovedRejected { get; set; }
        public string Deleted { get; set; }
        public string IdEmployeesDeletedRaw { get; set; }
        public DateTime? DateDeleted { get; set; }

        /// <summary>
        /// Número do funcionário solicitante (para exibição na grid)
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Nome do funcionário solicitante (para exibição na grid)
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Número do funcionário que fez a solicitação (para exibição na grid)
        /// </summary>
        public int NumberEmployeesWhoMadeTheRequest { get; set; }

        /// <summary>
        /// Nome do funcionário que fez a solicitação (para exibição na grid)
        /// </summary>
        public string NameEmployeesWhoMadeTheRequest { get; set; }


        public string NameEmployeeApproveDisplay { get; set; }
        public string NameEmployeeDeletedDisplay { get; set; }

        /// <summary>
        /// Non-nullable, so it reads DateTime.MinValue when never set, whereas the approval and
        /// deletion dates read null.
        /// </summary>
        public DateTime DateType { get; set; }
        public string Notes { get; set; }
    }
}
