/*
 * Groups a conversation with its last message and the employees involved; the employee slots are
 * nullable, and the two NotMapped display fields are excluded from Entity Framework mapping.
 */
using System.ComponentModel.DataAnnotations.Schema;
using track.domain.Entities;

namespace track.application.Dtos.Aggregates;

public class ChatConversationAggregateDto
{


    public EmployeeDto? EmployeeWhoCreated { get; set; }
    public EmployeeDto? EmployeeWhoSendLastMessage { get; set; }
    public EmployeeDto? EmployeeOther { get; set; }
    public ChatConversationDto ChatConversation { get; set; }
    public ChatMessageDto LastChatMessage { get; set; }

    [NotMapped] public string ChatPhotoUrl { get; set; }

    [NotMapped] public string ChatName { get; set; }
}
