using System;

namespace track.application.Interfaces
{
    /// <summary>
    /// Every member has a setter, and nothing in the interface resets them. Values set here stay
    /// until someone overwrites them.
    /// </summary>
    public interface IRepositoryAuditContext
    {
        /// <summary>
        /// IdEmployees do utilizador que está a fazer as alterações
        /// </summary>
        Guid IdEmployees { get; set; }

        /// <summary>
        /// IP da Máquina que está a enviar o comando
        /// </summary>
        string IpAddress { get; set; }
        /// <summary>
        /// App que esta a enviar o comando
        /// </summary>
        string App { get; set; }

        /// <summary>
        /// Informação do Browser de quem fez a operação
        /// </summary>
        string BrowserInfo { get; set; }

        /// <summary>
        /// Informação do Device de quem fez a operação
        /// </summary>
        string DeviceInfo { get; set; }

        /// <summary>
        /// Em caso de alteraçao ou inserçao, indica se deve enviar para a cloud
        /// </summary>
        bool SendToCloud { get; set; }
    }
}
