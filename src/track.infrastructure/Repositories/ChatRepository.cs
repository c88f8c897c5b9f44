/*
 * Every chat and mailbox method here throws NotSupportedException before it reads any argument,
 * and the message names the method. This includes the methods that return a value. For example,
 * GetTotalUnreadMessagesCount never returns 0, IsUserInConversation never returns false, and the
 * Create and Save methods never return a Guid, not even Guid.Empty. A caller that handles only
 * data errors will see this exception propagate. The constructor only stores the logic context it
 * receives in _logic. No method in the class reads _logic or calls the CRUD service, so none of
 * them reads or writes stored data.
 */
using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Chat and mailbox queries; no code calls them yet.
    /// </summary>
    public class ChatRepository : IChatRepository
    {
        private readonly ILogicContext _logic;

        public ChatRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        public List<ChatConversationAggregateDto> GetChatConversationsByEmployee(Guid idEmployees)
            => throw new NotSupportedException("GetChatConversationsByEmployee is not used by the program");

        public Guid CreateGroupConversation(string name, Guid creatorId, List<Guid> participantIds)
            => throw new NotSupportedException("CreateGroupConversation is not used by the program");

        public List<ChatConversationParticipantDto> GetChatConversationParticipants(Guid idConversation)
            => throw new NotSupportedException("GetChatConversationParticipants is not used by the program");

        public bool IsUserInConversation(Guid idConversation, Guid idEmployee)
            => throw new NotSupportedException("IsUserInConversation is not used by the program");

        public bool AddParticipantToConversation(Guid idConversation, Guid idEmployee, bool isAdmin)
            => throw new NotSupportedException("AddParticipantToConversation is not used by the program");

        public bool RemoveParticipantFromConversation(Guid idConversation, Guid idEmployee)
            => throw new NotSupportedException("RemoveParticipantFromConversation is not used by the program");

        public List<ChatMessageDto> GetChatConversationMessages(Guid idConversation, int skip, int take, Guid idEmployees)
            => throw new NotSupportedException("GetChatConversationMessages is not used by the program");

        public Guid SaveChatMessage(Guid idConversation, Guid idEmployeeSender, string content)
            => throw new NotSupportedException("SaveChatMessage is not used by the program");

        public bool MarkAllConversationMessagesAsRead(Guid idConversation, Guid idEmployee)
            => throw new NotSupportedException("MarkAllConversationMessagesAsRead is not used by the program");

        public int GetTotalUnreadMessagesCount(Guid idEmployee)
            => throw new NotSupportedException("GetTotalUnreadMessagesCount is not used by the program");

        public List<ChatAttachmentDto> GetChatMessageAttachments(Guid idMessage)
            => throw new NotSupportedException("GetChatMessageAttachments is not used by the program");

        public Guid SaveChatAttachment(Guid idMessage, string fileName, byte[] fileBytes, int fileSize, string fileType)
            => throw new NotSupportedException("SaveChatAttachment is not used by the program");

        public Guid CreatePrivateConversation(string conversationName, Guid idEmployeeCurrent, Guid idEmployeeTarget)
            => throw new NotSupportedException("CreatePrivateConversation is not used by the program");

        public List<MailBoxDto> GetMailBoxListDtoByEmployee(Guid idEmployees, bool all)
            => throw new NotSupportedException("GetMailBoxListDtoByEmployee is not used by the program");
    }
}
