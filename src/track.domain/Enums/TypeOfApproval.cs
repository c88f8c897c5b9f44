namespace track.domain.Enums
{
    /// <summary>
    /// Values of the employee's int column <c>TypeOfApproval</c>, by their Portuguese names, as constants
    /// so they compare with the column directly; the same values as <see cref="track.domain.TypeOfApprovalEnum"/>.
    /// </summary>
    public static class TypeOfApproval
    {
        /// <summary>No verification (sem verificação).</summary>
        public const int SemVerificacao = 0;

        /// <summary>Alert on each movement.</summary>
        public const int Alerta = 1;

        /// <summary>Alert on each movement, without photo.</summary>
        public const int AlertaSemFoto = 2;

        /// <summary>Checked n times a month.</summary>
        public const int nVezesMes = 3;

        /// <summary>Checked n times a week.</summary>
        public const int nVezesSemana = 4;
    }
}
